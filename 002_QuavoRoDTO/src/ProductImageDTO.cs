/*
 * Three URLs for one product image: small, regular and large.
 */
namespace QuavoRo.DTO
{
	public class ProductImageDTO
	{
		public string SmallUrl { get; set; }

		public string Url { get; set; }

		public string LargeUrl { get; set; }
	}
}
