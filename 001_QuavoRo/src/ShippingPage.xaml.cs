/*
 * A checkout step that loads the store's shipping methods for the chosen shipping address and lets
 * the user pick one. Once a method is picked, it either opens the additional delivery info page or
 * runs checkout directly. OnAppearing starts a load whenever shippingList is still null. The load
 * callback fills the list view and preselects a method when there is exactly one. Service
 * callbacks switch to the main thread before touching dialogs, views or navigation.
 */
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using System.Collections.Generic;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShippingPage : ContentPage
	{
		private IWaitingDialog _waitingDialog;
		private IMessageDialog _messageDialog;
		private ISessionService _sessionService;
		private ShopService _shopService;
		private IUserService _userService;
		/// <summary>
		/// Both address IDs are passed on unchanged to checkout or the delivery info page, and the
		/// shipping address ID also scopes the method query.
		/// </summary>
		private string _billingAddressID;
		private string _shippingAddressID;
		private CheckoutInfoDTO _checkout;
		private PaymentMethodDTO _paymentMethod;
		private CheckoutResultDTO _checkoutResult;
		private ShippingMethodDTO _selectedShippingMethod;
		/// <summary>
		/// Stays null until a non-empty load succeeds, so a failed load is retried the next time
		/// the page appears.
		/// </summary>
		private List<ShippingMethodDTO> shippingList;

		public ShippingPage(ISessionService sessionService, ShopService shopService, IWaitingDialog waitingDialog, IMessageDialog messageDialog,
							IUserService userService, string billingAddressID, string shippingAddressID)
		{
			InitializeComponent();
			_sessionService = sessionService;
			_shopService = shopService;
			_waitingDialog = waitingDialog;
			_messageDialog = messageDialog;
			_userService = userService;
			_billingAddressID = billingAddressID;
			_shippingAddressID = shippingAddressID;
			InitializeViewControls();
		}
		private void InitializeViewControls()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			ContentMainLayout.Children.Insert(0, new TitleView(Lang.Get(LangKey.SHIPPING_METHOD), _sessionService.Store.Theme.HeaderBackgroundColor, _sessionService.Store.Theme.HeaderTextColor));
			BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
			ShippingListView.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
			ShippingListView.ItemSelected += ShippingListView_ItemSelected;
			SelectedShippingFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
			SelectedShippingLabel.Text = Lang.Get(LangKey.SET_SHIPPING_METHOD_ACTION);
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (Device.RuntimePlatform == Device.iOS)
			{
				// The flag is cleared before the completed page is shown modally, so the completed
				// page appears only once per successful payment.
				if (_userService.IsPaymentCompletedSuccessfully)
				{
					ContentMainLayout.IsVisible = false;
					_userService.IsPaymentCompletedSuccessfully = false;
					CheckoutCompletedPage paymentCompletedPage = Container.Resolve<CheckoutCompletedPage>();
					Navigation.PushModalAsync(paymentCompletedPage);
				}
			}
			if (shippingList == null)
			{
				// Clears any earlier pick before the list is reloaded.
				_selectedShippingMethod = null;
				LoadList();
			}
		}
		public void OnSelectedAddressLayoutTabbed(object sender, EventArgs e)
		{
			if (_selectedShippingMethod != null)
			{
				if (_sessionService.Store.Settings.UseAdditionalDeliveryInfo == true)
				{
					AdditionalDeliveryInfoPage additionalDeliveryInfoPage = Container.Resolve<AdditionalDeliveryInfoPage>(
					new ParameterOverride("shippingAddressID", _shippingAddressID),
					new ParameterOverride("billingAddressID", _billingAddressID),
					new ParameterOverride("shippingMethodID", _selectedShippingMethod.ID));
					Navigation.PushAsync(additionalDeliveryInfoPage);
				}
				else
				{
					Checkout();
				}
			}
			else
			{
				_messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SELECT_SHIPPING_METHOD), Lang.Get(LangKey.OK));
			}
		}
		private void LoadList()
		{
			_waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
			// The result arrives in HandleGetShippingMethodListCompleted, which hides the waiting
			// dialog shown here.
			_shopService.GetShippingMethods(_sessionService.Store.ID, _shippingAddressID, HandleGetShippingMethodListCompleted);
		}
		private void HandleGetShippingMethodListCompleted(RestResponse<BaseResponse<List<ShippingMethodDTO>>> response)
		{
			Device.InvokeOnMainThreadAsync(() =>
			{
				_waitingDialog.Hide();
				// Success needs a completed transport, a non-null body and error code 0; anything
				// else goes to the shop service's error display.
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					if (response.Data.Data.Count == 0)
					{
						// With no methods the user is warned and sent back after pressing OK, and
						// shippingList stays null.
						_messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SHIPPING_METHOD_NOT_FOUND), Lang.Get(LangKey.OK), () => { Navigation.PopAsync(); });
						return;
					}
					int width = 180;
					// Each row is given 180 units of height, so three methods request 540.
					ShippingListView.HeightRequest = response.Data.Data.Count * width;
					ShippingListView.ItemsSource = response.Data.Data;
					shippingList = response.Data.Data;
					if (response.Data.Data.Count == 1)
					{
						// A single method is selected without a tap, so the user can continue
						// straight away.
						_selectedShippingMethod = response.Data.Data[0];
					}
				}
				else
				{
					_shopService.ShowErrorMessage(response.Data);
				}
			});
		}
		void ShippingListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// The event also fires with a null item when the selection is cleared, and that case
			// is ignored.
			if (e.SelectedItem == null)
				return;
			_selectedShippingMethod = (ShippingMethodDTO)e.SelectedItem;
			shippingList.ForEach(x =>
			{
				// Matching by ID leaves exactly the tapped method flagged and clears the flag on
				// all others.
				x.IsSelected = x.ID == _selectedShippingMethod.ID;
			});
			// Resetting ItemsSource to null before assigning the same list forces the rows to be
			// rebuilt, so the changed IsSelected values show.
			ShippingListView.ItemsSource = null;
			ShippingListView.ItemsSource = shippingList;
		}
		private void Checkout()
		{
			_waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
			// Only the store, the two addresses and the shipping method ID are supplied; every
			// other checkout argument is null.
			_shopService.Checkout(_sessionService.Store.ID, null, _shippingAddressID, _billingAddressID, _selectedShippingMethod.ID, null,
									 null, null, null, null, null, null, null, null, null, null, HandleCheckoutCompleted);
		}
		private void HandleCheckoutCompleted(RestResponse<BaseResponse<CheckoutResultDTO>> response)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				_waitingDialog.Hide();
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					// Navigation happens only when the result carries RedirectPayment; otherwise
					// the page stays open once the dialog is hidden.
					if (response.Data.Data.RedirectPayment != null)
					{
						_checkoutResult = response.Data.Data;

						// Android opens a PaymentRedirectionPage resolved from the container, and
						// other platforms open a CustomPaymentPage built directly with the same
						// result.
						if (Device.RuntimePlatform == Device.Android)
						{
							PaymentRedirectionPage redirectOrderPage = Container.Resolve<PaymentRedirectionPage>(new ParameterOverride("checkoutResult", _checkoutResult));
							Navigation.PushAsync(redirectOrderPage);
						}
						else
						{
							Navigation.PushAsync(new CustomPaymentPage(_checkoutResult));

						}

					}
				}
				else
				{
					_shopService.ShowErrorMessage(response.Data);
				}
			});
		}
	}
}
