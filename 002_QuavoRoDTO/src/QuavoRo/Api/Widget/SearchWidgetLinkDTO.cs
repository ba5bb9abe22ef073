/*
 * Widget link target carrying the search text to run.
 */
namespace QuavoRo.Api.Widget
{
    public class SearchWidgetLinkDTO
    {
        public string SearchText { get; set; }
    }
}
