/*
 * Pairs a product option ID with the option value ID chosen for it.
 */
namespace QuavoRo.DTO
{
	public class CartItemOptionDTO
	{
		public string ProductOptionID { get; set; }

		public string OptionValueID { get; set; }
	}
}
