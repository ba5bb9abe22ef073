/*
 * Product list widget: title, Horizontal or Grid listing type, source category ID and its
 * products.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
	public class ProductListWidgetDTO
	{
		public string Title { get; set; }

		public ProductListWidgetListingType ListingType { get; set; }

		public string CategoryID { get; set; }

		public List<ProductListDTO> ProductList { get; set; }
	}
}
