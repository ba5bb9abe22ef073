/*
 * Layout slot pairing a WidgetType with the ID of its widget.
 */
namespace QuavoRo.DTO
{
	public class LayoutWidgetDTO
	{
		public WidgetType WidgetType { get; set; }

		public string WidgetID { get; set; }
	}
}
