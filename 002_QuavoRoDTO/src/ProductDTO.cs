/*
 * Full product detail: text fields, lists of additional contents, options, variants, images and
 * custom fields, plus review summary, brand and stock settings. Related, up-sell and cross-sell
 * entries use the lighter ProductListDTO shape rather than ProductDTO, so one product does not
 * nest other full products.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
	public class ProductDTO
	{
		public string ID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public List<ProductAdditionalContentDTO> AdditionalContents { get; set; }

		public List<ProductOptionDTO> Options { get; set; }

		public List<ProductVariantDTO> Variants { get; set; }

		public List<ProductImageDTO> Images { get; set; }

		public List<CustomFieldDTO> CustomFields { get; set; }

		public List<ProductListDTO> RelatedProducts { get; set; }

		public List<ProductListDTO> UpSellProducts { get; set; }

		public List<ProductListDTO> CrossSellProducts { get; set; }

		public ProductReviewSummaryDTO ReviewSummary { get; set; }

		public BrandDTO Brand { get; set; }

		public StockSettingDTO StockSetting { get; set; }
	}
}
