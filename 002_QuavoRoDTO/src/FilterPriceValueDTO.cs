/*
 * Price filter bounds kept as strings, with a flag for whether to send the filter.
 */
namespace QuavoRo.DTO
{
    public class FilterPriceValueDTO
    {
        public bool SendFilter { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
    }
}
