// Stand-in for the Android platform (see Android.csproj): the web view. A page is fetched over
// HTTP with the cookies of the cookie manager and kept as its text and links (AndroidHost.WebPages);
// its web view client hears when it finished or failed. Tapping a link loads it in the view.
using System;
using System.Net;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidHost;

namespace Android.Webkit
{
    public enum ClientError
    {
        Unknown = -1,
        Connect = -6
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public string DefaultTextEncodingName { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }

    public class WebBackForwardList : Java.Lang.Object
    {
    }

    public class WebView : FrameLayout
    {
        private WebViewClient _client = new WebViewClient();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            _client = client;
        }

        public void LoadUrl(string url)
        {
            Url = url;
            WebPages.Fetch(url, CookieManager.Instance.Cookies, (html, ok) =>
            {
                if (Url != url)
                {
                    return;
                }
                WebPages.Show(this, url, html);
                if (ok)
                {
                    _client.OnPageFinished(this, url);
                }
                else
                {
                    _client.OnReceivedError(this, ClientError.Connect, html, url);
                }
            });
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl;
            WebPages.Show(this, baseUrl, data);
            UiLoop.Post(() => _client.OnPageFinished(this, baseUrl ?? "about:blank"));
        }

        /// <summary>
        /// Keeps the page's address; RestoreState loads it again.
        /// </summary>
        public WebBackForwardList SaveState(Bundle outState)
        {
            outState.PutString("webView.url", Url);
            return new WebBackForwardList();
        }

        public WebBackForwardList RestoreState(Bundle inState)
        {
            var url = inState.GetString("webView.url");
            if (url == null)
            {
                return null;
            }
            LoadUrl(url);
            return new WebBackForwardList();
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        /// <summary>
        /// The user taps a link of the page; false when it has none with that text.
        /// </summary>
        public bool TapLink(string text)
        {
            var href = WebPages.Link(this, text);
            if (href == null)
            {
                return false;
            }
            LoadUrl(href);
            return true;
        }
    }

    /// <summary>
    /// The cookies of all web views.
    /// </summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public CookieContainer Cookies { get; private set; } = new CookieContainer();

        public bool AcceptCookie { get; private set; } = true;

        public void RemoveAllCookie()
        {
            Cookies = new CookieContainer();
        }

        public void SetAcceptCookie(bool accept)
        {
            AcceptCookie = accept;
        }

        public void SetAcceptThirdPartyCookies(WebView webview, bool accept)
        {
        }

        /// <summary>
        /// Sets a cookie, "name=value; Domain=domain", for the pages of a URL or domain.
        /// </summary>
        public void SetCookie(string url, string value)
        {
            var host = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : url;
            var pair = value.Split(';')[0].Split(new[] { '=' }, 2);
            Cookies.Add(new Cookie(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : "", "/", host));
        }
    }

    public class CookieSyncManager : Java.Lang.Object
    {
        public static CookieSyncManager CreateInstance(Context context) => new CookieSyncManager();
    }
}
