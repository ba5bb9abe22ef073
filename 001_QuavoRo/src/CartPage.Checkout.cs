/*
 * Sends the cart's checkout action either to shipping address selection, when a session token is
 * present, or to the login page, marked as coming from the cart.
 */
using System;
using ZXing.Net.Mobile.Forms;
using Newtonsoft.Json;
using QuavoRo.Services;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using QuavoRo.Behaviors;

namespace QuavoRo
{
    public partial class CartPage : LazyLoadedContentPage
    {
        private void ContinueToCheckout(object s, EventArgs e)
        {
            // A null, empty or whitespace-only session token counts as not signed in.
            if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
            {
                // The overrides ask for a shipping address chosen for checkout, starting with an
                // empty shipping address ID.
                Navigation.PushAsync(Container.Resolve<AddressSelectionPage>(
                    new Unity.Resolution.ParameterOverride("selectForCheckout", true),
                    new Unity.Resolution.ParameterOverride("isShippingAddress", true),
                    new Unity.Resolution.ParameterOverride("shippingAddressID", "")), true);
            }
            else
            {
                // The isFromCart override is passed to the login page when it is resolved.
                var loginPage = Container.Resolve<LoginPage>(
                    new Unity.Resolution.ParameterOverride("isFromCart", true));
                Navigation.PushAsync(loginPage);
            }
        }
    }
}
