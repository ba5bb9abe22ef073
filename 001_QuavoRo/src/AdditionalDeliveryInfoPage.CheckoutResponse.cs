/*
 * Handles the checkout server reply: on success with a payment redirect it stores the result and
 * opens a payment page chosen by platform, otherwise it shows an error.
 */
using QuavoRo.DTO;
using QuavoRo.Network;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace QuavoRo
{
    public partial class AdditionalDeliveryInfoPage : ContentPage
    {
	    private void OnCheckoutResponse(RestResponse<BaseResponse<CheckoutResultDTO>> response)
	    {
		    // Hidden before any branch, so the dialog closes whatever the outcome.
		    _waitingDialog.Hide();
		    if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
		    {
			    // A successful reply without RedirectPayment leaves the page where it is.
			    if (response.Data.Data.RedirectPayment != null)
			    {
				    _checkoutResult = response.Data.Data;
				    if (Device.RuntimePlatform == Device.Android)
				    {
					    // Android resolves the page through the container, passing the stored
					    // result as its "checkoutResult" parameter; other platforms build
					    // CustomPaymentPage directly.
					    PaymentRedirectionPage paymentRedirectionPage = Container.Resolve<PaymentRedirectionPage>(new ParameterOverride("checkoutResult", _checkoutResult));
					    Navigation.PushAsync(paymentRedirectionPage);
					    return;
				    }

				    CustomPaymentPage customPaymentPage = new CustomPaymentPage(_checkoutResult);
				    Navigation.PushAsync(customPaymentPage);
			    }
		    }
		    else
		    {
			    // Reached on a transport failure, a null body or a nonzero ErrorCode.
			    _shopService.ShowErrorMessage(response.Data);
		    }
	    }
	}
}
