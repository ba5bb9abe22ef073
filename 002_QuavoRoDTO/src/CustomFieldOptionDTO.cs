/*
 * Name and value pair offered as one choice of a custom field.
 */
namespace QuavoRo.DTO
{
    public class CustomFieldOptionDTO
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
