/*
 * Shows an external payment page in a cookie-carrying web view and turns where that page navigates
 * into a checkout outcome. The constructor stores the services and checkout result, styles the
 * header from the store theme, and gives the web view its cookies and redirect URL; OnAppearing
 * loads that URL once, guarded by WebPageRedirected. Each Navigated event compares the new URL,
 * case-insensitively, with the success, cancel and fail URL prefixes. The back button and the
 * cancel and fail URLs set IsCancelled and call CheckPaymentResult, which warns and pops the page.
 * A success URL starts a timed wait, then clears the cart and opens the completed page, unless the
 * payment was cancelled in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using FFImageLoading.Svg.Forms;

using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.Helpers;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentRedirectionPage : ContentPage
    {
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        
        private ShopService _shopService;
        private IUserService _userService;
        private IJsonHelper _jsonHelper;
        private ISessionService _sessionService;

        private CookieHelper _cookieHelper;
        
        private CheckoutResultDTO _checkoutResult;
        
        /// <summary>
        /// Read by CheckPaymentResult to choose between warning and leaving, or completing the
        /// checkout; set by the back button and by cancel or fail URLs.
        /// </summary>
        private bool _isCancelled;
        /// <summary>
        /// Set once a success URL is seen, so later Navigated events neither hide the waiting
        /// dialog nor start a second timer.
        /// </summary>
        private bool _isSleepingForFinish;
        /// <summary>
        /// Stops OnAppearing from reloading the payment page each time this page appears again.
        /// </summary>
        private bool _webPageRedirected;

        protected bool IsCancelled
        {
            get => _isCancelled;
            set => _isCancelled = value;
        }
        
        public bool IsSleepingForFinish
        {
            get => _isSleepingForFinish;
            set => _isSleepingForFinish = value;
        }
        
        public bool WebPageRedirected
        {
            get => _webPageRedirected;
            set => _webPageRedirected = value;
        }

        public PaymentRedirectionPage(IWaitingDialog waitingDialog, IMessageDialog messageDialog, IUserService userService, IJsonHelper jsonHelper, ISessionService sessionService, ShopService shopService, CheckoutResultDTO checkoutResult)
        {
            InitializeComponent();

            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _userService = userService;
            _jsonHelper = jsonHelper;
            _sessionService = sessionService;
            _shopService = shopService;
            _cookieHelper = new CookieHelper();
            _checkoutResult = checkoutResult;
            
            // Runs after InitializeComponent because it uses the controls named in the XAML.
            ViewDidLoad();
        }

        public void ViewDidLoad()
        {
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            
            TitleMainLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.HeaderBackgroundColor);

            // Replaces the SVG's black "000000" colour with the theme header text colour so the
            // icon matches the title; it is set before Source so it applies when the image loads.
            BackButtonImage.ReplaceStringMap = new Dictionary<string, string>
            {
                { "000000", _sessionService.Store.Theme.HeaderTextColor },
            };
            BackButtonImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("previous_page_button.svg"));
            
            TitleLabel.Text = Title = Lang.Get(LangKey.PAYMENT);
            TitleLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.HeaderTextColor);
            
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            CookieWebView.Cookies = _cookieHelper.GetCookies(_checkoutResult.RedirectPayment.Cookies);
            CookieWebView.RedirectUrl = _checkoutResult.RedirectPayment.RedirectUrl;
            CookieWebView.IsEnabled = true;
            
            // Subscribed only here; OnAppearing only sets Source.
            CookieWebView.Navigated += CookieWebView_Navigated;
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (WebPageRedirected == false)
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                
                CookieWebView.Source = _checkoutResult.RedirectPayment.RedirectUrl;
                WebPageRedirected = true;
            }
        }
        
        /// <summary>
        /// Returning true marks the back press as handled, so the page leaves through
        /// CheckPaymentResult's PopAsync and its warning rather than the default back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _isCancelled = true;
            
            CheckPaymentResult();
            
            return _isCancelled;
        }
        
        private void CookieWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            if (_waitingDialog != null && IsSleepingForFinish == false)
            {
                _waitingDialog.Hide();
            }

            // Prefix matching on lowercased strings lets a URL with a different letter case or
            // extra query text after the configured success URL still count as success.
            if (e.Url.ToLowerInvariant().StartsWith(_checkoutResult.RedirectPayment.SuccessUrl.ToLowerInvariant()))
            {
                if (IsSleepingForFinish == false)
                {
                    IsSleepingForFinish = true;
                    
                    _waitingDialog.Show(this);

                    // The twelve-second wait runs on its own thread so the UI stays responsive;
                    // the result is handled back on the main thread. If the user pressed back
                    // during the wait, the cancel path has already warned and popped, so it
                    // returns.
                    var thread = new Thread(() =>
                    {
                        Thread.Sleep(12000);
                        
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _waitingDialog.Hide();
                            
                            if (IsCancelled == true)
                            {
                                return;
                            }
                            
                            IsCancelled = false;
                            
                            CheckPaymentResult();
                        });
                    });
                    thread.Start();
                }
                
                return;
            }
            
            // Cancel and fail URLs are handled the same way: the user is warned and the page is
            // closed.
            if (e.Url.ToLowerInvariant().StartsWith(_checkoutResult.RedirectPayment.CancelUrl.ToLowerInvariant()) || 
                e.Url.ToLowerInvariant().StartsWith(_checkoutResult.RedirectPayment.FailUrl.ToLowerInvariant()))
            {
                IsCancelled = true;
                
                CheckPaymentResult();
            }
        }
        
        public void CheckPaymentResult()
        {
            if (IsCancelled == true)
            {
                _messageDialog.Show(
                    Lang.Get(LangKey.WARNING),
                    Lang.Get(LangKey.PAYMENT_REDIRECT_CANCELLED),
                    Lang.Get(LangKey.OK)
                );
                
                Navigation.PopAsync();
                
                return;
            }
            
            CheckoutCompleted();
        }

        /// <summary>
        /// Clears the cart text and cart token before showing the completed page modally; this page
        /// is not popped, so it stays beneath that modal.
        /// </summary>
        private void CheckoutCompleted()
        {
            Container.Resolve<CartService>().UpdateCartText(null);
            _userService.CartToken = null;
            
            var checkoutCompletedPage = Container.Resolve<CheckoutCompletedPage>();
            Navigation.PushModalAsync(checkoutCompletedPage);
        }
        
        /// <summary>
        /// Tap handler for the header back image; it reuses the hardware back path and ignores its
        /// return value.
        /// </summary>
        public void OnBackButtonTapped(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }
    }
}
