/*
 * Holds three URLs for one variant image, at small, regular and large size.
 */
namespace QuavoRo.DTO
{
    public class ProductVariantImageDTO
    {
        public string SmallUrl { get; set; }

        public string Url { get; set; }

        public string LargeUrl { get; set; }
    }
}
