/*
 * Brand filter choice with ID and display name.
 */
namespace QuavoRo.DTO
{
    public class FilterBrandValueDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
