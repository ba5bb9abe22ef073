/*
 * Result codes that screens pass to SetResult. Members without a value take the previous one plus
 * one, so StateProvince is 2001 and FilterPriceScreen is 7005.
 */
using Android.App;
using Android.Content;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public enum ActivityResultCode
    {
        Country = 2000,
        StateProvince,
        CityTown,
        PaymentRedirect = 5001,

        ExternalCheckout = 6001,

        FilterListScreen = 7000,
        FilterValueListScreen,
        FilterBrandListScreen,
        FilterColorListScreen,
        FilterSizeListScreen,
        FilterPriceScreen
    }
}
