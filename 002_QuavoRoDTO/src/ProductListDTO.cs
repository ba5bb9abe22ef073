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
	}
}
