/*
 * Extra product content whose type (Url, Content, AsyncContent) sits beside both a Url and a Body
 * field.
 */
namespace QuavoRo.DTO
{
    public class ProductAdditionalContentDTO
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public ProductAdditionalContentType AdditionalContentType { get; set; }

        public string Url { get; set; }

        public string Body { get; set; }
    }
}
