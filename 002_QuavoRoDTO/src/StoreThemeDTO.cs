/*
 * Store theme: a light/dark flag plus nine color strings covering the primary color, header, menu,
 * prices, background and unselected tabs.
 */
namespace QuavoRo.DTO
{
	public class StoreThemeDTO
	{
		public bool IsLight { get; set; }

		public string PrimaryColor { get; set; }

		public string HeaderBackgroundColor { get; set; }

		public string HeaderTextColor { get; set; }

		public string MenuBackgroundColor { get; set; }

		public string MenuTextColor { get; set; }

		public string PriceColor { get; set; }

		public string OldPriceColor { get; set; }

		public string BackgroundColor { get; set; }

		public string UnSelectedTabColor { get; set; }


	}
}
