/*
 * Builds the sign-up screen. The constructor resolves the services from the Unity container, sets
 * titles and input masks, applies theme styles, turns three labels into link markup and attaches
 * the picker, date and tap handlers. A tap on the register frame runs Register. Register checks
 * that the fields are filled, validates names, email and password, and calls the registration API
 * behind a waiting dialog. Depending on the returned customer status, it stores the session and
 * replaces the application's main page. The gender and birth-date handlers only update their
 * caption labels; Register reads the actual values straight from the controls.
 */
using QuavoRo.DTO;
using QuavoRo.Session;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        /// <summary>
        /// The services are resolved once in the constructor and kept for the page's lifetime, so
        /// Register can use them on every tap.
        /// </summary>
        private IUserSessionService _userService { get; }
        private ISessionService _sessionService { get; }
        private IShopService _shopService { get; }
        private IMessageDialog _messageDialog { get; }

        /// <summary>
        /// Shown just before the registration request is awaited and hidden as soon as it returns,
        /// whatever the outcome.
        /// </summary>
        private WaitingDialog _waitingDialog { get; }

        public RegisterPage(bool hideBackHome = false)
        {
            InitializeComponent();

            // When hideBackHome is true, only the plain page Title is set. Otherwise the custom
            // TitleView gets the title, with the home button hidden and the back button shown.
            if (hideBackHome)
            {
                Title = Lang.Get(LangKey.REGISTER_TITLE);
            }
            else
            {
                TitleView.HideHome = true;
                TitleView.HideBack = false;
                TitleView.Title = Lang.Get(LangKey.REGISTER_TITLE);
            }

            _userService = Container.Instance.Resolve<IUserSessionService>();
            _sessionService = Container.Instance.Resolve<ISessionService>();
            _shopService = Container.Instance.Resolve<IShopService>();
            _messageDialog = Container.Instance.Resolve<IMessageDialog>();

            _waitingDialog = Container.Instance.Resolve<WaitingDialog>();

            // SetInfoText must run after SetLang, because it overwrites the three info labels that
            // SetLang first fills with plain titles.
            SetLang();
            SetTheme();
            SetInfoText();
            SetEvents();
        }

        private void SetLang()
        {
            FirstNameEntry.Title = Lang.Get(LangKey.FIRST_NAME);
            // Accepts only Latin letters plus the listed diacritic letters, 0 to 30 characters, so
            // an empty string also matches; the last-name mask is the same.
            FirstNameEntry.MaskInfo = "^[a-zA-ZąĄćĆęĘłŁńŃóÓśŚżŻźŹ]{0,30}$";
            LastNameEntry.Title = Lang.Get(LangKey.LAST_NAME);
            LastNameEntry.MaskInfo = "^[a-zA-ZąĄćĆęĘłŁńŃóÓśŚżŻźŹ]{0,30}$";
            EmailEntry.Title = Lang.Get(LangKey.EMAIL_ADRESS);
            EmailEntry.MaskInfo = "^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$";
            PasswordEntry.Title = Lang.Get(LangKey.PASSWORD);
            PasswordEntry.IsPassword = true;
            // Requires at least one digit and one uppercase letter and a length of 6 to 100; for
            // example "abc12" fails on both length and case, while "Abc123" passes.
            PasswordEntry.MaskInfo = "^(?=.*[0-9])(?=.*[A-Z]).{6,100}$";
            // MaskInfo2 carries the localized password error text for this entry.
            PasswordEntry.MaskInfo2 = Lang.Get(LangKey.REGISTER_PASSWORD_ERROR);
            GenderTitleLabel.Text = Lang.Get(LangKey.GENDER);
            SelectedGenderPickerTitle.Text = Lang.Get(LangKey.SELECT);
            PhoneEntry.Title = Lang.Get(LangKey.PHONE);
            // Two leading digits, then nine digits written together or grouped 3-3-3 or 3-2-2-2 by
            // dashes or spaces; "48600-123-456" matches, but "48 600 123 456" does not, because
            // there is a space after the first two digits.
            PhoneEntry.MaskInfo = "^\\d{2}(\\d{3}\\d{3}\\d{3}|\\d{3}-\\d{3}-\\d{3}|\\d{3}-\\d{2}-\\d{2}-\\d{2}|\\d{3} \\d{3} \\d{3}|\\d{3} \\d{2} \\d{2} \\d{2})$";
            BirthDateTitle.Text = Lang.Get(LangKey.BIRTH_DATE);
            SelectedBirthDatePickerTitle.Text = Lang.Get(LangKey.SELECT);
            InfoTitleLabel.Text = Lang.Get(LangKey.REGISTER_INFO_TITLE);
            TermsTitleLabel.Text = Lang.Get(LangKey.REGISTER_TERMS_TITLE);
            PrivacyPolicyTitleLabel.Text = Lang.Get(LangKey.REGISTER_PRIVACY_POLICY_TITLE);
            RegisterLabel.Text = Lang.Get(LangKey.REGISTER_SIGN_UP);

            InfoCheckBox.Color = LayoutStyle.ColorScheme.Base;
            TermsCheckBox.Color = LayoutStyle.ColorScheme.Base;
            PrivacyPolicyCheckBox.Color = LayoutStyle.ColorScheme.Base;

            // Picker items are displayed through their Value property.
            GenderPicker.ItemDisplayBinding = new Binding("Value");
            GenderPicker.Style = LayoutStyle.Theme.Input.TextPickerStyle;

            SetLabelsSwitcher();
        }

        /// <summary>
        /// The gender picker style set here is swapped later by GenderPicker_SelectedIndexChanged,
        /// depending on the selection.
        /// </summary>
        private void SetTheme()
        {
            var theme = LayoutStyle.Theme;

            FirstNameEntry.Style = theme.Input.TextInputStyle;
            LastNameEntry.Style = theme.Input.TextInputStyle;
            EmailEntry.Style = theme.Input.TextInputStyle;
            PasswordEntry.Style = theme.Input.TextInputStyle;
            GenderTitleLabel.Style = theme.Input.TextPickerTitleStyle;
            SelectedGenderPickerTitle.Style = theme.Input.TextPickerTitleStyle;
            GenderPicker.Style = theme.Input.TextPickerStyle;
            PhoneEntry.Style = theme.Input.TextInputStyle;
            BirthDateTitle.Style = theme.Input.TextPickerTitleStyle;
            SelectedBirthDatePickerTitle.Style = theme.Input.TextPickerTitleStyle;
            InfoTitleLabel.Style = theme.Info.LabelStyle;
            TermsTitleLabel.Style = theme.Info.LabelStyle;
            PrivacyPolicyTitleLabel.Style = theme.Info.LabelStyle;
            RegisterLabel.Style = theme.Button.MainButtonStyle;
            RegisterFrame.Style = theme.Button.MainButtonFrameStyle;
        }

        private void SetInfoText()
        {
            // The privacy label and the info label get anchor markup pointing to the same policy
            // page, and the terms label points to the terms page.
            PrivacyPolicyTitleLabel.Text = $"<a href=\'https://store.example/privacy-policy.html\'>{Lang.Get(LangKey.REGISTER_PRIVACY_POLICY)}</a>";
            InfoTitleLabel.Text = $"<a href=\'https://store.example/privacy-policy.html\'>{Lang.Get(LangKey.REGISTER_INFO_TITLE)}</a>";
            TermsTitleLabel.Text = $"<a href=\'https://store.example/terms.html\'>{Lang.Get(LangKey.REGISTER_TERMS)}</a>";
        }

        private void SetEvents()
        {
            GenderPicker.SelectedIndexChanged += GenderPicker_SelectedIndexChanged;
            BirthDatePicker.DateSelected += BirthDatePicker_DateSelected;
            // The frame works as the register button: each tap runs Register with the event name
            // that is passed on to tracking.
            RegisterFrame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Register("RegisterPage:register"))
            });
        }

        private void BirthDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            var selectedDate = e.NewDate;

            // The year difference is reduced by one when this year's birthday is still ahead.
            // Someone born 30 years ago later in the calendar year gets 30, then 29, because the
            // birth date is after today minus 30 years.
            var age = DateTime.Now.Year - selectedDate.Year;
            if (selectedDate.Date > DateTime.Now.Date.AddYears(-age)) age--;
            // Only the caption shows the age; Register reads the date from BirthDatePicker itself.
            SelectedBirthDatePickerTitle.Text = age + Lang.Get(LangKey.YEARS);

            OnPropertyChanged(nameof(SelectedBirthDatePickerTitle));
        }

        // Events
        private void GenderPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both index 0 and -1 restore the default style and the Select caption. Any later item
            // switches to the white style and copies its text into the caption.
            if (((Picker)sender).SelectedIndex > 0)
            {
                ((Picker)sender).Style = LayoutStyle.Theme.Input.TextPickerStyleWhite;
                SelectedGenderPickerTitle.Text = ((Picker)sender).Items[((Picker)sender).SelectedIndex];
            }
            else
            {
                ((Picker)sender).Style = LayoutStyle.Theme.Input.TextPickerStyle;
                SelectedGenderPickerTitle.Text = Lang.Get(LangKey.SELECT);
            }
        }

        private async System.Threading.Tasks.Task Register(string tapEventInfo)
        {
            // If any required field is missing, a generic error dialog is shown and the method
            // returns before tracking, validation or any network call.
            if (FirstNameEntry.Text == null || LastNameEntry.Text == null || EmailEntry.Text == null || PasswordEntry.Text == null || GenderPicker.SelectedItem == null || PhoneEntry.Text == null || BirthDatePicker.Date == null)
            {
                _messageDialog.Show(Lang.Get(LangKey.ERROR), Lang.Get(LangKey.UNGENERIC_ERROR), Lang.Get(LangKey.OK));
                return;
            }

            // The tap is tracked only once all required fields are present.
            TrackerHelper.TrackEvent(tapEventInfo);

            DataValidator dataValidator = new DataValidator();

            // Only the two names, the email and the password go through DataValidator here. If any
            // check is false, this method sends nothing and returns.
            if (dataValidator.IsSingleValid(DataType.ERROR_TYPE_USERNAME, FirstNameEntry.Text) && dataValidator.IsSingleValid(DataType.ERROR_TYPE_USERNAME, LastNameEntry.Text) && dataValidator.IsSingleValid(DataType.ERROR_TYPE_EMAIL, EmailEntry.Text) && dataValidator.IsSingleValid(DataType.ERROR_TYPE_PASSWORD, PasswordEntry.Text))
            {
                _waitingDialog.Show();

                // The birth date is sent as year-month-day text, together with the session's
                // language and currency ids.
                var response = await Api.ApiHelper.Auth.RegisterAsync(FirstNameEntry.Text, LastNameEntry.Text, GenderPicker.SelectedItem as string, EmailEntry.Text, PasswordEntry.Text, PhoneEntry.OnlyText("_"), BirthDatePicker.Date.ToString("yyyy-MM-dd"), _sessionService.LanguageId, _sessionService.CurrencyId);

                _waitingDialog.Hide();

                // Success needs all three conditions: a completed transport, a non-null payload
                // and a SUCCESS error code. Anything else is passed to the shop service to
                // display.
                if (response.ResponseStatus == Network.RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == Network.ApiErrorCode.SUCCESS)
                {
                    // Statuses other than the two cases below leave the switch with no dialog and
                    // no navigation.
                    switch ((CustomerStatus)response.Data.CustomerStatus)
                    {
                        case CustomerStatus.ACTIVE:
                            // The returned token and customer are stored so the user is signed in
                            // right away.
                            _userService.SessionToken = response.Data.SessionToken;
                            _userService.Customer = response.Data.Customer;

                            // The flag is set only for stores with an active dealer, asking the
                            // home page to reload its widgets.
                            if (_sessionService.Store.Settings.IsDealerActive)
                            {
                                _sessionService.RefreshHomePageWidgets = true;
                            }

                            _messageDialog.Show(Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_ACTIVATED), Lang.Get(LangKey.OK), () =>
                            {
                                // Navigation happens in the dialog's OK callback, so the page
                                // stays in place until the user confirms.
                                Application.Current.MainPage = new MainDetailPage();

                                if (_isFromCart)
                                {
                                    // When _isFromCart is set, the third tab (index 2) is selected
                                    // and its navigation stack is popped back to its root.
                                    MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[2];
                                    ((NavigationPage)MainTabbedPage.Instance.CurrentPage).PopToRootAsync();
                                }
                            });
                            break;

                        case CustomerStatus.REQUIRE_ACTIVATION:
                            _messageDialog.Show(Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_ACTIVATION_REQUIRED), Lang.Get(LangKey.OK), () =>
                             {
                                 // Stores that require membership send the user to the splash
                                 // page, because the account is not active yet; other stores open
                                 // the main page.
                                 if (_sessionService.Store.Settings.IsMembershipRequired)
                                {
                                    Application.Current.MainPage = new SplashPage();
                                }
                                else
                                {
                                    Application.Current.MainPage = new MainDetailPage();
                                }
                            });
                            break;

                    }

                }
                else
                {
                    // This branch also receives a null payload when the request did not complete.
                    _shopService.ShowErrorMessage(response.Data);
                }
            }
        }
    }
}
