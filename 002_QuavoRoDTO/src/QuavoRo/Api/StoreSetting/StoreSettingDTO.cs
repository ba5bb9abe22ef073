/*
 * Store-wide flags for mobile registration, dealer mode, membership, quantity display,
 * out-of-stock labels and discount percentage, plus a lost password URL and a decimal image aspect
 * ratio.
 */
namespace QuavoRo.Api.StoreSetting
{
    public class StoreSettingDTO
    {
        public bool RegisterMobileRequired { get; set; }

        public string LostMyPasswordUrl { get; set; }

        public bool IsDealerActive { get; set; }
        public bool IsMembershipRequired { get; set; }
        public bool HideQuantity { get; set; }
        public decimal ImageAspectRatio { get; set; }

        public bool ShowOutStockProductLabel { get; set; }

        public bool ShowDiscountPercentage { get; set; }
    }
}
