/*
 * Widget link target carrying a web link and its title.
 */
namespace QuavoRo.Api.Widget
{
    public class WebWidgetLinkDTO
    {
        public string WebLink { get; set; }
        public string Title { get; set; }
    }

}
