/*
 * Runs the order-confirmation step of checkout. It takes the shipping address, billing address and
 * shipping method IDs from the launching intent or from saved state, asks the shop service for the
 * checkout summary, and then fills a payment-method spinner and the subtotal, discount, tax,
 * shipping and total rows. Placing the order validates the chosen method and card fields, then
 * calls the shop service's Checkout. A response with a redirect payment goes through
 * PaymentRedirectScreen and comes back in OnActivityResult; otherwise, or after a successful
 * redirect, CheckoutCompleted clears cart state and opens CheckoutCompletedScreen. Network
 * callbacks move onto the UI thread before touching views.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;

using Square.Picasso;

namespace QuavoRo.Droid
{
    [Activity ()]            
    public class CheckoutScreen : BaseScreen
    {
        private QuavoRo.UI.Dialogs.IWaitingDialog _waitingDialog;
        private QuavoRo.UI.Dialogs.IMessageDialog _messageDialog;
        private QuavoRo.Services.ShopService _shopService;
        private QuavoRo.Services.IUserService _userService;
        private QuavoRo.Helpers.IJsonHelper _jsonHelper;
        private ScrollView _paymentScrollView;
        private TextView _paymentMethodTextView;
        private Spinner _paymentMethodSpinner;
        private LinearLayout _infoLinearLayout;
        private TextView _infoTitleTextView;
        private TextView _infoTextView;
        private CreditCardView _creditCardView;
        private LinearLayout _footerLinearLayout;
        private TextView _subtotalTitleTextView;
        private TextView _subtotalTextView;
        private TextView _discountTitleTextView;
        private TextView _discountTextView;
        private TextView _taxTitleTextView;
        private TextView _taxTextView;
        private LinearLayout _shippingLinearLayout;
        private TextView _shippingTitleTextView;
        private TextView _shippingTextView;
        private TextView _totalTitleTextView;
        private TextView _totalTextView;
        private Button _checkoutButton;

        /// <summary>
        /// Checkout summary from the server; its PaymentMethods list backs the spinner, shifted by
        /// one for the prompt entry at position 0.
        /// </summary>
        private QuavoRo.DTO.CheckoutInfoDTO _checkout;
        /// <summary>
        /// These IDs come from earlier screens, are passed unchanged to both GetCheckout and
        /// Checkout, and survive recreation through the saved bundle.
        /// </summary>
        private string _shippingAddressID;
        private string _billingAddressID;
        private string _shippingMethodID;
        /// <summary>
        /// The selected payment method, or null while the spinner shows its prompt entry;
        /// FieldsAreValid rejects null.
        /// </summary>
        private QuavoRo.DTO.PaymentMethodDTO _paymentMethod;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate(bundle);

            // Services are resolved first because the state restore below needs _jsonHelper to
            // deserialize the saved DTOs.
            _messageDialog = Container.Resolve<QuavoRo.UI.Dialogs.IMessageDialog>();
            _waitingDialog = Container.Resolve<QuavoRo.UI.Dialogs.IWaitingDialog>();
            _shopService = Container.Resolve<QuavoRo.Services.ShopService>();
            _userService = Container.Resolve<QuavoRo.Services.IUserService>();
            _jsonHelper = Container.Resolve<QuavoRo.Helpers.IJsonHelper>();

            // A non-null bundle means the activity is being recreated, so values come from what
            // OnSaveInstanceState wrote; otherwise they come from the launching intent under the
            // same keys.
            if (bundle != null)
            {
                _shippingMethodID = bundle.GetString("shippingMethodID");
                _shippingAddressID = bundle.GetString("shippingAddressID");
                _billingAddressID = bundle.GetString("billingAddressID");

                // The DTOs are kept as JSON strings; a missing or empty entry leaves the field
                // null instead of being deserialized.
                if (!string.IsNullOrEmpty(bundle.GetString("checkout")))
                {
                    _checkout = _jsonHelper.DeserializeObject<QuavoRo.DTO.CheckoutInfoDTO>(bundle.GetString("checkout"));
                }

                if (!string.IsNullOrEmpty(bundle.GetString("paymentMethod")))
                {
                    _paymentMethod = _jsonHelper.DeserializeObject<QuavoRo.DTO.PaymentMethodDTO>(bundle.GetString("paymentMethod"));
                }
            }
            else
            {
                _shippingMethodID = this.Intent.GetStringExtra("shippingMethodID");
                _shippingAddressID = this.Intent.GetStringExtra("shippingAddressID");
                _billingAddressID = this.Intent.GetStringExtra("billingAddressID");

                if (!string.IsNullOrEmpty(this.Intent.GetStringExtra("checkout")))
                {
                    _checkout = _jsonHelper.DeserializeObject<QuavoRo.DTO.CheckoutInfoDTO>(this.Intent.GetStringExtra("checkout"));
                }

                if (!string.IsNullOrEmpty(this.Intent.GetStringExtra("paymentMethod")))
                {
                    _paymentMethod = _jsonHelper.DeserializeObject<QuavoRo.DTO.PaymentMethodDTO>(this.Intent.GetStringExtra("paymentMethod"));
                }
            }

            // AdjustPan pans the window rather than resizing it when the soft keyboard opens,
            // keeping the focused card field in view.
            Window.SetSoftInputMode (SoftInput.AdjustPan);

            SetContentView(Resource.Layout.checkout_screen);

            // ViewDidLoad looks up views and starts loading, so the layout must be set before it.
            ViewDidLoad();
        }

        /// <summary>
        /// Writes the IDs and the JSON form of the checkout and payment method under the keys
        /// OnCreate reads back; null DTOs are skipped, which OnCreate then sees as missing strings
        /// and leaves null.
        /// </summary>
        protected override void OnSaveInstanceState (Bundle outState)
        {
            outState.PutString("shippingAddressID", _shippingAddressID);
            outState.PutString("billingAddressID", _billingAddressID);
            outState.PutString("shippingMethodID", _shippingMethodID);

            if (_checkout != null)
            {
                outState.PutString("checkout", _jsonHelper.SerializeObject(_checkout));
            }

            if (_paymentMethod != null)
            {
                outState.PutString("paymentMethod", _jsonHelper.SerializeObject(_paymentMethod));
            }

            base.OnSaveInstanceState (outState);
        }

        /// <summary>
        /// Hides the payment area and footer until HandleGetCheckoutCompleted has data to show,
        /// then starts the load.
        /// </summary>
        public void ViewDidLoad ()
        {
            this.Title = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.ORDER_CONFIRMATION);

            _paymentScrollView = this.FindViewById<ScrollView> (Resource.Id.CheckoutScreenPaymentScrollView);
            _paymentScrollView.Visibility = ViewStates.Gone;

            _footerLinearLayout = this.FindViewById<LinearLayout> (Resource.Id.CheckoutScreenFooterLinearLayout);
            _footerLinearLayout.Visibility = ViewStates.Gone;

            this.LoadCheckout ();
        }

        /// <summary>
        /// Sets up every control that depends on _checkout. HandleGetCheckoutCompleted calls it
        /// only after assigning _checkout, because the spinner list is built from
        /// _checkout.PaymentMethods.
        /// </summary>
        private void InitializeViewControls ()
        {
            _paymentMethodSpinner = this.FindViewById<Spinner> (Resource.Id.CheckoutScreenPaymentMethodSpinner);

            // The spinner holds the method titles with a localized prompt inserted at index 0, so
            // position n maps to PaymentMethods[n - 1]; with methods A and B the list is prompt,
            // A, B, and position 2 selects B.
            List<string> paymentMethodList = _checkout.PaymentMethods.Select (x => x.Title).ToList ();
            paymentMethodList.Insert (0, QuavoRo.UI.Lang.Get (QuavoRo.UI.LangKey.PAYMENT_METHOD));

            var paymentMethodSpinnerAdapter = new ArrayAdapter<string> (this, Android.Resource.Layout.SimpleSpinnerItem, paymentMethodList.ToArray ());
            paymentMethodSpinnerAdapter.SetDropDownViewResource (Android.Resource.Layout.SimpleSpinnerDropDownItem);

            _paymentMethodSpinner.Adapter = paymentMethodSpinnerAdapter;
            // The handler uses _creditCardView and _infoLinearLayout, which are assigned further
            // down; selection events arrive on the UI thread after this method returns, by which
            // time both are set.
            _paymentMethodSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) => 
            {
                // Position 0 is the prompt: both panels are hidden and the selection is cleared so
                // validation will ask for a method.
                if (e.Position == 0)
                {
                    _creditCardView.Visibility = ViewStates.Gone;
                    _infoLinearLayout.Visibility = ViewStates.Gone;

                    _paymentMethod = null;
                }
                else
                {
                    _paymentMethod = _checkout.PaymentMethods[e.Position-1];

                    // Only Standard methods take card details, so only they show the card entry
                    // view.
                    if (_paymentMethod.PaymentMethodType == (int)QuavoRo.DTO.PaymentMethodType.Standard)
                    {
                        _creditCardView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        _creditCardView.Visibility = ViewStates.Gone;
                    }

                    // Methods flagged ShowPaymentInfo show their PaymentInfo text in the
                    // information panel; the others hide it.
                    if (_paymentMethod.ShowPaymentInfo)
                    {
                        _infoLinearLayout.Visibility = ViewStates.Visible;
                        _infoTextView.Text = _paymentMethod.PaymentInfo;
                    }
                    else
                    {
                        _infoLinearLayout.Visibility = ViewStates.Gone;
                    }
                }
            };

            _infoLinearLayout = this.FindViewById<LinearLayout> (Resource.Id.CheckoutScreenInfoLinearLayout);
            _infoTitleTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenInfoTitleTextView);
            _infoTitleTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.INFORMATION).ToUpper();
            _infoTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenInfoTextView);

            _creditCardView = this.FindViewById<CreditCardView> (Resource.Id.CheckoutScreenCreditCardView);

            _subtotalTitleTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenSubtotalTitleTextView);
            _subtotalTitleTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.SUBTOTAL).ToUpper();
            _subtotalTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenSubtotalTextView);

            _discountTitleTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenDiscountTitleTextView);
            _discountTitleTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.DISCOUNT).ToUpper();
            _discountTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenDiscountTextView);

            _taxTitleTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenTaxTitleTextView);
            _taxTitleTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.TAX).ToUpper();
            _taxTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenTaxTextView);

            _shippingLinearLayout = this.FindViewById<LinearLayout> (Resource.Id.CheckoutScreenShippingLinearLayout);
            _shippingTitleTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenShippingTitleTextView);
            _shippingTitleTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.SHIPPING).ToUpper();
            _shippingTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenShippingTextView);

            _totalTitleTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenTotalTitleTextView);
            _totalTitleTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.TOTAL).ToUpper();
            _totalTextView = this.FindViewById<TextView> (Resource.Id.CheckoutScreenTotalTextView);
            // The total uses the store theme's price color, while the checkout button below uses
            // its primary color.
            _totalTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PriceColor));

            _checkoutButton = this.FindViewById<Button> (Resource.Id.CheckOutScreenCheckoutButton);
            _checkoutButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _checkoutButton.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CHECKOUT_ACTION).ToUpper();
            // Placing the order goes through Checkout, which runs validation before any request is
            // sent.
            _checkoutButton.Click += (object c, EventArgs d) => 
            {
                this.Checkout();
            };
        }

        /// <summary>
        /// Checks inputs in a fixed order and stops at the first gap, showing one warning that
        /// names the missing field: payment method, then for Standard methods card owner, number,
        /// expiry and CVC. Whitespace-only text counts as missing; non-Standard methods need only a
        /// selection.
        /// </summary>
        protected bool FieldsAreValid()
        {
            if (_paymentMethod == null)
            {
                _messageDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.WARNING), string.Format(QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.FIELD_IS_REQUIRED_FORMAT), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.PAYMENT_METHOD)), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK));
                return false;
            }
            else
            {
                if (_paymentMethod.PaymentMethodType == (int) QuavoRo.DTO.PaymentMethodType.Standard)
                {
                    if (string.IsNullOrWhiteSpace(_creditCardView.CardOwner))
                    {
                        _messageDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.WARNING), string.Format(QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.FIELD_IS_REQUIRED_FORMAT), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_OWNER)), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK));
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(_creditCardView.CardNumber))
                    {
                        _messageDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.WARNING), string.Format(QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.FIELD_IS_REQUIRED_FORMAT), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_NUMBER)), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK));
                        return false;
                    }

                    // Expiry is set only by confirming the card view's date dialog, so either part
                    // being null means it was never confirmed.
                    if (!_creditCardView.ExpireMonth.HasValue || !_creditCardView.ExpireYear.HasValue)
                    {
                        _messageDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.WARNING), string.Format(QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.FIELD_IS_REQUIRED_FORMAT), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_EXPIRE_DATE)), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK));
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(_creditCardView.Cvc2))
                    {
                        _messageDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.WARNING), string.Format(QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.FIELD_IS_REQUIRED_FORMAT), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.CREDIT_CARD_CVV)), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Callback for LoadCheckout. Its work runs through RunOnUiThread, and the waiting dialog
        /// is hidden first on success and failure alike.
        /// </summary>
        private void HandleGetCheckoutCompleted (QuavoRo.Network.RestResponse<QuavoRo.DTO.BaseResponse<QuavoRo.DTO.CheckoutInfoDTO>> response)
        {
            this.RunOnUiThread(() => {
                _waitingDialog.Hide();

                // Success needs a completed transport status, a response body and error code 0;
                // anything else takes the failure branch.
                if (response.ResponseStatus == QuavoRo.Network.RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    var cartService = Container.Resolve<QuavoRo.Services.CartService> ();
                    var cartItemCount = response.Data.Data.Cart.CartItemCount;
                    // The cart badge is refreshed from the server's cart item count before the
                    // screen is filled in.
                    cartService.UpdateCartText (cartItemCount.ToString());

                    // _checkout must be set before InitializeViewControls, which builds the
                    // spinner from it; the text views assigned below are only looked up inside
                    // that call.
                    _checkout = response.Data.Data;
                    InitializeViewControls ();

                    _paymentScrollView.Visibility = ViewStates.Visible;
                    _footerLinearLayout.Visibility = ViewStates.Visible;

                    _subtotalTextView.Text = QuavoRo.Helpers.CurrencyHelper.GetFormatted(response.Data.Data.Cart.SubTotal);
                    _discountTextView.Text = QuavoRo.Helpers.CurrencyHelper.GetFormatted(response.Data.Data.Cart.Discount);
                    _taxTextView.Text = QuavoRo.Helpers.CurrencyHelper.GetFormatted(response.Data.Data.Cart.Tax);

                    // Shipping row: a null cost hides it, a cost of 0 shows the localized free
                    // label instead of a zero amount, and any other cost is formatted as currency.
                    if (!response.Data.Data.ShippingMethod.Cost.HasValue)
                    {
                        _shippingLinearLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        if (response.Data.Data.ShippingMethod.Cost == 0)
                        {
                            _shippingTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.SHIPPING_FREE);
                        }
                        else
                        {
                            _shippingTextView.Text = QuavoRo.Helpers.CurrencyHelper.GetFormatted(response.Data.Data.ShippingMethod.Cost.Value);
                        }
                    }

                    _totalTextView.Text = QuavoRo.Helpers.CurrencyHelper.GetFormatted(response.Data.Data.Cart.Total);
                }
                else
                {
                    // On failure the cart is re-checked and the shop service shows the error from
                    // the response body, which is null when no body came back.
                    Container.Resolve<QuavoRo.Services.CartService>().CheckCart();
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        /// <summary>
        /// Callback for Checkout, run on the UI thread with the same success test as
        /// HandleGetCheckoutCompleted.
        /// </summary>
        private void HandleCheckoutCompleted (QuavoRo.Network.RestResponse<QuavoRo.DTO.BaseResponse<QuavoRo.DTO.CheckoutResultDTO>> response)
        {
            this.RunOnUiThread(() => {

                _waitingDialog.Hide();

                if (response.ResponseStatus == QuavoRo.Network.RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // A non-null RedirectPayment means payment finishes on another screen: the
                    // result goes there as JSON and PaymentRedirectScreen is started for a result,
                    // handled in OnActivityResult. Otherwise the order is complete now.
                    if (response.Data.Data.RedirectPayment != null)
                    {
                        var paymentRedirectIntent = new Intent(this, typeof(PaymentRedirectScreen));
                        paymentRedirectIntent.PutExtra("checkoutResult", _jsonHelper.SerializeObject(response.Data.Data));
                        this.StartActivityForResult(paymentRedirectIntent, (int)ActivityResultCode.PaymentRedirect);
                    }
                    else
                    {
                        this.CheckoutCompleted(response.Data.Data);
                    }
                }
                else
                {
                    // Failure handling matches HandleGetCheckoutCompleted: re-check the cart, then
                    // show the server's error.
                    Container.Resolve<QuavoRo.Services.CartService>().CheckCart();
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        /// <summary>
        /// Finishes a placed order on the client: clears the cart badge text, drops the stored cart
        /// token, and opens CheckoutCompletedScreen with the result as JSON.
        /// </summary>
        private void CheckoutCompleted (QuavoRo.DTO.CheckoutResultDTO checkoutResult)
        {
            var cartService = Container.Resolve<QuavoRo.Services.CartService>();
            cartService.UpdateCartText(null);

            _userService.CartToken = null;

            var intent = new Intent (this, typeof(CheckoutCompletedScreen));
            intent.PutExtra("checkoutResult", _jsonHelper.SerializeObject(checkoutResult));

            this.StartActivity (intent);
        }

        /// <summary>
        /// Shows the waiting dialog, which HandleGetCheckoutCompleted hides, and requests the
        /// summary for the current store and the three stored IDs.
        /// </summary>
        private void LoadCheckout()
        {
            _waitingDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.PROCESSING));
            _shopService.GetCheckout(SessionService.Store.ID, _shippingAddressID, _billingAddressID, _shippingMethodID, HandleGetCheckoutCompleted);
        }

        /// <summary>
        /// The order is sent only after FieldsAreValid passes, so _paymentMethod is non-null at the
        /// switch below.
        /// </summary>
        private void Checkout()
        {
            if (FieldsAreValid())
            {
                _waitingDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.PROCESSING));

                switch ((QuavoRo.DTO.PaymentMethodType)_paymentMethod.PaymentMethodType)
                {
                    // Manual and Redirection methods send no card data; every card argument is
                    // null.
                    case QuavoRo.DTO.PaymentMethodType.Manual:
                    case QuavoRo.DTO.PaymentMethodType.Redirection:
                        _shopService.Checkout(SessionService.Store.ID, _paymentMethod.ID, _shippingAddressID, _billingAddressID, _shippingMethodID, null, null, null, null, null, null, null, null, null, null, null, HandleCheckoutCompleted);
                        break;
                    // Standard methods pass owner, number, expiry month and year, and CVC from the
                    // card view, all checked present by FieldsAreValid.
                    case QuavoRo.DTO.PaymentMethodType.Standard:
                        _shopService.Checkout(SessionService.Store.ID, _paymentMethod.ID, _shippingAddressID, _billingAddressID, _shippingMethodID, null, _creditCardView.CardOwner, _creditCardView.CardNumber, _creditCardView.ExpireMonth, _creditCardView.ExpireYear, _creditCardView.Cvc2, null, null, null, null, null, HandleCheckoutCompleted);
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces the spinner contents with only the current method's title and reloads the
        /// checkout summary; it needs _paymentMethod and the spinner to be set already.
        /// </summary>
        private void UpdatePaymentMethod()
        {
            var spinnerAdapter = new ArrayAdapter<string> (this, Android.Resource.Layout.SimpleSpinnerItem, new string[]{_paymentMethod.Title});
            _paymentMethodSpinner.Adapter = spinnerAdapter;
            spinnerAdapter.SetDropDownViewResource (Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinnerAdapter.NotifyDataSetChanged ();

            this.LoadCheckout ();
        }

        /// <summary>
        /// Handles the return from PaymentRedirectScreen: reads its success flag, false when the
        /// extra is absent, and the checkout result it sends back as JSON.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if ((int)resultCode == (int)ActivityResultCode.PaymentRedirect)
            {
                var isSuccess = data.GetBooleanExtra(PaymentRedirectScreen.PaymentRedirectExtraIsSuccessName, false);
                var checkoutResult = _jsonHelper.DeserializeObject<QuavoRo.DTO.CheckoutResultDTO>(data.GetStringExtra(PaymentRedirectScreen.PaymentRedirectExtraCheckoutResultName));

                if (isSuccess)
                {
                    // When the redirect has ComplatePayment set, the server is told the outcome,
                    // true here, with no callback; the order then completes locally without
                    // waiting for a reply.
                    if (checkoutResult.RedirectPayment.ComplatePayment)
                    {
                        _shopService.ComplateRedirectPayment(SessionService.Store.ID, checkoutResult.OrderID, true, null);
                    }

                    this.CheckoutCompleted (checkoutResult);
                }
                else
                {
                    // On failure the server is told false when ComplatePayment is set, and the
                    // user stays on this screen with a cancellation warning.
                    if (checkoutResult.RedirectPayment.ComplatePayment)
                    {
                        _shopService.ComplateRedirectPayment(SessionService.Store.ID, checkoutResult.OrderID, false, null);
                    }

                    _messageDialog.Show(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.WARNING), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.PAYMENT_REDIRECT_CANCELLED), QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK));
                }
            }
        }
    }
}
