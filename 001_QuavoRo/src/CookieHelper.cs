using System.Collections.Generic;
using System.Net;
using QuavoRo.DTO;

namespace QuavoRo
{
    public class CookieHelper
    {
        /// <summary>
        /// The cookies of a page or payment as a container a web view can send.
        /// </summary>
        public CookieContainer GetCookies(List<CookieDTO> cookies)
        {
            var container = new CookieContainer();
            foreach (var cookie in cookies ?? new List<CookieDTO>())
            {
                container.Add(new Cookie(cookie.Name, cookie.Value, "/", cookie.Domain));
            }
            return container;
        }
    }
}
