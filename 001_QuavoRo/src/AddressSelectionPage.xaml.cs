/*
 * Shows the customer's saved addresses for the current store and serves two modes: managing
 * addresses (edit, delete, add) or picking addresses during checkout. The constructor stores the
 * services and flags, then applies theme colours, and every OnAppearing sets the title and section
 * visibility before reloading the list through ShopService. The load callback runs on the main
 * thread, adjusts visibility, keeps or resets _selectedAddress, and rebinds the list through
 * SetSelectedAddressInList. At checkout the same page is used twice in a row, first for shipping
 * and then for billing, before ShippingPage receives both address IDs.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressSelectionPage : ContentPage
    {
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private ShopService _shopService;
        private ISessionService _sessionService;
        /// <summary>
        /// When false, the page only manages addresses: selection taps are ignored and the continue
        /// layout is hidden.
        /// </summary>
        private bool _selectForCheckout;
        /// <summary>
        /// True for the shipping step of checkout and false for the billing step, which reuses this
        /// page.
        /// </summary>
        private bool _isShippingAddress;
        /// <summary>
        /// Shipping address ID carried from the shipping step so the billing step can pass both IDs
        /// to ShippingPage; it is only read when _isShippingAddress is false.
        /// </summary>
        private string _shippingAddressID;
        /// <summary>
        /// Current choice, applied to the items' IsSelected flags by SetSelectedAddressInList and
        /// kept across reloads while its ID still exists.
        /// </summary>
        private DTO.CustomerAddressDTO _selectedAddress;
        /// <summary>
        /// Last loaded list and the items source of AddressStackLayoutList; it stays null until the
        /// first successful load.
        /// </summary>
        private List<DTO.CustomerAddressDTO> customerAddresses;
        public AddressSelectionPage(
            ISessionService sessionService,
            ShopService shopService,
            IWaitingDialog waitingDialog,
            IMessageDialog messageDialog,
            bool selectForCheckout,
            bool isShippingAddress,
            string shippingAddressID
            )
        {
            InitializeComponent();
            _sessionService = sessionService;
            _shopService = shopService;
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _selectForCheckout = selectForCheckout;
            _isShippingAddress = isShippingAddress;
            _shippingAddressID = shippingAddressID;
            // Called after the fields are assigned because it reads _sessionService for the store
            // theme colours.
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            this.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            // Content stays hidden until the first successful address load, so an unfilled page is
            // not shown behind the waiting dialog.
            this.Content.IsVisible = false;
            SameAddressCheckBox.Color = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            SelectedAddressLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            AddAddressFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            AddAddressLabel.Text = Lang.Get(LangKey.ADD_NEW_ADDRESS).ToUpper();
        }

        /// <summary>
        /// Runs on every appearance, including the return from the add or edit pages, so the list
        /// is reloaded and new or changed addresses appear.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_selectForCheckout && _isShippingAddress)
            {
                Title = Lang.Get(LangKey.SELECT_ADDRESS);
            }
            else if (_selectForCheckout && !_isShippingAddress)
            {
                Title = Lang.Get(LangKey.SELECT_BILLING_ADDRESS);
            }
            else if (!_selectForCheckout)
            {
                Title = Lang.Get(LangKey.MY_ADDRESSES);
            }

            // The checkbox is reset to checked on each appearance of the shipping step, so by
            // default the chosen address is used for billing too.
            if (_selectForCheckout && _isShippingAddress)
            {
                SameAddressCheckBox.IsChecked = true;
            }
            else if (_selectForCheckout && !_isShippingAddress)
            {
                SameAdressFlexLayout.IsVisible = false;
            }
            else if(!_selectForCheckout)
            {
                Title = Lang.Get(LangKey.MY_ADDRESSES);
                SameAdressFlexLayout.IsVisible = false;
                SelectedAddressLayout.IsVisible = false;
            }

            SameAddressLabel.Text = Lang.Get(LangKey.USE_SHIPPING_AS_BILLING);

            if (_isShippingAddress)
            {
                SelectedAddressLabel.Text = Lang.Get(LangKey.SET_SHIPPING_ADDRESS_ACTION).ToUpper();
            }
            else
            {
                // For the billing step the same-address option is hidden again, whatever the
                // branches above did.
                SameAdressFlexLayout.IsVisible = false;
                SelectedAddressLabel.Text = Lang.Get(LangKey.SET_BILLING_ADDRESS_ACTION).ToUpper();
            }
            LoadList();
        }

        private void LoadList()
        {
            // The dialog is hidden in HandleGetAddressListCompleted on both success and failure.
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _shopService.GetAddressList(_sessionService.Store.ID, HandleGetAddressListCompleted);
        }

        private void HandleGetAddressListCompleted(Network.RestResponse<DTO.BaseResponse<List<DTO.CustomerAddressDTO>>> response)
        {
            // All control updates are posted to the main thread via Device.BeginInvokeOnMainThread
            // because this handler changes view state.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs a completed request, a body and ErrorCode 0; otherwise
                // ShowErrorMessage receives response.Data, which is null when the body is missing.
                if (response.ResponseStatus == Network.RestResponseStatus.Completed
                && response.Data != null
                && response.Data.ErrorCode == 0)
                {
                    Content.IsVisible = true;

                    // With no addresses, both the same-address option and the continue layout are
                    // hidden.
                    if (response.Data.Data.Count == 0)
                    {
                        SameAdressFlexLayout.IsVisible = false;
                        SelectedAddressLayout.IsVisible = false;
                    }
                    else if (response.Data.Data.Count != 0 && _selectForCheckout)
                    {
                        if (_isShippingAddress)
                        {
                            SameAdressFlexLayout.IsVisible = true;
                        }
                        else
                        {
                            SameAdressFlexLayout.IsVisible = false;
                        }
                        SelectedAddressLayout.IsVisible = true;
                    }

                    // A single address is preselected so the customer can continue without tapping
                    // it. With two or more, any earlier _selectedAddress is kept and matched by
                    // ID if it still exists, so it stays highlighted after a reload; otherwise it
                    // is cleared.
                    if (response.Data.Data.Count == 1)
                    {
                        _selectedAddress = response.Data.Data[0];
                    }
                    else if (_selectedAddress != null
                        && !response.Data.Data.Exists(x => x.ID == _selectedAddress.ID))
                    {
                        _selectedAddress = null;
                    }

                    // Stored before rebinding so that SetSelectedAddressInList marks the items of
                    // the new list.
                    customerAddresses = response.Data.Data;
                    SetSelectedAddressInList();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        private void HandleDeleteAddressCompleted(Network.RestResponse<DTO.BaseResponse> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == Network.RestResponseStatus.Completed
                && response.Data != null
                && response.Data.ErrorCode == 0)
                {
                    // Reloading after a successful delete also clears _selectedAddress when it was
                    // the deleted address, because its ID is no longer in the list.
                    LoadList();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        public void OnActiveSelectedTapped(object sender, EventArgs e)
        {
            // The address is read from the CommandParameter of the first gesture recognizer on the
            // tapped StackLayout, so the item template must place it there first.
            if (_selectForCheckout)
            {
                TapGestureRecognizer me = (TapGestureRecognizer)((StackLayout)sender).GestureRecognizers[0];
                _selectedAddress = (DTO.CustomerAddressDTO)me.CommandParameter;
                SetSelectedAddressInList();
            }
        }
        public void OnEditedTapped(object sender, EventArgs e)
        {
            SvgCachedImage tappedIcon = sender as SvgCachedImage;
            DTO.CustomerAddressDTO customerAddress = tappedIcon.BindingContext as DTO.CustomerAddressDTO;
            // The container builds UpdateAddressPage with its customerAddressID constructor
            // parameter overridden by the ID of the address bound to the tapped icon.
            UpdateAddressPage page = Container.Resolve<UpdateAddressPage>(new ParameterOverride("customerAddressID", customerAddress.ID));
            this.Navigation.PushAsync(page);
        }
        public void OnDeletedTapped(object sender, EventArgs e)
        {
            SvgCachedImage tappedIcon = sender as SvgCachedImage;
            DTO.CustomerAddressDTO selectedAdress = tappedIcon.BindingContext as DTO.CustomerAddressDTO;

            // The delete only starts in the Yes action; no action is passed for No.
            _messageDialog.Confirm(Lang.Get(LangKey.CONFIRMATION), Lang.Get(LangKey.DELETE_ADDRESS_CONFIRMATION),
                Lang.Get(LangKey.YES), Lang.Get(LangKey.NO),
                () =>
                {
                    _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                    // The waiting dialog is hidden again in HandleDeleteAddressCompleted.
                    _shopService.DeleteAddress(_sessionService.Store.ID, selectedAdress.ID,
                        HandleDeleteAddressCompleted);
                }, null);

        }
        public void OnSelectedAddressLayoutTabbed(object sender, EventArgs e)
        {
            // Shipping step with the box checked sends the selected ID as both shipping and
            // billing; unchecked opens this page again for billing, carrying the selected ID as
            // shippingAddressID; the billing step combines the stored shipping ID with its own
            // selection. Example: choose 12 with the box unchecked, then 15 on the billing page,
            // and ShippingPage gets shipping 12 and billing 15.
            if (_selectedAddress != null)
            {
                if (_isShippingAddress
                    && SameAddressCheckBox.IsChecked)
                {
                    ShippingPage page = Container.Resolve<ShippingPage>(
                        new ParameterOverride("shippingAddressID", _selectedAddress.ID),
                        new ParameterOverride("billingAddressID", _selectedAddress.ID)
                        );
                    this.Navigation.PushAsync(page);
                }
                else if (_isShippingAddress
                    && !SameAddressCheckBox.IsChecked)
                {
                    AddressSelectionPage page = Container.Resolve<AddressSelectionPage>(
                        new ParameterOverride("selectForCheckout", true),
                        new ParameterOverride("isShippingAddress", false),
                        new ParameterOverride("shippingAddressID", _selectedAddress.ID)
                        );
                    this.Navigation.PushAsync(page);
                }
                else if (!_isShippingAddress)
                {
                    ShippingPage page = Container.Resolve<ShippingPage>(
                        new ParameterOverride("shippingAddressID", _shippingAddressID),
                        new ParameterOverride("billingAddressID", _selectedAddress.ID)
                        );
                    this.Navigation.PushAsync(page);
                }
                else
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SELECT_ADDRESS), Lang.Get(LangKey.OK));
                }
            }
            else
            {
                // With nothing selected the user is warned and no navigation happens.
                _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SELECT_ADDRESS), Lang.Get(LangKey.OK));
            }
        }
        public void OnAddAddressButtonTabbed(object sender, EventArgs e)
        {
            // No callback is needed because OnAppearing reloads the list when the user comes back.
            this.Navigation.PushAsync(Container.Resolve<AddAddressPage>(), true);
        }
        public void SetSelectedAddressInList()
        {
            // Children are cleared and the items source is set to null first, so that setting the
            // same list instance again recreates the item views with the new IsSelected values.
            AddressStackLayoutList.Children.Clear();
            BindableLayout.SetItemsSource(AddressStackLayoutList, null);
            if (_selectedAddress != null && customerAddresses != null)
            {
                // Only the item whose ID matches gets IsSelected true and all others get false;
                // with no selection the flags keep whatever the loaded data holds.
                customerAddresses.ForEach(x => x.IsSelected = x.ID == _selectedAddress.ID ? true : false);
            }
            BindableLayout.SetItemsSource(AddressStackLayoutList, customerAddresses);
        }
    }
}
