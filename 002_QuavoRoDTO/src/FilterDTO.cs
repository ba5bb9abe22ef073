/*
 * Filter entry: name, ProductFilterType kind, and its value as text.
 */
namespace QuavoRo.DTO
{
    public class FilterDTO
    {
        public string Name { get; set; }
        public ProductFilterType ProductFilterType { get; set; }
        public string Value { get; set; }
    }
}
