namespace QuavoRo.DTO
{
    /// <summary>
    /// A product variant the customer keeps as a favourite; ExternalID names the favourite and
    /// ExternalProductID the variant.
    /// </summary>
    public class FavouritedProductDTO
    {
        public string ExternalID { get; set; }

        public string ProductID { get; set; }

        public string ExternalProductID { get; set; }

        public string ProductName { get; set; }

        public string BrandName { get; set; }

        public ProductImageDTO Image { get; set; }

        public decimal Price { get; set; }

        public decimal? OldPrice { get; set; }

        public bool IsOutOfStock { get; set; }

        /// <summary>
        /// True when the variant can go to the cart straight from the list.
        /// </summary>
        public bool AddToCart { get; set; }

        public decimal DefaultQuantity { get; set; }
    }
}
