/*
 * Single image widget: pixel width and height, image URL, optional tap link, padding and corner
 * radius as ints.
 */
namespace QuavoRo.DTO
{
    public class ImageWidgetDTO
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public string ImageUrl { get; set; }

        public WidgetLinkDTO WidgetLink { get; set; }

        public int Padding { get; set; }

        public int CornerRadius { get; set; }
    }
}
