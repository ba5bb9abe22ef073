// Stand-in for the Android platform's web view (see Android.csproj): pages are fetched over HTTP
// with the view's cookies and kept as their text and links, which the device screen shows and the
// user can tap.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AndroidHost
{
    public static class WebPages
    {
        private class Content
        {
            public string Url;
            public string Text;
            public List<(string Text, string Href)> Links = new List<(string, string)>();
        }

        private static readonly ConditionalWeakTable<object, Content> _shown = new ConditionalWeakTable<object, Content>();

        /// <summary>
        /// Fetches a page, then calls back on the main thread with its HTML (or the error) and
        /// whether it loaded.
        /// </summary>
        public static void Fetch(string url, CookieContainer cookies, Action<string, bool> done)
        {
            Task.Run(async () =>
            {
                string html;
                bool ok;
                try
                {
                    using (var handler = new HttpClientHandler { CookieContainer = cookies ?? new CookieContainer(), UseCookies = true })
                    using (var client = new HttpClient(handler))
                    {
                        var response = await client.GetAsync(url).ConfigureAwait(false);
                        html = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        ok = response.IsSuccessStatusCode;
                    }
                }
                catch (Exception e)
                {
                    html = e.Message;
                    ok = false;
                }
                UiLoop.Post(() => done(html, ok));
            });
        }

        public static void Show(object view, string url, string html)
        {
            var content = new Content { Url = url };
            // Only anchors whose href is in double quotes become links, where a web view follows
            // any anchor.
            foreach (Match link in Regex.Matches(html ?? "", "<a[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var href = WebUtility.HtmlDecode(link.Groups[1].Value);
                if (url != null && Uri.TryCreate(new Uri(url), href, out var absolute))
                {
                    href = absolute.ToString();
                }
                content.Links.Add((Strip(link.Groups[2].Value), href));
            }
            // Only tags are stripped, so script and style contents stay in the text, where a web
            // view runs and renders them.
            content.Text = Strip(Regex.Replace(html ?? "", "<title>.*?</title>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase));
            _shown.AddOrUpdate(view, content);
        }

        private static string Strip(string html)
        {
            var text = Regex.Replace(html, "<[^>]+>", " ");
            return Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
        }

        public static string Text(object view)
        {
            if (!_shown.TryGetValue(view, out var content))
            {
                return "(loading)";
            }
            return (content.Url ?? "") + " | " + content.Text + string.Concat(content.Links.Select(l => " [" + l.Text + "]"));
        }

        public static bool HasLink(object view, string text) => _shown.TryGetValue(view, out var content) && content.Links.Any(l => l.Text == text);

        public static string Link(object view, string text) => _shown.TryGetValue(view, out var content) ? content.Links.FirstOrDefault(l => l.Text == text).Href : null;
    }
}
