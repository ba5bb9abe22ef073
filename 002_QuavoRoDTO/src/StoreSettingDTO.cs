/*
 * Carries store-wide display, account and cart settings as plain settable properties, with address
 * rules nested in a separate object.
 */
namespace QuavoRo.DTO
{
    public class AddressSettingDTO
    {
        public bool IsIdNoRequired { get; set; }
    }

    public class StoreSettingDTO
    {
        public bool RegisterMobileRequired { get; set; }

        public string LostMyPasswordUrl { get; set; }

        public bool IsDealerActive { get; set; }

        public bool IsMembershipRequired { get; set; }

        public bool HideQuantity { get; set; }

        public decimal ImageAspectRatio { get; set; }

        public bool ShowOutStockProductLabel { get; set; }

        public bool ShowOutStockProductInLast { get; set; }

        public bool ShowDiscountPercentage { get; set; }

        public bool ShowCategoryIcon { get; set; }

        public bool ShowRegisterScreen { get; set; }

        /// <summary>
        /// Stays null until assigned, so callers must check it before reading IsIdNoRequired.
        /// </summary>
        public AddressSettingDTO Address { get; set; }

        /// <summary>
        /// Plain int with no range check here; zero or negative values are kept as set.
        /// </summary>
        public int ProductMaxQuantityLimit { get; set; }

        public bool ShowAddToCartInProductList { get; set; }

        public bool ShowBrand { get; set; }

        public bool UseAdditionalDeliveryInfo { get; set; }
    }
}
