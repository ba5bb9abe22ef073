/*
 * Shows the signed-in customer's account screen: their name and email, links to edit their details
 * and addresses, and a logout action. The constructor sets labels, theme colours and the icon, but
 * keeps the content hidden. Each time the page appears, it shows a waiting dialog and asks the
 * shop service for the profile. The callback then stores the customer, fills the fields and
 * reveals the content. Logout asks for confirmation, clears the user service's tokens and
 * customer, and then replaces the application's main page.
 */
using FFImageLoading.Svg.Forms;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountInfoPage : ContentPage
    {
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private IUserService _userService;
        private ISessionService _sessionService;
        private ShopService _shopService;

        public AccountInfoPage(IWaitingDialog waitingDialog, IMessageDialog messageDialog, IUserService userService, ISessionService sessionService, ShopService shopService)
        {
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _userService = userService;
            _sessionService = sessionService;
            _shopService = shopService;

            // InitializeComponent must run first, because InitializeViewControls uses XAML-named
            // controls that do not exist until the XAML is loaded.
            InitializeComponent();
            InitializeViewControls();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The profile is fetched on every appearance, so returning from a pushed page loads it
            // again.
            LoadProfile();
        }

        public void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.MY_ACCOUNT_INFORMATION);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));

            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            // Only DisplayFields makes the content visible again, so after a failed load the page
            // stays blank.
            Content.IsVisible = false;

            AccountImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("account_icon.svg"));
            // Recolours the SVG by replacing the colour text "000000" in its source with the
            // theme's primary colour.
            AccountImage.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string>() { { "000000", _sessionService.Store.Theme.PrimaryColor } };

            MyAccountInfoLabel.Text = Lang.Get(LangKey.UPDATE_ACCOUNT_INFORMATION);
            MyAccountInfoLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            MyAddressesLabel.Text = Lang.Get(LangKey.MY_ADDRESSES);
            MyAddressesLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            LogoutLabel.Text = Lang.Get(LangKey.LOGOUT_ACTION);
        }

        public void OnLogoutLayoutTabbed(object sender, System.EventArgs e)
        {
            _messageDialog.Confirm(Lang.Get(LangKey.CONFIRMATION),
                Lang.Get(LangKey.LOGOUT_CONFIRMATION),
                Lang.Get(LangKey.YES),
                Lang.Get(LangKey.NO), () =>
            {
                // SessionToken is emptied here, so the check below turns on IsMembershipRequired
                // alone: true leads to SplashPage, false to MainDetailPage.
                _userService.SessionToken = string.Empty;
                _userService.CartToken = string.Empty;
                _userService.Customer = null;

                Container.Resolve<CartService>().UpdateCartText(null);

                // Stores with dealers active flag the home page widgets to refresh after logout.
                if (_sessionService.Store.Settings.IsDealerActive)
                    _sessionService.RefreshHomePageWidgets = true;

                if (_sessionService.Store.Settings.IsMembershipRequired && string.IsNullOrWhiteSpace(_userService.SessionToken))
                    Application.Current.MainPage = new SplashPage(null);
                else
                    Application.Current.MainPage = new MainDetailPage((string)null);
            }, null);
        }

        public void OnMyInfosTabbed(object sender, System.EventArgs e)
        {
            UpdateAccountPage stockPage = Container.Resolve<UpdateAccountPage>();
            Navigation.PushAsync(stockPage);
        }

        public void OnMyAddressesTabbed(object sender, System.EventArgs e)
        {
            // Opens the addresses for browsing, not for choosing at checkout: shipping addresses
            // with no preselected ID. The override names must match AddressSelectionPage's
            // constructor parameters to take effect.
            Navigation.PushAsync(Container.Resolve<AddressSelectionPage>(new ParameterOverride("selectForCheckout", false), new ParameterOverride("isShippingAddress", true), new ParameterOverride("shippingAddressID", string.Empty)), true);
        }

        private void LoadProfile()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _shopService.GetProfile(_sessionService.Store.ID, HandleGetProfileCompleted);
        }

        private void HandleGetProfileCompleted(RestResponse<BaseResponse<CustomerDTO>> response)
        {
            // Moves the work onto the main thread before the dialog and labels are touched.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                // Success needs a completed transport, a non-null body and ErrorCode 0. Anything
                // else, including a null Data, goes to ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _userService.Customer = response.Data.Data;
                    DisplayFields();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        public void DisplayFields()
        {
            // For example, "Ada" and "Lovelace" give "Ada Lovelace".
            FullNameTitleLabel.Text = string.Format("{0} {1}", _userService.Customer.FirstName, _userService.Customer.LastName);
            EmailTitleLabel.Text = _userService.Customer.Email;

            Content.IsVisible = true;
        }
    }
}
