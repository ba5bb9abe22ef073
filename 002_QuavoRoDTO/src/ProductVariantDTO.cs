using System.Collections.Generic;

namespace QuavoRo.DTO
{
	/// <summary>
	/// One variant of a product; StockQuantity counts only when StockEnabled is true.
	/// </summary>
	public class ProductVariantDTO
	{
		public string ID { get; set; }

		public string ProductID { get; set; }

		public decimal Price { get; set; }

		public decimal? OldPrice { get; set; }

		public string Sku { get; set; }

		public string Barcode { get; set; }

		public bool StockEnabled { get; set; }

		public int StockQuantity { get; set; }

		public List<ProductVariantOptionDTO> Options { get; set; }

		public List<ProductVariantImageDTO> Images { get; set; }

		public string ExternalUrl { get; set; }

		/// <summary>
		/// ID of the customer's favourite for this variant; null when it is not a favourite.
		/// </summary>
		public string FavouritedProductExternalID { get; set; }
	}
}
