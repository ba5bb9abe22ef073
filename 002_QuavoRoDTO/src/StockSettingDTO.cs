namespace QuavoRo.DTO
{
    /// <summary>
    /// Quantity rules of a product: the default, the allowed range and the step, in the unit
    /// StockType names.
    /// </summary>
    public class StockSettingDTO
    {
        public StockType StockType { get; set; }

        public decimal Default { get; set; }

        public decimal Min { get; set; }

        public decimal Max { get; set; }

        public decimal Interval { get; set; }

        public bool AllowManuelEntry { get; set; }
    }
}
