/*
 * Store page whose PageType (Url or Content) sits beside both a Url and a Body, plus login flag
 * and cookies.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
	public class PageDTO
	{
		public string ID { get; set; }

		public string Title { get; set; }

		public PageType PageType { get; set; }

		public string Url { get; set; }

		public string Body { get; set; }

		public bool IsLoginRequired { get; set; }

		public List<CookieDTO> Cookies { get; set; }
	}
}
