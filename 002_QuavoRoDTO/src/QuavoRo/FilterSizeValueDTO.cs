/*
 * Size filter choice, declared in QuavoRo rather than QuavoRo.DTO.
 */
namespace QuavoRo
{
    public class FilterSizeValueDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
