/*
 * Shows a themed sign-in screen that collects an email and password, checks them, and sends them
 * through the shop service along with the store ID. The constructor stores its services, builds
 * the XAML, and then applies theme colors, localized text and store settings. Those settings
 * decide whether the cancel, register and lost-password controls appear. Tapping login runs
 * validation, shows a waiting dialog and starts an asynchronous login. Its callback stores the
 * session token and customer and replaces the main page. Register and lost-password taps push
 * further pages resolved from the container, passing the cart flag or a URL page description.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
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
	public partial class LoginPage
        : ContentPage
	{
		private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private ShopService _shopService;
        private IStoreService _storeService;
        private IUserService _userService;
        private ISessionService _sessionService;
        /// <summary>
        /// When true, a successful login switches to the third tab of the main tabbed page and pops
        /// that tab to its root. The flag is also passed on to the register page.
        /// </summary>
        private bool _isFromCart;

        public LoginPage(ShopService shopService, IStoreService storeService, IUserService userService, ISessionService sessionService, IWaitingDialog waitingDialog, IMessageDialog messageDialog, bool isFromCart)
        {
            // This must run first, because InitializeViewControls writes to the named controls
            // that the XAML creates.
            InitializeComponent();

            _shopService = shopService;
            _storeService = storeService;
            _userService = userService;
            _sessionService = sessionService;
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _isFromCart = isFromCart;

            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.LOGIN);
            
            // Every color here goes through Color.FromHex, so the theme strings must be hex
            // colors. Store, Theme and Settings are used without null checks.
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.MenuBackgroundColor);

            // Before the icon is drawn, the string "000000" inside the SVG text is replaced with
            // the theme's menu text color, so the icon follows the theme. The map is set before
            // Source is assigned.
            CancelButtonImage.ReplaceStringMap = new Dictionary<string, string>
            {
                { "000000", _sessionService.Store.Theme.MenuTextColor }
            };

            CancelButtonImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("cancel_icon.svg"));
            LoginTitleLabel.Text = Lang.Get(LangKey.ALREADY_MEMBER);
            LoginTitleLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.MenuTextColor);

            // This is the same substitution, but to a fixed color string rather than a theme
            // value.
            AccountImage.ReplaceStringMap = new Dictionary<string, string>
            {
                { "000000", "7f8a92" }
            };

            AccountImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("account_icon.svg"));

            EmailEntry.Placeholder = Lang.Get(LangKey.EMAIL);
            PasswordEntry.Placeholder = Lang.Get(LangKey.PASSWORD);
            LoginFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            LoginLabel.Text = Lang.Get(LangKey.LOGIN_ACTION);
            LostPasswordLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.MenuBackgroundColor);
            LostPasswordLayout.BorderColor = Color.FromHex(_sessionService.Store.Theme.MenuTextColor);
            LostPasswordLabel.Text = Lang.Get(LangKey.LOST_MY_PASSWORD);
            LostPasswordLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.MenuTextColor);

            // The cancel control is shown only when membership is optional; otherwise it keeps the
            // visibility set in the XAML.
            if (!_sessionService.Store.Settings.IsMembershipRequired)
            {
                CancelLayout.IsVisible = true;
            }

            if (_sessionService.Store.Settings.ShowRegisterScreen)
            {
                NotMemberYetLabel.IsVisible = true;
                RegisterLayout.IsVisible = true;

                NotMemberYetLabel.Text = Lang.Get(LangKey.NOT_MEMBER_YET);
                NotMemberYetLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.MenuTextColor);

                // The register colors are the page colors swapped: the background uses the menu
                // text color and the label uses the menu background color.
                RegisterLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.MenuTextColor);
                RegisterLabel.Text = Lang.Get(LangKey.REGISTER_ACTION);
                RegisterLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.MenuBackgroundColor);
            }
            else
            {
                NotMemberYetLabel.IsVisible = false;
                RegisterLayout.IsVisible = false;
            }

            if (string.IsNullOrWhiteSpace(_sessionService.Store.Settings.LostMyPasswordUrl))
            {
                // The lost-password control appears only when a URL exists, because its tap
                // handler opens that URL.
                LostPasswordLayout.IsVisible = false;
            }
            else
            {
                LostPasswordLayout.IsVisible = true;
                LostPasswordLabel.Text = Lang.Get(LangKey.LOST_MY_PASSWORD);
            }
        }

        public void OnBackButtonTabbed(object sender, EventArgs e)
        {
            // The pop is animated and is not awaited.
            Navigation.PopAsync(true);
        }

        public void OnLoginButtonTabbed(object sender, EventArgs e)
        {
            Login();
        }

        public void OnRegisterButtonTabbed(object sender, EventArgs e)
        {
            // Unity passes the flag into the RegisterPage constructor parameter named isFromCart,
            // so the name must match that parameter.
            RegisterPage page = Container.Resolve<RegisterPage>(new ParameterOverride("isFromCart", _isFromCart));
            Navigation.PushAsync(page);
        }

        private void Login()
        {
            if (FieldsAreValid())
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
                // The email is trimmed but the password is sent exactly as typed.
                // HandleLoginCompleted receives the result later.
                _shopService.Login(_storeService.StoreID, EmailEntry.Text.Trim(), PasswordEntry.Text, HandleLoginCompleted);
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, showing one warning: email
        /// present, email format, then password present. For example, an empty email with an empty
        /// password reports only the missing email. The format check is skipped when the store ID
        /// equals the literal below, so any non-blank email passes for that store.
        /// </summary>
        protected bool FieldsAreValid()
        {
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.EMAIL)), Lang.Get(LangKey.OK));
                return false;
            }
            else if (!ValidationHelper.IsValidEmail(EmailEntry.Text.Trim()) && _storeService.StoreID != "158465")
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.EMAIL_IS_NOT_VALID), Lang.Get(LangKey.OK));
                return false;
            }
            else if (string.IsNullOrWhiteSpace(PasswordEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.PASSWORD)), Lang.Get(LangKey.OK));
                return false;
            }
            else
            {
                return true;
            }
        }

        private void HandleLoginCompleted(RestResponse<LoginResponse> response)
        {
            // The callback touches dialogs and pages, so all of its work is moved onto the UI
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs a completed request, non-null data and an error code of zero.
                // Anything else goes to ShowErrorMessage with response.Data, which can be null on
                // this path.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
				    // Statuses other than these two do nothing, so the user stays on this page
				    // with the waiting dialog hidden.
				    switch (response.Data.CustomerStatus)
				    {
					    case CustomerStatus.Active:
						    _userService.SessionToken = response.Data.SessionToken;
						    _userService.Customer = response.Data.Customer;

						    if (_sessionService.Store.Settings.IsDealerActive)
						    {
							    _sessionService.RefreshHomePageWidgets = true;
						    }

						    // Replacing MainPage discards this page's navigation stack. The cart
						    // branch then needs MainTabbedPage.Instance to exist and its third
						    // child to be a NavigationPage; otherwise the as-cast yields null.
						    Application.Current.MainPage = new MainDetailPage();

						    if (_isFromCart)
						    {
							    MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[2];
							    (MainTabbedPage.Instance.CurrentPage as NavigationPage).PopToRootAsync();
						    }

						    break;
					    // The account is waiting for activation, so no token is stored; the
					    // shopper is told so and the page closes.
					    case CustomerStatus.ActivationRequired:
						    _messageDialog.Show(Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_ACTIVATION_REQUIRED), Lang.Get(LangKey.OK));
						    Navigation.PopAsync();
						    break;
				    }
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        private void OnLostPasswordButtonTabbed(object sender, EventArgs args)
        {
            try
            {
                // This builds a URL-type page description for the store's lost-password link,
                // titled with the localized label.
                var page = new PageDTO { Title = Lang.Get(LangKey.LOST_MY_PASSWORD), PageType = PageType.Url, Url = _sessionService.Store.Settings.LostMyPasswordUrl };

                // Unity passes the description into the WebPage constructor parameter named page.
                WebPage webPage = Container.Resolve<WebPage>(new ParameterOverride("page", page));

                Navigation.PushAsync(webPage);
            }
            catch (Exception)
            {
            }
        }
    }
}
