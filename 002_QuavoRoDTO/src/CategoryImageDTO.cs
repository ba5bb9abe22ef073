/*
 * Describes a category image by its URL and whole-number width and height.
 */
namespace QuavoRo.DTO
{
    public class CategoryImageDTO
    {
        public string Url { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
