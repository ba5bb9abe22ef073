/*
 * Shows the customer's saved addresses for the current store, either for plain management or as an
 * address-selection step of checkout. The mode comes from three intent extras, or from the saved
 * bundle after recreation, and it sets the title, which footer controls appear and where the
 * confirm button leads. Each OnResume reloads the list through ShopService, and the callbacks
 * rebuild the adapter on the UI thread. Row taps go to the adapter, which reports the chosen
 * address through TableRowSelected; a long press offers deletion followed by a reload.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using System.Collections.Generic;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
	[Activity]
	public class AddressListScreen : BaseScreen
	{
		IMessageDialog _messageDialog;
		private IWaitingDialog _waitingDialog;

		private ShopService _shopService;

		private List<CustomerAddressDTO> _addressList;
		private AddressAdapter _addressAdapter;

		private bool _selectForCheckout;
		private bool _isShippingAddress;
		/// <summary>
		/// ID of the shipping address picked on an earlier instance of this screen; used only in
		/// billing mode, where it is forwarded unchanged to ShippingScreen.
		/// </summary>
		private string _shippingAddressID;
		/// <summary>
		/// Set by the adapter's row selection, or set automatically when the list holds exactly one
		/// address; cleared on every reload so a deleted address cannot stay selected.
		/// </summary>
		private CustomerAddressDTO _selectedAddress;

		private ListView _mainListView;
		private LinearLayout _footerLinearLayout;
		private LinearLayout _sameAddressLinearLayout;
		private CheckBox _sameAddressCheckBox;
		private Button _addAddressButton;
		private Button _checkoutButton;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_messageDialog = Container.Resolve<IMessageDialog>();
			_waitingDialog = Container.Resolve<IWaitingDialog>();
			_shopService = Container.Resolve<ShopService>();

			// A null bundle means a fresh start, so the mode comes from the launching intent;
			// after recreation the values written in OnSaveInstanceState are used instead. Missing
			// booleans default to false, which is browse mode.
			if (bundle == null)
			{
				_selectForCheckout = Intent.GetBooleanExtra("selectForCheckout", false);
				_isShippingAddress = Intent.GetBooleanExtra("isShippingAddress", false);
				_shippingAddressID = Intent.GetStringExtra("shippingAddressID");
			}
			else
			{
				_selectForCheckout = bundle.GetBoolean("selectForCheckout", false);
				_isShippingAddress = bundle.GetBoolean("isShippingAddress", false);
				_shippingAddressID = bundle.GetString("shippingAddressID");
			}

			SetContentView(Resource.Layout.address_list_screen);
			ViewDidLoad();
		}

		/// <summary>
		/// Writes the three mode fields under the same keys OnCreate reads, so a recreated screen
		/// keeps its mode.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBoolean("selectForCheckout", _selectForCheckout);
			outState.PutBoolean("isShippingAddress", _isShippingAddress);
			outState.PutString("shippingAddressID", _shippingAddressID);

			base.OnSaveInstanceState(outState);
		}

		public void ViewDidLoad()
		{
			// The three branches cover every combination of the two flags, so a title is always
			// set.
			if (_selectForCheckout && _isShippingAddress)
				Title = Lang.Get(LangKey.SELECT_ADDRESS);
			else if (_selectForCheckout && !_isShippingAddress)
				Title = Lang.Get(LangKey.SELECT_BILLING_ADDRESS);
			else if (!_selectForCheckout)
				Title = Lang.Get(LangKey.MY_ADDRESSES);

			InitializeViewControls();
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Reloading here rather than in OnCreate picks up addresses added on AddAddressScreen
			// when the user returns.
			LoadList();
		}

		private void InitializeViewControls()
		{
			_mainListView = base.FindViewById<ListView>(Resource.Id.AddressListScreenMainListView);
			_mainListView.ItemClick += HandleItemClick;
			_mainListView.ItemLongClick += HandleItemLongClick;

			_footerLinearLayout = base.FindViewById<LinearLayout>(Resource.Id.AddressListScreenFooterLinearLayout);
			// The footer stays hidden until the first successful load shows it.
			_footerLinearLayout.Visibility = ViewStates.Gone;

			_sameAddressLinearLayout = base.FindViewById<LinearLayout>(Resource.Id.AddressListScreenSameAddressLinearLayout);
			// The same-address checkbox only applies when picking the shipping address for
			// checkout, so it is hidden in billing mode and in browse mode.
			if (_selectForCheckout && !_isShippingAddress)
				_sameAddressLinearLayout.Visibility = ViewStates.Gone;
			else if (!_selectForCheckout)
				_sameAddressLinearLayout.Visibility = ViewStates.Gone;

			_sameAddressCheckBox = base.FindViewById<CheckBox>(Resource.Id.AddressListScreenSameAddressCheckBox);
			_sameAddressCheckBox.Text = Lang.Get(LangKey.USE_SHIPPING_AS_BILLING);

			_checkoutButton = base.FindViewById<Button>(Resource.Id.AddressListScreenCheckoutButton);
			_checkoutButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));

			if (_isShippingAddress)
				_checkoutButton.Text = Lang.Get(LangKey.SET_SHIPPING_ADDRESS_ACTION).ToUpper();
			else
				_checkoutButton.Text = Lang.Get(LangKey.SET_BILLING_ADDRESS_ACTION).ToUpper();

			_checkoutButton.Click += (object sender, EventArgs e) =>
			{
				if (_selectedAddress != null)
				{
					// With the box ticked, one ID is sent as both shipping and billing. Unticked,
					// a second instance of this screen opens in billing mode carrying the shipping
					// ID. In billing mode, the stored shipping ID is combined with the chosen
					// billing ID.
					if (_isShippingAddress && _sameAddressCheckBox.Checked)
					{
						Intent intent = new Intent(this, typeof(ShippingScreen));
						intent.PutExtra("shippingAddressID", _selectedAddress.ID);
						intent.PutExtra("billingAddressID", _selectedAddress.ID);
						StartActivity(intent);
					}
					else if (_isShippingAddress && !_sameAddressCheckBox.Checked)
					{
						Intent intent = new Intent(this, typeof(AddressListScreen));
						intent.PutExtra("selectForCheckout", true);
						intent.PutExtra("isShippingAddress", false);
						intent.PutExtra("shippingAddressID", _selectedAddress.ID);
						StartActivity(intent);
					}
					else if (!_isShippingAddress)
					{
						Intent intent = new Intent(this, typeof(ShippingScreen));
						intent.PutExtra("shippingAddressID", _shippingAddressID);
						intent.PutExtra("billingAddressID", _selectedAddress.ID);
						StartActivity(intent);
					}
				}
				else
					_messageDialog.Show(this, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SELECT_ADDRESS), Lang.Get(LangKey.OK));
			};

			// Browse mode has no confirm step.
			if (!_selectForCheckout)
				_checkoutButton.Visibility = ViewStates.Gone;

			_addAddressButton = base.FindViewById<Button>(Resource.Id.AddressListScreenAddAddressButton);
			_addAddressButton.Text = Lang.Get(LangKey.ADD_NEW_ADDRESS).ToUpper();
			_addAddressButton.Click += (object sender, EventArgs e) =>
			{
				Intent intent = new Intent(this, typeof(AddAddressScreen));
				StartActivity(intent);
			};
		}

		private void LoadList()
		{
			_selectedAddress = null;

			_waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
			_shopService.GetAddressList(SessionService.Store.ID, HandleGetAddressListCompleted);
		}

		private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Taps that arrive before the first load finishes have no adapter and are ignored.
			if (_addressAdapter != null)
				_addressAdapter.RowButtonClick(e.Position);
		}

		private void HandleItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			// The local captures this row's address, so the delete callback acts on it even if the
			// list is replaced before the user chooses.
			var address = _addressList[e.Position];

			var alert = new AlertDialog.Builder(this);
			alert.SetTitle(address.Name);
			alert.SetItems(new string[] { Lang.Get(LangKey.DELETE), Lang.Get(LangKey.CANCEL) }, new EventHandler<DialogClickEventArgs>(delegate (object innerSender, DialogClickEventArgs innerE)
			   {
				   ((IDialogInterface)innerSender).Dismiss();

				   // Index 0 is Delete; Cancel at index 1 only dismisses the dialog.
				   if (innerE.Which == 0)
				   {
					   _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
					   _shopService.DeleteAddress(SessionService.Store.ID, address.ID, HandleDeleteAddressCompleted);
				   }
			   }));
			alert.Create().Show();
		}

		private void HandleGetAddressListCompleted(Network.RestResponse<BaseResponse<List<CustomerAddressDTO>>> response)
		{
			// The service callback may not run on the UI thread, so dialog and view changes are
			// posted to it.
			RunOnUiThread(() =>
			{
				_waitingDialog.Hide();
				if (response.ResponseStatus == Network.RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					// The screen keeps its own copy, which both the adapter and the long-press
					// lookup index into by position.
					_addressList = new List<CustomerAddressDTO>(response.Data.Data);
					_addressAdapter = new AddressAdapter(this, _addressList, _selectForCheckout);
					_addressAdapter.TableRowSelected += HandleTableRowSelected;
					_mainListView.Adapter = _addressAdapter;
					_footerLinearLayout.Visibility = ViewStates.Visible;

					// With exactly one address it is preselected, so checkout can go on without a
					// tap; with zero or several addresses the user must pick one.
					if (response.Data.Data.Count == 1)
						_selectedAddress = _addressList[0];
				}
				else
					_shopService.ShowErrorMessage(this, response.Data);
			});
		}

		private void HandleDeleteAddressCompleted(Network.RestResponse<BaseResponse> response)
		{
			RunOnUiThread(() =>
			{
				_waitingDialog.Hide();
				// A successful delete triggers a full reload, which also clears the selection.
				if (response.ResponseStatus == Network.RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
					LoadList();
				else
					_shopService.ShowErrorMessage(this, response.Data);
			});
		}

		/// <summary>
		/// The adapter passes the row's address object as data.
		/// </summary>
		private void HandleTableRowSelected(object sender, int rowIndex, object data)
		{
			_selectedAddress = (CustomerAddressDTO)data;
		}
	}
}
