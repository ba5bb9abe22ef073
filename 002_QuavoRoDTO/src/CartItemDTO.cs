using System.Collections.Generic;

namespace QuavoRo.DTO
{
    /// <summary>
    /// One cart line; Quantity is decimal because weighed goods may be fractional.
    /// </summary>
    public class CartItemDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public ProductImageDTO Image { get; set; }

        public List<ProductVariantOptionDTO> Options { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        public StockSettingDTO StockSetting { get; set; }

        /// <summary>
        /// Set by the app to the page that shows the line; never sent over the wire.
        /// </summary>
        public object ParentCartPage { get; set; }
    }
}
