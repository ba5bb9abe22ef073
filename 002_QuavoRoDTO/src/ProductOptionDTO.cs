/*
 * Product option with ID, name and its list of values.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
	public class ProductOptionDTO
	{
		public string ID { get; set; }

		public string Name { get; set; }

		public List<ProductOptionValueDTO> Values { get; set; }
	}
}
