using System.Globalization;
using QuavoRo.Services;

namespace QuavoRo.Helpers
{
    public static class CurrencyHelper
    {
        /// <summary>
        /// Formats an amount with the current store's currency: DecimalPlaces digits after
        /// DecimalToken, groups of three split by ThousandsToken, then DisplayFormat with {0} for
        /// the amount and {1} for Token (the amount, a space and the token when it is empty).
        /// </summary>
        public static string GetFormatted(decimal amount)
        {
            var currency = Container.Resolve<ISessionService>().Store.Currency;
            var format = new NumberFormatInfo
            {
                NumberDecimalSeparator = currency.DecimalToken ?? ".",
                NumberGroupSeparator = currency.ThousandsToken ?? ",",
                NumberDecimalDigits = currency.DecimalPlaces
            };
            var text = amount.ToString("N", format);
            return string.Format(string.IsNullOrEmpty(currency.DisplayFormat) ? "{0} {1}" : currency.DisplayFormat, text, currency.Token);
        }
    }
}
