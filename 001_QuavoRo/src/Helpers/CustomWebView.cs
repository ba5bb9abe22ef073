using Xamarin.Forms;

namespace QuavoRo.Helpers
{
    /// <summary>
    /// Web view that carries the name of the page it shows.
    /// </summary>
    public class CustomWebView : WebView
    {
        public string PageName { get; set; }
    }
}
