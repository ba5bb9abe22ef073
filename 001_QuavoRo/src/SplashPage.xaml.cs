/*
 * Loads the store configuration when the splash page appears, with a waiting dialog shown while
 * the request runs. The shop service reports back through HandleGetStoreCompleted, which moves to
 * the main thread and hides the dialog. On success it stores the store and customer in the session
 * and user services, computes a product width, and replaces the application's main page with
 * either a login page or the main detail page. On any other outcome it shows a confirm dialog
 * whose action calls LoadStore again, so retries repeat the same path.
 */
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using Unity.Resolution;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    public partial class SplashPage : ContentPage
    {
        IWaitingDialog _waitingDialog;

        IMessageDialog _messageDialog;

        ShopService _shopService;

        StoreService _storeService;

        IUserService _userService;

        ISessionService _sessionService;

        Lang _lang;

        NavigationPage _mainNavigationPage = null;

        string _pushNotification = null;

        /// <summary>
        /// The pushNotification value is only passed on to MainDetailPage, and the login path drops
        /// it. The services come from Container, so they must be registered before this page is
        /// built.
        /// </summary>
        public SplashPage(string pushNotification = null)
        {
            InitializeComponent();

            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _messageDialog = Container.Resolve<IMessageDialog>();
            _shopService = Container.Resolve<ShopService>();
            _sessionService = Container.Resolve<ISessionService>();
            _storeService = Container.Resolve<StoreService>();
            _userService = Container.Resolve<IUserService>();
            _lang = new Lang();
            _pushNotification = pushNotification;

            // SplashBackgroundColor must be a hex string that Color.FromHex can parse.
            BackgroundColor = Color.FromHex(_storeService.SplashBackgroundColor);

            SplashImage.Source = ImageSource.FromFile("LogoSplash.png");
        }

        protected override void OnAppearing()
        {
            // This runs on every appearance, so the store request is sent again whenever the page
            // reappears.
            LoadStore();

            base.OnAppearing();
        }

        public void LoadStore()
        {
            _lang.InitializeISOCode();

            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

            // Any platform other than Android is reported as iPhone.
            DeviceType deviceType = (DeviceInfo.Platform == DevicePlatform.Android) ? DeviceType.Android : DeviceType.iPhone;
            string deviceUniqueCode = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;

            _shopService.GetStore(_storeService.StoreID, deviceType, deviceUniqueCode, DeviceInfo.VersionString, new Action<RestResponse<StoreResponse>>(HandleGetStoreCompleted));
        }

        private void HandleGetStoreCompleted(RestResponse<StoreResponse> response)
        {
            // The callback may arrive off the UI thread, so dialog and page changes are marshalled
            // onto the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                // A response that completes but has null data or a nonzero ErrorCode takes the
                // connection-error branch.
                if (response.ResponseStatus == RestResponseStatus.Completed
                        && response.Data != null
                        && response.Data.ErrorCode == 0)
                {
                    // Clear previous cart session if more than 6 hours
                    if (_userService.CartTokenCreatedDate < DateTime.UtcNow.AddHours(-6))
                    {
                        _userService.CartToken = string.Empty;
                    }
                    NavigateToMainPage(response.Data);
                }
                else
                {
                    // The confirm action calls LoadStore, which shows the waiting dialog and sends
                    // the request again.
                    _messageDialog.Confirm(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.CONNECTION_ERROR), Lang.Get(LangKey.TRY_AGAIN), Lang.Get(LangKey.CANCEL),
                        () => { LoadStore(); });
                }
            });
        }

        private void NavigateToMainPage(StoreResponse data)
        {
            // Store must be set here, before the membership check below reads Store.Settings.
            _sessionService.Store = data.Store;

            #region COMPUTE HORIZONTAL PRODUCT WIDTH

            int horizontalMargin = 60; // left 15 + right 15 + left 15 + right 15
            // The width is in device-independent units. For example, 1080 px at density 3 gives
            // 360, and 360 minus 60 leaves 300 for initialWidth. The next line makes that 300 / 15
            // * 7 = 140.
            double initialWidth = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - horizontalMargin;
            double productWidth = (initialWidth / 15) * 7;
            _sessionService.HorizontalProductWidth = productWidth;

            #endregion

            // A null customer leaves any customer already held by the user service unchanged.
            if (data.Customer != null)
            {
                _userService.Customer = data.Customer;
            }

            // Login is forced only when membership is required and there is no non-blank session
            // token.
            if (_sessionService.Store.Settings.IsMembershipRequired && string.IsNullOrWhiteSpace(_userService.SessionToken))
            {
                LoginPage loginPage = Container.Resolve<LoginPage>(new ParameterOverride("isFromCart", false));
                Application.Current.MainPage = new NavigationPage(loginPage);
            }
            else
            {
                MainDetailPage mainDetailPage = new MainDetailPage(_pushNotification);
                Application.Current.MainPage = mainDetailPage;
            }
        }

        private void DownloadNewVersion(string url)
        {
            // IsUpdating is set before the browser opens, and OpenAsync is not awaited.
            _sessionService.IsUpdating = true;

            Browser.OpenAsync(url);
        }
    }
}
