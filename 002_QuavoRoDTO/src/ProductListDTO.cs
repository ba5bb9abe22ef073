using System.Collections.Generic;

namespace QuavoRo.DTO
{
	/// <summary>
	/// Short product shape used in lists and widgets.
	/// </summary>
	public class ProductListDTO
	{
		public string ID { get; set; }

		public string Name { get; set; }

		public decimal Price { get; set; }

		/// <summary>
		/// Null when there is no earlier price to show struck through.
		/// </summary>
		public decimal? OldPrice { get; set; }

		public ProductImageDTO Image { get; set; }

		public List<string> Labels { get; set; }

		public bool IsOutOfStock { get; set; }

		public BrandDTO Brand { get; set; }

		/// <summary>
		/// The variant that goes to the cart when the product is added from a list.
		/// </summary>
		public string ExternalID { get; set; }

		public bool HasVariant { get; set; }

		public StockSettingDTO StockSetting { get; set; }

		/// <summary>
		/// Number of products the whole search found, not only this page.
		/// </summary>
		public int TotalCount { get; set; }
	}
}
