/*
 * Coupon entry with ID, the code text and a display name.
 */
namespace QuavoRo.DTO
{
    public class CouponDTO
    {
        public string ID { get; set; }

        public string CouponCode { get; set; }

        public string Name { get; set; }

    }
}
