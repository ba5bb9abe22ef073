/*
 * Shows a payment provider's page in a WebView and reports the outcome back to the calling
 * activity. The checkout result arrives as JSON, either in the intent extra or, after recreation,
 * in saved state. On the first resume the screen loads the redirect URL with the provider's
 * cookies. The nested client watches each finished URL: the success URL finishes the screen as not
 * cancelled after a 12-second wait, and the cancel or fail URL finishes it as cancelled. A load
 * error or the back button also finishes it as cancelled. The two flag properties are shared
 * between the screen and the client.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Webkit;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Views;

using Newtonsoft.Json;

using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.Helpers;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    [Activity]
    public class PaymentRedirectScreen : BaseScreen
    {
        /// <summary>
        /// Extra keys under which FinishWithResult returns the success flag and the checkout JSON.
        /// </summary>
        public static string PaymentRedirectExtraIsSuccessName = "PaymentRedirectExtraIsSuccessName";
        public static string PaymentRedirectExtraCheckoutResultName = "PaymentRedirectExtraCheckoutResultName";

        /// <summary>
        /// Cast to Result when passed to SetResult.
        /// </summary>
        private const int PaymentRedirectResultCode = (int)ActivityResultCode.PaymentRedirect;

        protected bool IsCancelled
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
        /// <summary>
        /// Set once the success URL is seen; while true, later page loads neither hide the waiting
        /// dialog nor start another finish timer.
        /// </summary>
        public bool IsSleepingForFinish
        {
            get
            {
                return _isSleepingForFinish;
            }
            set
            {
                _isSleepingForFinish = value;
            }
        }

        /// <summary>
        /// True once the redirect URL has been loaded, so OnResume does not clear cookies and
        /// reload; survives recreation through saved state.
        /// </summary>
        public bool WebPageRedirected
        {
            get
            {
                return _webPageRedirected;
            }
            set
            {
                _webPageRedirected = value;
            }
        }

        IWaitingDialog _waitingDialog;
        IJsonHelper _jsonHelper;
        bool _isCancelled;
        bool _isSleepingForFinish;
        bool _webPageRedirected;
        CheckoutResultDTO _checkoutResult;
        PaymentRedirectWebViewClient _webViewClient;
        WebView _mainWebView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _jsonHelper = Container.Resolve<IJsonHelper>();

            // Saved state takes precedence over the intent extra; OnSaveInstanceState writes the
            // same "checkoutResult" key.
            if (bundle != null)
            {
                _checkoutResult = _jsonHelper.DeserializeObject<CheckoutResultDTO>(bundle.GetString("checkoutResult"));
            }
            else
            {
                _checkoutResult = _jsonHelper.DeserializeObject<CheckoutResultDTO>(this.Intent.GetStringExtra("checkoutResult"));
            }

            SetContentView(Resource.Layout.payment_redirect_screen);

            // Must run before RestoreState below, because it assigns _mainWebView.
            this.ViewDidLoad();

            if (bundle != null)
            {
                // Counts as redirected only if it was saved as true and the WebView restored its
                // history; RestoreState returns null on failure, and then OnResume loads the URL
                // afresh.
                this.WebPageRedirected = bundle.GetBoolean("webPageRedirected") && _mainWebView.RestoreState(bundle) != null;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString("checkoutResult", _jsonHelper.SerializeObject(_checkoutResult));
            outState.PutBoolean("webPageRedirected", this.WebPageRedirected);
            // Stores the WebView's back/forward list in the same bundle that RestoreState reads in
            // OnCreate.
            _mainWebView.SaveState(outState);

            base.OnSaveInstanceState(outState);
        }

        public void ViewDidLoad()
        {
            base.Title = Lang.Get(LangKey.PAYMENT);

            this.InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            // The client gets this screen so it can set the flags and call FinishWithResult.
            _webViewClient = new PaymentRedirectWebViewClient(_waitingDialog, this, _checkoutResult);
            _mainWebView = FindViewById<WebView>(Resource.Id.PaymentRedirectScreenMainWebView);
            _mainWebView.Settings.JavaScriptEnabled = true;
            _mainWebView.Settings.LoadWithOverviewMode = true;
            _mainWebView.Settings.UseWideViewPort = true;
            _mainWebView.SetWebViewClient(_webViewClient);
        }

        protected override void OnResume()
        {
            base.OnResume();


            // Runs only until the page has been loaded once, so later resumes keep the current
            // page and cookies.
            if (!this.WebPageRedirected)
            {
                // Clear up previously saved cookies
                CookieSyncManager.CreateInstance(Android.App.Application.Context);
                CookieManager manager = CookieManager.Instance;
                // Removes every cookie in the app's WebView cookie store, not just the provider's.
                CookieManager.Instance.RemoveAllCookie();

                // Enable cookies
                manager.SetAcceptCookie(true);

                // The third-party cookie setting exists only from API level 21.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    manager.SetAcceptThirdPartyCookies(_mainWebView, true);
                }

                // Set cookies supplied by the payment provider
                foreach (CookieDTO cookie in _checkoutResult.RedirectPayment.Cookies)
                {
                    // For Name N, Value V and Domain D this produces "N=V; Domain=D", set against
                    // that domain.
                    string cookieString = cookie.Name + "=" + cookie.Value + "; Domain=" + cookie.Domain;
                    manager.SetCookie(cookie.Domain, cookieString);
                }

                // Hidden again by the client in OnPageFinished or OnReceivedError.
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

                _mainWebView.LoadUrl(_checkoutResult.RedirectPayment.RedirectUrl);

                // Set immediately, before loading completes, so a resume during the load does not
                // start the load again.
                this.WebPageRedirected = true;
            }
        }

        /// <summary>
        /// The success extra is the inverse of _isCancelled; the checkout result goes back as JSON
        /// under the result code.
        /// </summary>
        protected void FinishWithResult()
        {
            Intent intent = new Intent();
            intent.PutExtra(PaymentRedirectExtraIsSuccessName, !_isCancelled);
            intent.PutExtra(PaymentRedirectExtraCheckoutResultName, _jsonHelper.SerializeObject(_checkoutResult));
            SetResult((Result)PaymentRedirectResultCode, intent);
            Finish();
        }

        /// <summary>
        /// The back button counts as a cancellation.
        /// </summary>
        public override void OnBackPressed()
        {
            this.IsCancelled = true;
            this.FinishWithResult();
        }

        #region PaymentRedirectWebViewClient
        public class PaymentRedirectWebViewClient : WebViewClient
        {
            IWaitingDialog _waitingDialog;
            PaymentRedirectScreen _paymentRedirectScreen;
            CheckoutResultDTO _checkoutResult;

            public PaymentRedirectWebViewClient(IWaitingDialog waitingDialog, PaymentRedirectScreen paymentRedirectScreen, CheckoutResultDTO checkoutResult)
                : base()
            {
                _waitingDialog = waitingDialog;
                _paymentRedirectScreen = paymentRedirectScreen;
                _checkoutResult = checkoutResult;
            }

            /// <summary>
            /// Maps each finished URL to an outcome by case-insensitive prefix match, so a success
            /// URL followed by a query string still matches.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                // Skipped while waiting to finish, so the dialog shown for the wait stays visible.
                if (_waitingDialog != null && _paymentRedirectScreen.IsSleepingForFinish == false)
                {
                    _waitingDialog.Hide();
                }

                // Success is tested first, so if the success URL is also a prefix of the cancel or
                // fail URL, success wins.
                if (url.ToLowerInvariant().StartsWith(_checkoutResult.RedirectPayment.SuccessUrl.ToLowerInvariant()))
                {
                    
                    if (_paymentRedirectScreen.IsSleepingForFinish == false)
                    { 
                        _paymentRedirectScreen.IsSleepingForFinish = true;
                        _waitingDialog.Show(_paymentRedirectScreen);
                        // The guard allows only one timer. The wait runs on a background thread,
                        // and the finish is marshalled back because dialog and activity calls must
                        // run on the UI thread.
                        new Thread(new ThreadStart(() =>
                        {
                            Thread.Sleep(12 * 1000);

                            _paymentRedirectScreen.RunOnUiThread(() =>
                            {
                                _waitingDialog.Hide();

                                _paymentRedirectScreen.IsCancelled = false;
                                _paymentRedirectScreen.FinishWithResult();
                            });
                        })).Start();
                    }
                    
                }
                else if (url.ToLowerInvariant().StartsWith(_checkoutResult.RedirectPayment.CancelUrl.ToLowerInvariant()) ||
                    url.ToLowerInvariant().StartsWith(_checkoutResult.RedirectPayment.FailUrl.ToLowerInvariant()))
                    
                {
                    // Cancel and fail are not told apart; both report IsCancelled as true.
                    _paymentRedirectScreen.IsCancelled = true;
                    _paymentRedirectScreen.FinishWithResult();
                }

                base.OnPageFinished(view, url);
            }
            
            /// <summary>
            /// Any error reported through this callback finishes the screen as cancelled.
            /// </summary>
            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                if (_waitingDialog != null)
                {
                    _waitingDialog.Hide();
                }

                _paymentRedirectScreen.IsCancelled = true;
                _paymentRedirectScreen.FinishWithResult();
            }
        }
        #endregion
    }
}
