/*
 * One carousel image URL with an optional tap link.
 */
namespace QuavoRo.DTO
{
	public class SliderWidgetImageDTO
	{
		public string Url { get; set; }

		public WidgetLinkDTO WidgetLink { get; set; }
	}
}
