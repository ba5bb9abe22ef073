/*
 * Holds a custom field's ID paired with its entered text value.
 */
namespace QuavoRo.DTO
{
    public class CartCustomFieldValueDTO
    {
        public string ID { get; set; }

        public string Value { get; set; }
    }
}
