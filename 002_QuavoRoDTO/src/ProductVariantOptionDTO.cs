/*
 * Option name and chosen value text for one product variant.
 */
namespace QuavoRo.DTO
{
	public class ProductVariantOptionDTO
	{
		public string OptionName { get; set; }

		public string OptionValue { get; set; }
	}
}
