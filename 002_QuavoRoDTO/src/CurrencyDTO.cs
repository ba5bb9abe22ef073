/*
 * Currency formatting data: code, display format, symbol token, decimal and thousands separators,
 * and decimal place count.
 */
namespace QuavoRo.DTO
{
	public class CurrencyDTO
	{
		public string Code { get; set; }

		public string DisplayFormat { get; set; }

		public string Token { get; set; }

		public string DecimalToken { get; set; }

		public string ThousandsToken { get; set; }

		public int DecimalPlaces { get; set; }
	}
}
