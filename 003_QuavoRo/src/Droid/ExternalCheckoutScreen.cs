/*
 * Runs an external checkout page in a WebView and reports whether it reached the success address.
 * OnCreate restores the checkout data as JSON, from saved state or from the launching intent, and
 * builds the WebView with a nested client. OnResume resets the cookies to the checkout's own set
 * and loads the redirect address. The client clears the cancelled flag when a finished page
 * matches the success rule and forces the flag back on an error. A back press or a load error ends
 * the activity, and the outcome goes back as a boolean extra.
 */
using System;
using System.Text.RegularExpressions;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Android.Webkit;

using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo.Droid
{
    [Activity]
    public class ExternalCheckoutScreen : BaseScreen
    {
        /// <summary>
        /// Extra key under which FinishWithResult puts true for a completed checkout and false
        /// otherwise.
        /// </summary>
        public static string ExternalCheckoutExtraIsSuccessName = "ExternalCheckoutExtraIsSuccessName";

        private IWaitingDialog _waitingDialog;
        private IJsonHelper _jsonHelper;

        private ExternalCheckoutDTO _externalCheckout;
        private ExternalCheckoutWebViewClient _webViewClient;
        private WebView _mainWebView;

        /// <summary>
        /// Starts true, so leaving before any success page is reported as a cancel.
        /// </summary>
        private bool _isCancelled = true;

        public bool IsCancelled
        {
            get 
            { 
                return _isCancelled;
            }
            set
            {                
                _isCancelled = value;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _jsonHelper = Container.Resolve<IJsonHelper>();

            // A saved bundle takes priority over the intent, so a recreated activity keeps the
            // same checkout; both hold the JSON written under "externalCheckout".
            if (bundle != null)
            {
                _externalCheckout = _jsonHelper.DeserializeObject<ExternalCheckoutDTO>(bundle.GetString("externalCheckout"));
            }
            else
            {
                _externalCheckout = _jsonHelper.DeserializeObject<ExternalCheckoutDTO>(Intent.GetStringExtra("externalCheckout"));
            }

            SetContentView(Resource.Layout.external_checkout_screen);

            ViewDidLoad();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString("externalCheckout", _jsonHelper.SerializeObject(_externalCheckout));
            base.OnSaveInstanceState(outState);
        }

        public void ViewDidLoad()
        {
            Title = Lang.Get(LangKey.CHECKOUT);
            InitializeViewControls();
        }

        /// <summary>
        /// Runs from OnCreate, so _mainWebView exists before OnResume uses it for cookies and
        /// loading.
        /// </summary>
        private void InitializeViewControls()
        {
            _webViewClient = new ExternalCheckoutWebViewClient(_waitingDialog, this, _externalCheckout);

            _mainWebView = FindViewById<WebView>(Resource.Id.ExternalCheckoutScreenMainWebView);
            _mainWebView.Settings.JavaScriptEnabled = true;
            _mainWebView.Settings.LoadWithOverviewMode = true;
            _mainWebView.Settings.UseWideViewPort = true;
            _mainWebView.SetWebViewClient(_webViewClient);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Each resume wipes all WebView cookies, installs only the checkout's cookies as
            // "name=value; Domain=domain" strings, and reloads the redirect address from the
            // start.
            CookieSyncManager.CreateInstance(Android.App.Application.Context);
            var cookieManager = CookieManager.Instance;

            CookieManager.Instance.RemoveAllCookie();
            cookieManager.SetAcceptCookie(true);
            // Third-party cookie acceptance is a per-WebView setting, and it is only called from
            // API level 21 up.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                cookieManager.SetAcceptThirdPartyCookies(_mainWebView, true);
            }

            foreach (var cookieDTO in _externalCheckout.Cookies)
            {
                var cookieString = cookieDTO.Name + "=" + cookieDTO.Value + "; Domain=" + cookieDTO.Domain;
                cookieManager.SetCookie(cookieDTO.Domain, cookieString);
            }

            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _mainWebView.LoadUrl(_externalCheckout.RedirectUrl);
        }           
            
        protected void FinishWithResult()
        {
            var intent = new Intent();
            // The extra inverts the flag, so true means a success page was seen.
            intent.PutExtra(ExternalCheckoutExtraIsSuccessName, !_isCancelled);
            this.SetResult((Result)ActivityResultCode.ExternalCheckout, intent);
            this.Finish();
        }

        public override void OnBackPressed()
        {
            FinishWithResult();
        }

        public class ExternalCheckoutWebViewClient : WebViewClient
        {
            private IWaitingDialog _waitingDialog;
            private ExternalCheckoutScreen _externalCheckoutScreen;
            private ExternalCheckoutDTO _externalCheckout;

            public ExternalCheckoutWebViewClient(IWaitingDialog waitingDialog, ExternalCheckoutScreen externalCheckoutScreen, ExternalCheckoutDTO externalCheckout)
            {
                _waitingDialog = waitingDialog;
                _externalCheckoutScreen = externalCheckoutScreen;
                _externalCheckout = externalCheckout;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                if (_waitingDialog != null)
                {
                    _waitingDialog.Hide();
                }

                if (_externalCheckout.SuccessUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    if (url.StartsWith(_externalCheckout.SuccessUrl, StringComparison.OrdinalIgnoreCase))
                    {
                        _externalCheckoutScreen.IsCancelled = false;
                    }
                }
                else
                {
                    if (new Regex(_externalCheckout.SuccessUrl).Match(url.ToLowerInvariant()).Success)
                    {
                        _externalCheckoutScreen.IsCancelled = false;
                    }
                }

                base.OnPageFinished(view, url);
            }

            /// <summary>
            /// Any load error marks the checkout cancelled and closes the screen at once, even
            /// after a success page was reached earlier.
            /// </summary>
            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                if (_waitingDialog != null)
                {
                    _waitingDialog.Hide();
                }

                _externalCheckoutScreen.IsCancelled = true;
                _externalCheckoutScreen.FinishWithResult();
            }                
        }
    }
}
