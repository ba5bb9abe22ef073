/*
 * Holds a brand's identifier and name, both kept as strings.
 */
namespace QuavoRo.DTO
{
    public class BrandDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
