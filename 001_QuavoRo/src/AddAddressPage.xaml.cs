/*
 * Collects a new address from a form, checks it, and sends it to the shop service. Picking a
 * country opens a country page whose selection event stores the country, switches the
 * state/province and city/town rows between picker layouts and free-text entries, and clears any
 * earlier picks. On save, FieldsAreValid runs first; only then does AddAddress show the waiting
 * dialog and call the service, and HandleAddAddressCompleted hides it. Country IDs "1", "137",
 * "170" and the default case are handled by matching switches in ChangeAddressSelectTypes,
 * FieldsAreValid and AddAddress, so a change to one must be made in all three.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAddressPage : ContentPage {

        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;

        private ISessionService _sessionService;
        private ShopService _shopService;
        private IUserService _userService;

        /// <summary>
        /// Null until a country is picked; FieldsAreValid rejects a save while it is null, which
        /// lets AddAddress read _country.ID without a check.
        /// </summary>
        private CountryDTO _country;
        /// <summary>
        /// Picked state/province and city/town objects, used only for countries whose rows show
        /// pickers; both are reset to null whenever the country changes.
        /// </summary>
        private StateProvinceDTO _stateProvince;
        private CityTownDTO _cityTown;


        public AddAddressPage(ISessionService sessionService, ShopService shopService, IUserService userService, IWaitingDialog waitingDialog, IMessageDialog messageDialog) {

            // Must run before InitializeViewControls, because the named controls it sets up are
            // created here.
            InitializeComponent();

            this._sessionService = sessionService;
            this._shopService = shopService;
            this._userService = userService;
            this._waitingDialog = waitingDialog;
            this._messageDialog = messageDialog;

            InitializeViewControls();
        }

        private void InitializeViewControls() {

            Title = Lang.Get(LangKey.ADD_NEW_ADDRESS);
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
            // The same IsIdNoRequired flag decides in FieldsAreValid whether an empty VAT number
            // blocks saving, so the placeholder matches that check.
            VatNumberEntry.Placeholder = _sessionService.Store.Settings.Address.IsIdNoRequired ? Lang.Get(LangKey.ADDRESS_VAT_NUMBER) : Lang.Get(LangKey.ADDRESS_VAT_NUMBER_NOT_REQUIRED);

            SaveFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            SaveLabel.Text = Lang.Get(LangKey.SAVE);

            // Both free-text layouts stay hidden until a country is chosen;
            // ChangeAddressSelectTypes then decides which rows are shown.
            StateProvinceEntryLayout.IsVisible = false;
            CityTownEntryLayout.IsVisible = false;

            StateProvinceEntry.Placeholder = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
            CityTownEntry.Placeholder = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
        }

        public void OnCountryTapped(object sender, EventArgs e) {
            HandleCountryTapped();
        }

        /// <summary>
        /// Handler for the state/province row; it forwards to CountryTap.
        /// </summary>
        public void OnStateProvinceTapped(object sender, EventArgs e) {
            CountryTap();
        }

        /// <summary>
        /// Handler for the city/town row; it forwards to StateProvinceTap.
        /// </summary>
        public void OnCityTownTabbed(object sender, EventArgs e) {
            StateProvinceTap();
        }

        private void HandleCountryTapped() {

            // The page is built and pushed on the main thread, and a new CountrySelected handler
            // is attached to each page that is resolved.
            Device.BeginInvokeOnMainThread(() => {

                var countryPage = Container.Resolve<CountryPage>();
                countryPage.CountrySelected += (sender, country) => {

                    this._country = country;

                    CountryLabel.Text = _country.Name;
                    CountryLabel.TextColor = Color.FromHex("7F8A92");

                    // Runs before the picks are cleared; it also empties both text entries, so no
                    // typed or picked value from the previous country remains.
                    this.ChangeAddressSelectTypes(this._country);

                    // Cleared so that a state or city picked under the old country cannot be
                    // validated or sent with the new one.
                    this._stateProvince = null;
                    this._cityTown = null;

                    StateProvinceLabel.Text = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
                    StateProvinceLabel.TextColor = Color.FromHex("CCCCCC");

                    CityTownLabel.Text = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
                    CityTownLabel.TextColor = Color.FromHex("CCCCCC");
                };

                this.Navigation.PushAsync(countryPage, true);
            });
        }

        public void OnSaveLayoutTabbed(object sender, EventArgs e) {
            AddAddress();
        }

        /// <summary>
        /// Nothing is sent and no waiting dialog appears when validation fails; FieldsAreValid has
        /// already shown the warning by then.
        /// </summary>
        private void AddAddress() {

            if (FieldsAreValid()) {

                // Shown before the request starts; HandleAddAddressCompleted hides it, so every
                // path through the service must reach that callback.
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));

                var stateProvinceId = "";
                var cityTownId = "";

                // Chooses where each value comes from, following the layouts set by
                // ChangeAddressSelectTypes: "1" and default send the picked objects' IDs, "137"
                // sends both typed texts, and "170" sends the picked state's ID with the typed
                // city. For example, with country "170", a picked state and "Foo" typed as the
                // city, stateProvinceId is that state's ID and cityTownId is "Foo".
                switch (_country.ID) {

                    case "1":

                        stateProvinceId = _stateProvince?.ID;
                        cityTownId = _cityTown?.ID;

                        break;
                    case "137":

                        stateProvinceId = StateProvinceEntry.Text;
                        cityTownId = CityTownEntry.Text;

                        break;
                    case "170":

                        stateProvinceId = _stateProvince?.ID;
                        cityTownId = CityTownEntry.Text;

                        break;

                    default:

                        stateProvinceId = _stateProvince?.ID;
                        cityTownId = _cityTown?.ID;

                        break;
                }

                // Company, Street2 and VAT office are sent as typed, and may be empty or null,
                // since validation does not check them.
                _shopService.AddAddress(_sessionService.Store.ID, TitleEntry.Text, FirstNameEntry.Text, LastNameEntry.Text, CompanyEntry.Text, Street1Entry.Text, Street2Entry.Text, PhoneEntry.Text, _country.ID, stateProvinceId, null, cityTownId, null, VatOfficeEntry.Text, VatNumberEntry.Text, HandleAddAddressCompleted);
            }

        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, showing one warning that
        /// names the field, so the user fixes one problem per save attempt.
        /// </summary>
        protected bool FieldsAreValid() {

            // Title, names and Street1 use IsNullOrWhiteSpace, so a value of only spaces counts as
            // missing.
            if (string.IsNullOrWhiteSpace(TitleEntry.Text)) {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_TITLE)), Lang.Get(LangKey.OK));
                return false;
            }

            if (string.IsNullOrWhiteSpace(FirstNameEntry.Text)) {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.FIRST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }

            if (string.IsNullOrWhiteSpace(LastNameEntry.Text)) {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.LAST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }

            if (string.IsNullOrWhiteSpace(Street1Entry.Text)) {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STREET1)), Lang.Get(LangKey.OK));
                return false;
            }

            if (_country == null) {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_COUNTRY)), Lang.Get(LangKey.OK));
                return false;
            }

            // Checks the same source per country that AddAddress will read: picked objects for "1"
            // and the default, text entries for "137", and a picked state with a typed city for
            // "170".
            switch (_country.ID) {
                case "1":

                    if (_stateProvince == null) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }

                    if (_cityTown == null) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;

                case "137":

                    if (string.IsNullOrWhiteSpace(StateProvinceEntry.Text)) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(CityTownEntry.Text)) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;

                case "170":

                    if (_stateProvince == null) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(CityTownEntry.Text)) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;

                default:

                    if (_stateProvince == null) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)), Lang.Get(LangKey.OK));
                        return false;
                    }

                    if (_cityTown == null) {
                        _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_CITY_TOWN)), Lang.Get(LangKey.OK));
                        return false;
                    }
                    break;
            }

            // The phone and VAT checks use IsNullOrEmpty, so a value of only spaces passes them.
            if (string.IsNullOrEmpty(PhoneEntry.Text)) {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_PHONE)), Lang.Get(LangKey.OK));
                return false;
            }

            if (_sessionService.Store.Settings.Address.IsIdNoRequired && string.IsNullOrEmpty(VatNumberEntry.Text)) {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_VAT_NUMBER)), Lang.Get(LangKey.OK));
                return false;
            }

            // Runs whether or not the number is required: any non-empty value must be 10 or 11
            // characters long, so 9 or 12 characters fails and 10 or 11 passes.
            if (!string.IsNullOrEmpty(VatNumberEntry.Text)) {

                if (VatNumberEntry.Text.Length < 10 || VatNumberEntry.Text.Length > 11) {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_VALID_FORMAT), Lang.Get(LangKey.ADDRESS_VAT_NUMBER)), Lang.Get(LangKey.OK));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Called by the shop service when the request ends; the UI work is moved to the main
        /// thread before the dialog is touched.
        /// </summary>
        private void HandleAddAddressCompleted(RestResponse<BaseResponse> response) {

            Device.BeginInvokeOnMainThread(() => {

                _waitingDialog.Hide();

                // Success needs all three conditions: status Completed, a response body present,
                // and ErrorCode 0. On success the page closes and returns to the previous page.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) {
                    this.Navigation.PopAsync();
                }else {
                    // Any other outcome keeps the page open with its entries intact; response.Data
                    // is passed on as is and may be null here.
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        /// <summary>
        /// Shows either picker rows or free-text entries for each level: "1" and default use
        /// pickers for both, "137" text for both, "170" a state picker with a city text entry.
        /// </summary>
        public void ChangeAddressSelectTypes(CountryDTO country) {

            switch (country.ID) {
                case "1":

                    StateProvinceLayout.IsVisible = true;
                    CityTownLayout.IsVisible = true;

                    StateProvinceEntryLayout.IsVisible = false;
                    CityTownEntryLayout.IsVisible = false;

                    break;
                case "137":

                    StateProvinceLayout.IsVisible = false;
                    CityTownLayout.IsVisible = false;

                    StateProvinceEntryLayout.IsVisible = true;
                    CityTownEntryLayout.IsVisible = true;

                    break;
                case "170":

                    StateProvinceLayout.IsVisible = true;
                    CityTownLayout.IsVisible = false;

                    StateProvinceEntryLayout.IsVisible = false;
                    CityTownEntryLayout.IsVisible = true;

                    break;

                default:

                    StateProvinceLayout.IsVisible = true;
                    CityTownLayout.IsVisible = true;

                    StateProvinceEntryLayout.IsVisible = false;
                    CityTownEntryLayout.IsVisible = false;

                    break;
            }

            // Both text entries are emptied for every country, including ones where they stay
            // hidden, so stale text cannot be validated or sent later.
            StateProvinceEntry.Text = "";

            CityTownEntry.Text = "";

            StateProvinceEntry.Placeholder = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);

            CityTownEntry.Placeholder = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
        }
    }
}
