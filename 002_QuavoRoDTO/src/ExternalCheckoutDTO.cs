/*
 * External checkout data: redirect and success URLs plus cookies to carry over.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
	public class ExternalCheckoutDTO
	{
		public string RedirectUrl { get; set; }

		public string SuccessUrl { get; set; }

		public List<CookieDTO> Cookies { get; set; }
	}
}
