using System.Collections.Generic;

namespace QuavoRo.DTO
{
    /// <summary>
    /// Cart with its lines and totals; Coupon is null when no coupon is applied.
    /// </summary>
    public class CartDTO
    {
        public List<CartItemDTO> Items { get; set; }

        public int CartItemCount { get; set; }

        public decimal SubTotal { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        public decimal Total { get; set; }

        public CouponDTO Coupon { get; set; }
    }
}
