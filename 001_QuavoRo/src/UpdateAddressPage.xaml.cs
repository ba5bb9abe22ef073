/*
 * Edits one existing customer address, identified by the ID passed to the constructor. On first
 * appearance the page shows a waiting dialog and asks the shop service for the address. The
 * callback returns to the main thread, stores the result and copies it into the form. The loader,
 * the country picker and the save all share the current country, state/province and city/town
 * selections. The country ID decides whether state and city come from picked objects or from typed
 * text. Saving runs validation first, sends the form to the shop service, and pops the page when
 * the server reports no error.
 */
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateAddressPage : ContentPage
    {
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private ISessionService _sessionService;
        private ShopService _shopService;
        private IUserService _userService;
        /// <summary>
        /// Stays null until a load succeeds. OnAppearing reloads only while it is null, so
        /// returning from the pushed country page, which raises OnAppearing again, does not refetch
        /// the address or overwrite the user's edits.
        /// </summary>
        private CustomerAddressDTO _customerAddress;
        /// <summary>
        /// Current selections, seeded from the loaded address and read by FieldsAreValid and
        /// UpdateAddress. For country "137" the state and city come from the text entries instead,
        /// so ViewDidLoaded leaves both objects unset. For "170" it leaves only the city unset.
        /// </summary>
        private CountryDTO _country;
        private StateProvinceDTO _stateProvince;
        private CityTownDTO _cityTown;
        /// <summary>
        /// Identifies the address on the server; it is used both to fetch the address and as the
        /// target of the update.
        /// </summary>
        private string _customerAddressID;

        public UpdateAddressPage(ISessionService sessionService, ShopService shopService, IUserService userService, IWaitingDialog waitingDialog, IMessageDialog messageDialog, string customerAddressID)
        {
            // InitializeComponent must run first, because InitializeViewControls writes to the
            // controls that it creates from the XAML.
            InitializeComponent();

            _sessionService = sessionService;
            _shopService = shopService;
            _userService = userService;
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _customerAddressID = customerAddressID;

            InitializeViewControls();
        }

        /// <summary>
        /// Sets localized placeholder and label text, plus colors taken from the current store's
        /// theme. The label texts set here double as placeholders until a value is chosen.
        /// </summary>
        private void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.ADDRESS_UPDATE);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            TitleEntry.Placeholder = Lang.Get(LangKey.ADDRESS_TITLE);
            FirstNameEntry.Placeholder = Lang.Get(LangKey.FIRST_NAME);
            LastNameEntry.Placeholder = Lang.Get(LangKey.LAST_NAME);
            CompanyEntry.Placeholder = Lang.Get(LangKey.ADDRESS_COMPANY);
            Street1Entry.Placeholder = Lang.Get(LangKey.ADDRESS_STREET1);
            Street2Entry.Placeholder = Lang.Get(LangKey.ADDRESS_STREET2);
            CountryLabel.Text = Lang.Get(LangKey.ADDRESS_COUNTRY);
            StateProvinceLabel.Text = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
            CityTownLabel.Text = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
            PhoneEntry.Placeholder = Lang.Get(LangKey.PHONE);
            VatOfficeEntry.Placeholder = Lang.Get(LangKey.ADDRESS_VAT_OFFICE);
            // The placeholder follows the same IsIdNoRequired setting that FieldsAreValid uses to
            // make the VAT number mandatory, so the hint and the validation agree.
            VatNumberEntry.Placeholder = _sessionService.Store.Settings.Address.IsIdNoRequired ? Lang.Get(LangKey.ADDRESS_VAT_NUMBER) : Lang.Get(LangKey.ADDRESS_VAT_NUMBER_NOT_REQUIRED);
            SaveFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            SaveLabel.Text = Lang.Get(LangKey.UPDATE_ACTION);

            // The free-text state and city layouts start hidden. Their placeholders are still set
            // so the entries read correctly whenever the layouts are shown.
            StateProvinceEntryLayout.IsVisible = false;
            CityTownEntryLayout.IsVisible = false;
            StateProvinceEntry.Placeholder = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
            CityTownEntry.Placeholder = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // After a failed load the field is still null, so the next appearance of the page
            // tries the request again.
            if (_customerAddress == null)
            {
                LoadAddress();
            }
        }

        /// <summary>
        /// Copies the loaded address into the form. It is called only from the successful load
        /// callback, so _customerAddress is non-null here. Blank text fields are skipped so the
        /// localized placeholders stay visible.
        /// </summary>
        public void ViewDidLoaded()
        {
            if (!String.IsNullOrWhiteSpace(_customerAddress.Name))
            {
                TitleEntry.Text = _customerAddress.Name;
            }
            if (!String.IsNullOrWhiteSpace(_customerAddress.FirstName))
            {
                FirstNameEntry.Text = _customerAddress.FirstName;
            }
            if (!String.IsNullOrWhiteSpace(_customerAddress.LastName))
            {
                LastNameEntry.Text = _customerAddress.LastName;
            }
            if (!String.IsNullOrWhiteSpace(_customerAddress.Company))
            {
                CompanyEntry.Text = _customerAddress.Company;
            }
            if (!String.IsNullOrWhiteSpace(_customerAddress.Street1))
            {
                Street1Entry.Text = _customerAddress.Street1;
            }
            if (!String.IsNullOrWhiteSpace(_customerAddress.Street2))
            {
                Street2Entry.Text = _customerAddress.Street2;
            }
            
            // _country is always rebuilt from the address, even when the name is blank, so after a
            // successful load FieldsAreValid never sees it as null. A null or unknown ID falls
            // through to the default case of the switch below.
            _country = new CountryDTO { ID = _customerAddress.CountryID, Name = _customerAddress.CountryName };
            if (!String.IsNullOrWhiteSpace(_country.Name))
            {
                CountryLabel.Text = _country.Name;
                // This color marks a label that holds a chosen value. HandleCountryTapped restores
                // CCCCCC together with the placeholder text when it clears a selection.
                CountryLabel.TextColor = Color.FromHex("7F8A92");
            }
            ChangeAddressSelectTypes(_country);

            // These branches must stay in step with UpdateAddress and FieldsAreValid. "1" and the
            // default fill both pickers, "137" fills both text entries, and "170" fills the state
            // picker and the city text entry.
            switch (_country.ID)
            {
                case "1":
                    _stateProvince = new StateProvinceDTO { ID = _customerAddress.StateProvinceID, Name = _customerAddress.StateProvinceName };
                    if (!String.IsNullOrWhiteSpace(_stateProvince.Name))
                    {
                        StateProvinceLabel.Text = _stateProvince.Name;
                        StateProvinceLabel.TextColor = Color.FromHex("7F8A92");
                    }
                    _cityTown = new CityTownDTO { ID = _customerAddress.CityTownID, Name = _customerAddress.CityTownName };
                    if (!String.IsNullOrWhiteSpace(_cityTown.Name))
                    {
                        CityTownLabel.Text = _cityTown.Name;
                        CityTownLabel.TextColor = Color.FromHex("7F8A92");
                    }
                    break;
                case "137":
                    // Unlike the other fields, the text is assigned even when it is blank.
                    StateProvinceEntry.Text = _customerAddress.StateProvinceName;
                    CityTownEntry.Text = _customerAddress.CityTownName;
                    break;
                case "170":
                    _stateProvince = new StateProvinceDTO { ID = _customerAddress.StateProvinceID, Name = _customerAddress.StateProvinceName };
                    if (!String.IsNullOrWhiteSpace(_stateProvince.Name))
                    {
                        StateProvinceLabel.Text = _stateProvince.Name;
                        StateProvinceLabel.TextColor = Color.FromHex("7F8A92");
                    }
                    CityTownEntry.Text = _customerAddress.CityTownName;
                    break;
                default:
                    _stateProvince = new StateProvinceDTO { ID = _customerAddress.StateProvinceID, Name = _customerAddress.StateProvinceName };
                    if (!String.IsNullOrWhiteSpace(_stateProvince.Name))
                    {
                        StateProvinceLabel.Text = _stateProvince.Name;
                        StateProvinceLabel.TextColor = Color.FromHex("7F8A92");
                    }
                    _cityTown = new CityTownDTO { ID = _customerAddress.CityTownID, Name = _customerAddress.CityTownName };
                    if (!String.IsNullOrWhiteSpace(_cityTown.Name))
                    {
                        CityTownLabel.Text = _cityTown.Name;
                        CityTownLabel.TextColor = Color.FromHex("7F8A92");
                    }
                    break;
            }

            if (!String.IsNullOrWhiteSpace(_customerAddress.Phone))
            {
                PhoneEntry.Text = _customerAddress.Phone;
            }
            if (!String.IsNullOrWhiteSpace(_customerAddress.VatOffice))
            {
                VatOfficeEntry.Text = _customerAddress.VatOffice;
            }
            if (!String.IsNullOrWhiteSpace(_customerAddress.VatNumber))
            {
                VatNumberEntry.Text = _customerAddress.VatNumber;
            }
        }

        /// <summary>
        /// Shows the waiting dialog before the asynchronous request.
        /// HandleGetCustomerAddressCompleted hides it on success and on failure alike.
        /// </summary>
        public void LoadAddress()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

            _shopService.GetAddress(_sessionService.Store.ID, _customerAddressID, HandleGetCustomerAddressCompleted);
        }

        private void HandleGetCustomerAddressCompleted(RestResponse<BaseResponse<CustomerAddressDTO>> response)
        {
            // The callback may arrive off the UI thread, so all dialog and control work is
            // marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() => {
                _waitingDialog.Hide();
                // Success needs all three conditions: the transport completed, a body was parsed,
                // and the server error code is 0. Anything else, including a null body, goes to
                // ShowErrorMessage with whatever Data holds.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _customerAddress = response.Data.Data;
                    ViewDidLoaded();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        public void OnCountryTapped(object sender, EventArgs e)
        {
            HandleCountryTapped();
        }

        public void OnStateProvinceTapped(object sender, EventArgs e)
        {
            Select_Country();
        }

        public void OnCityTownTabbed(object sender, EventArgs e)
        {
            Select_StateProvince();
        }

        /// <summary>
        /// Opens the country list and applies the user's choice through its CountrySelected event.
        /// </summary>
        private void HandleCountryTapped()
        {
            Device.BeginInvokeOnMainThread(() => {
                var countryPage = Container.Resolve<CountryPage>();
                // Each tap resolves a fresh page and attaches a new handler to it. On selection
                // the picked state and city objects are cleared and their labels reset, so values
                // picked for the old country are not sent with the new one. Validation then asks
                // for them again for every country except "137".
                countryPage.CountrySelected += delegate (object sender, CountryDTO country)
                {
                    _country = country;
                    CountryLabel.Text = _country.Name;
                    CountryLabel.TextColor = Color.FromHex("7F8A92");
                    ChangeAddressSelectTypes(_country);
                    _stateProvince = null;
                    _cityTown = null;
                    StateProvinceLabel.Text = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
                    StateProvinceLabel.TextColor = Color.FromHex("CCCCCC");
                    CityTownLabel.Text = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
                    CityTownLabel.TextColor = Color.FromHex("CCCCCC");
                };
                // The handler is attached before the push, so the selection made on the pushed
                // page is received here.
                Navigation.PushAsync(countryPage, true);
            });
        }

        public void OnSaveLayoutTabbed(object sender, EventArgs e)
        {
            UpdateAddress();
        }

        /// <summary>
        /// Nothing is sent unless FieldsAreValid passes. That method shows its own warning on
        /// failure, so this one simply does nothing then.
        /// </summary>
        private void UpdateAddress()
        {
            if (FieldsAreValid())
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));

                // Chooses what goes into the state and city ID arguments by country. For "137" the
                // typed text itself is sent in both. For "170" the picked state ID and the typed
                // city text are sent; otherwise both picked IDs. Example: a "170" address with a
                // picked state whose ID is "34" and a city typed as "Main" sends "34" and "Main".
                String stateProvinceID = "";
                String cyTownID = "";
                switch (_country.ID)
                {
                    case "1":
                        stateProvinceID = _stateProvince?.ID;
                        cyTownID = _cityTown?.ID;
                        break;
                    case "137":
                        stateProvinceID = StateProvinceEntry.Text;
                        cyTownID = CityTownEntry.Text;
                        break;
                    case "170":
                        stateProvinceID = _stateProvince?.ID;
                        cyTownID = CityTownEntry.Text;
                        break;
                    default:
                        stateProvinceID = _stateProvince?.ID;
                        cyTownID = _cityTown?.ID;
                        break;
                }

                // Arguments are positional, and the two nulls sit right after the state ID and
                // right after the city ID, so keep their positions when editing this call.
                // HandleUpdateAddressCompleted hides the waiting dialog shown above.
                _shopService.UpdateAddress(
                                _customerAddressID, 
                                _sessionService.Store.ID, 
                                TitleEntry.Text, 
                                FirstNameEntry.Text, 
                                LastNameEntry.Text, 
                                CompanyEntry.Text, 
                                Street1Entry.Text, 
                                Street2Entry.Text,
                                PhoneEntry.Text, 
                                _country.ID, 
                                stateProvinceID,
                                null, 
                                cyTownID, 
                                null, 
                                VatOfficeEntry.Text, 
                                VatNumberEntry.Text, 
                                HandleUpdateAddressCompleted);
            }
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, showing one warning that
        /// names that field and returning false. Company, Street2 and VAT office are never checked.
        /// </summary>
        protected bool FieldsAreValid()
        {
            
            if (String.IsNullOrWhiteSpace(TitleEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_TITLE)), Lang.Get(LangKey.OK));
                return false;
            }
            if (String.IsNullOrWhiteSpace(FirstNameEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.FIRST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }
            if (String.IsNullOrWhiteSpace(LastNameEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.LAST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }
            if (String.IsNullOrWhiteSpace(Street1Entry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STREET1)), Lang.Get(LangKey.OK));
                return false;
            }
            // ViewDidLoaded always assigns _country, so this case is reached when Save is tapped
            // before the address has finished loading.
            if (_country == null)
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_COUNTRY)), Lang.Get(LangKey.OK));
                return false;
            }

            // Mirrors the per-country branches in ViewDidLoaded and UpdateAddress. Country "1" and
            // the default need the picked state and city, "137" needs both text entries, and "170"
            // needs the picked state plus the city text.
            switch (_country.ID)
            {
                case "1":
                    if (_stateProvince == null)
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    if (_cityTown == null)
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;
                case "137":
                    if (String.IsNullOrWhiteSpace(StateProvinceEntry.Text))
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    if (String.IsNullOrWhiteSpace(CityTownEntry.Text))
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;
                case "170":
                    if (_stateProvince == null)
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    if (String.IsNullOrWhiteSpace(CityTownEntry.Text))
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;
                default:
                    if (_stateProvince == null)
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    if (_cityTown == null)
                    {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;
            }

            if (String.IsNullOrEmpty(PhoneEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_PHONE)), Lang.Get(LangKey.OK));
                return false;
            }
            // The VAT number is mandatory only when the store's address settings require an ID
            // number.
            if (_sessionService.Store.Settings.Address.IsIdNoRequired && String.IsNullOrEmpty(VatNumberEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_VAT_NUMBER)), Lang.Get(LangKey.OK));
                return false;
            }

            // Whenever a VAT number is given, required or not, its length must be 10 or 11
            // characters. Nine or twelve characters fail with the valid-format message, while ten
            // or eleven pass. Only the length is checked, not which characters are used.
            if (!String.IsNullOrEmpty(VatNumberEntry.Text)) 
            { 
                if (VatNumberEntry.Text.Length < 10 || VatNumberEntry.Text.Length > 11)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_VALID_FORMAT), Lang.Get(LangKey.ADDRESS_VAT_NUMBER)), Lang.Get(LangKey.OK));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// On success the page is popped back to the previous page. On failure it stays open with
        /// the user's edits, so Save can be tapped again.
        /// </summary>
        private void HandleUpdateAddressCompleted(RestResponse<BaseResponse> response)
        {
            Device.BeginInvokeOnMainThread(() => {
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    Navigation.PopAsync();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }
    }
}
