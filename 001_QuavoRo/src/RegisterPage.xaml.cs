/*
 * Collects a new customer's details in a Xamarin.Forms page, validates them and submits a
 * registration through the shop service. The constructor stores the injected services, then
 * localizes and themes every control from the session's store theme and settings. Picker events
 * keep _gender and birthDate in step with the user's choices. Tapping save runs FieldsAreValid,
 * shows a waiting dialog and calls Register with HandleRegisterCompleted as the callback, which
 * either pops the page or shows the server's message. The terms and privacy labels push a WebPage
 * resolved from the Unity container.
 */
using System;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        /// <summary>
        /// Compared with _storeService.StoreID in FieldsAreValid; when they match, an e-mail that
        /// fails the format check is not rejected.
        /// </summary>
        private const string USA = "158465";
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private ShopService _shopService;
        private IStoreService _storeService;
        private IUserService _userService;
        private ISessionService _sessionService;
        /// <summary>
        /// Null means no gender was chosen; the values 1 and 2 match picker indexes 1 and 2. Only
        /// GenderPicker_SelectedIndexChanged sets this field.
        /// </summary>
        private int? _gender;
        private string[] genderPickerSources;
        /// <summary>
        /// Stays null until the user picks a date, so Register receives null if the date picker is
        /// never used.
        /// </summary>
        private DateTime? birthDate;
        private bool _isFromCart;

        [InjectionConstructor]
        public RegisterPage(ShopService shopService, IStoreService storeService, IUserService userService, ISessionService sessionService, IWaitingDialog waitingDialog, IMessageDialog messageDialog, bool isFromCart)
        {
            InitializeComponent();
            _shopService = shopService;
            _storeService = storeService;
            _userService = userService;
            _sessionService = sessionService;
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _isFromCart = isFromCart;
            // Must run after _sessionService is assigned, because it reads the store theme and
            // settings through it.
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.REGISTER);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            FirstNameEntry.Placeholder = Lang.Get(LangKey.FIRST_NAME);
            LastNameEntry.Placeholder = Lang.Get(LangKey.LAST_NAME);
            EmailEntry.Placeholder = Lang.Get(LangKey.EMAIL);
            PasswordEntry.Placeholder = Lang.Get(LangKey.PASSWORD);

            GenderTitleLabel.Text = Lang.Get(LangKey.GENDER);
            // Index 0 is a prompt rather than a gender, and these indexes line up with the switch
            // in GenderPicker_SelectedIndexChanged.
            genderPickerSources = new string[] { $"{Lang.Get(LangKey.SELECT)} ({Lang.Get(LangKey.OPTIONAL)})", Lang.Get(LangKey.MALE), Lang.Get(LangKey.FEMALE) };
            GenderPicker.ItemsSource = genderPickerSources;
            // SelectedIndex is set before the handler is attached, so the handler does not run for
            // this first selection, and the title is set directly below instead.
            GenderPicker.SelectedIndex = 0;
            GenderPicker.SelectedIndexChanged += GenderPicker_SelectedIndexChanged;

            SelectedGenderPickerTitle.Text = genderPickerSources[0];

            // The placeholder wording follows the same RegisterMobileRequired setting that
            // FieldsAreValid uses to decide whether a phone number is required.
            if (!_sessionService.Store.Settings.RegisterMobileRequired)
            {
                PhoneEntry.Placeholder = $"{Lang.Get(LangKey.PHONE)} ({Lang.Get(LangKey.OPTIONAL)})";
            }
            else
            {
                PhoneEntry.Placeholder = Lang.Get(LangKey.PHONE);
            }

            BirthDateTitle.Text = Lang.Get(LangKey.BIRTH_DATE);

            SelectedBirthDatePickerTitle.Text = $"{Lang.Get(LangKey.SELECT)} ({Lang.Get(LangKey.OPTIONAL)})";
            BirthDatePicker.DateSelected += BirthDatePicker_DateSelected;

            InfoCheckBox.Color = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            InfoTitleLabel.Text = Lang.Get(LangKey.I_WANT_PROMOTIONS);

            TermsCheckBox.Color = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            TermsTitleLabel.Text = Lang.Get(LangKey.I_ACCEPT_TERMS);

            PrivacyPolicyCheckBox.Color = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            PrivacyPolicyTitleLabel.Text = Lang.Get(LangKey.PRIVACY_POLICY_TEXT);

            RegisterFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            RegisterLabel.Text = Lang.Get(LangKey.SAVE);
        }

        private void BirthDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The date is shown as day/month/year without zero padding; for example, 5 March 1990
            // appears as 5/3/1990.
            SelectedBirthDatePickerTitle.Text = $"{BirthDatePicker.Date.Day}/{BirthDatePicker.Date.Month}/{BirthDatePicker.Date.Year}";
            birthDate = BirthDatePicker.Date;
        }

        /// <summary>
        /// Focusing the picker opens its selection UI when the user taps the visible title area.
        /// </summary>
        public void OnGenderPickerTabbed(object sender, EventArgs e)
        {
            GenderPicker.Focus();
        }

        public void OnBirthDatePickerTabbed(object sender, EventArgs e)
        {
            BirthDatePicker.Focus();
        }

        private void GenderPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Maps the picker index to the gender code sent to the server, with index 0 clearing
            // the choice back to null.
            switch (GenderPicker.SelectedIndex)
            {
                case 0:
                    _gender = null;
                    break;
                case 1:
                    _gender = 1;
                    break;
                case 2:
                    _gender = 2;
                    break;
            }

            SelectedGenderPickerTitle.Text = genderPickerSources[GenderPicker.SelectedIndex];
        }

        public void OnRegisterLayoutTabbed(object sender, EventArgs e)
        {
            Register();
        }

        /// <summary>
        /// Does nothing when validation fails, because FieldsAreValid has already shown the
        /// warning. The device type is always sent as iPhone. Only the e-mail is trimmed; the other
        /// fields are sent as typed, and an optional phone entry may still be empty or null.
        /// </summary>
        private void Register()
        {
            if (FieldsAreValid())
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
                _shopService.Register(_storeService.StoreID, DeviceType.iPhone, _userService.DeviceToken, FirstNameEntry.Text, LastNameEntry.Text, EmailEntry.Text.Trim(), PasswordEntry.Text, PhoneEntry.Text, birthDate, _gender, InfoCheckBox.IsChecked, HandleRegisterCompleted);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one warning is shown.
        /// For example, a blank first name together with unticked terms reports only the first
        /// name.
        /// </summary>
        protected bool FieldsAreValid()
        {
            if (string.IsNullOrWhiteSpace(FirstNameEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.FIRST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }

            if (string.IsNullOrWhiteSpace(LastNameEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.LAST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }

            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.EMAIL)), Lang.Get(LangKey.OK));
                return false;
            }
            else if (!ValidationHelper.IsValidEmail(EmailEntry.Text.Trim()))
            {
                // For this store ID an e-mail that fails the format check is accepted, and the
                // phone, terms and privacy policy checks below still run for it.
                if (_storeService.StoreID != USA)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.EMAIL_IS_NOT_VALID), Lang.Get(LangKey.OK));
                    return false;
                }
            }

            // The phone number is required only when the store setting asks for it, and its format
            // is never checked.
            if (_sessionService.Store.Settings.RegisterMobileRequired && string.IsNullOrWhiteSpace(PhoneEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.PHONE)), Lang.Get(LangKey.OK));
                return false;
            }

            // Tapping the terms or privacy label only opens the document, so the user has to tick
            // these boxes directly.
            if (!TermsCheckBox.IsChecked)
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.ERROR_ACCEPT_TERMS), Lang.Get(LangKey.OK));
                return false;
            }

            if (!PrivacyPolicyCheckBox.IsChecked)
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.ERROR_PRIVACY_POLICY), Lang.Get(LangKey.OK));
                return false;
            }

            return true;
        }

        /// <summary>
        /// All UI work is posted to the main thread, so the callback does not need to arrive on the
        /// UI thread. The waiting dialog is hidden in both outcomes. Success pops this page off the
        /// navigation stack, while failure shows response.Message and leaves the form filled in so
        /// the user can try again.
        /// </summary>
        private void HandleRegisterCompleted(RestResponse<RegisterResponse> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                if (response.IsSuccessStatusCode)
                {
                    Navigation.PopAsync();
                }
                else
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), response.Message, Lang.Get(LangKey.OK));
                }
            });
        }

        /// <summary>
        /// Lets a tap on the label toggle the promotions checkbox, whose state is passed to
        /// Register.
        /// </summary>
        public void InfoLabelTapped(object sender, EventArgs e)
        {
            InfoCheckBox.IsChecked = !InfoCheckBox.IsChecked;
        }

        /// <summary>
        /// Does nothing if the store's TermsAndConditions URL is blank. Otherwise it resolves a
        /// WebPage from the container, passing the PageDTO as the "page" constructor argument
        /// through a ParameterOverride.
        /// </summary>
        public void TermsLabelTapped(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_sessionService.Store.TermsAndConditions))
            {
                PageDTO page = new PageDTO()
                {
                    Title = Lang.Get(LangKey.MEMBERSHIP_AGREEMENT),
                    PageType = PageType.Url,
                    Url = _sessionService.Store.TermsAndConditions
                };
                IUnityContainer container = Container.DefaultContainer;
                WebPage servicesPage = container.Resolve<WebPage>(new ParameterOverride("page", page));
                Navigation.PushAsync(servicesPage);
            }
        }

        /// <summary>
        /// Works like TermsLabelTapped, but uses the store's PrivacyPolicy URL and the privacy
        /// policy title.
        /// </summary>
        public void PrivacyPolicyLabelTapped(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_sessionService.Store.PrivacyPolicy))
            {
                PageDTO page = new PageDTO()
                {
                    Title = Lang.Get(LangKey.PRIVACY_POLICY),
                    PageType = PageType.Url,
                    Url = _sessionService.Store.PrivacyPolicy
                };
                IUnityContainer container = Container.DefaultContainer;
                WebPage servicesPage = container.Resolve<WebPage>(new ParameterOverride("page", page));
                Navigation.PushAsync(servicesPage);
            }
        }
    }
}
