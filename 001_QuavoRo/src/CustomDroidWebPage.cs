using QuavoRo.DTO;
using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// Android twin of CustomiOSWebPage: shows a page that needs login in a web view that sends
    /// the page's cookies, loading its Url, or its Body for a content page.
    /// </summary>
    public class CustomDroidWebPage : ContentPage
    {
        public PageDTO Page { get; private set; }

        public CustomDroidWebPage(PageDTO page)
        {
            Title = page.Title;
            NavigationPage.SetHasBackButton(this, true);
            Page = page;

            var webView = new WebView { Cookies = new CookieHelper().GetCookies(page.Cookies) };
            if (page.PageType == PageType.Url)
            {
                webView.Source = new UrlWebViewSource { Url = page.Url };
            }
            else
            {
                webView.Source = new HtmlWebViewSource { Html = page.Body };
            }
            Content = webView;
        }
    }
}
