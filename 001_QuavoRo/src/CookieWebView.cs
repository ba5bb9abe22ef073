using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// Web view that loads its page with the cookies of WebView.Cookies set, and knows the page a
    /// payment starts at.
    /// </summary>
    public class CookieWebView : WebView
    {
        public string RedirectUrl { get; set; }
    }
}
