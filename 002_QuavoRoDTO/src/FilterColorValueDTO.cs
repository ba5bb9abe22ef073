/*
 * Color filter choice with ID, name and a color code string.
 */
namespace QuavoRo.DTO
{
    public class FilterColorValueDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }
        public string ColorCode { get; set; }
    }
}
