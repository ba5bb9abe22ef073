namespace QuavoRo.DTO
{
    /// <summary>
    /// Shipping choice; Cost is null when it is not shown and 0 when shipping is free.
    /// </summary>
    public class ShippingMethodDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public decimal? Cost { get; set; }

        /// <summary>
        /// Set by the app for the method picked in a list.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
