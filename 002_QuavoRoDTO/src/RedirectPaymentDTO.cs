using System.Collections.Generic;

namespace QuavoRo.DTO
{
    /// <summary>
    /// Payment that continues on a web page: load RedirectUrl with Cookies; reaching SuccessUrl,
    /// CancelUrl or FailUrl tells the outcome.
    /// </summary>
    public class RedirectPaymentDTO
    {
        public string RedirectUrl { get; set; }

        public string SuccessUrl { get; set; }

        public string CancelUrl { get; set; }

        public string FailUrl { get; set; }

        public List<CookieDTO> Cookies { get; set; }

        /// <summary>
        /// When true the app reports the outcome back to the server.
        /// </summary>
        public bool ComplatePayment { get; set; }
    }
}
