/*
 * Link attached to a widget: a WidgetLinkType tag beside four link objects, two from
 * QuavoRo.Api.Widget.
 */
using QuavoRo.Api.Widget;

namespace QuavoRo.DTO
{
	public class WidgetLinkDTO
	{
		public WidgetLinkType WidgetLinkType { get; set; }

		public ProductWidgetLinkDTO ProductWidgetLink { get; set; }

		public CategoryWidgetLinkDTO CategoryWidgetLink { get; set; }

		public SearchWidgetLinkDTO SearchWidgetLink { get; set; }

		public WebWidgetLinkDTO WebWidgetLink { get; set; }
	}
}
