/*
 * Shows one store page in a WebView. The page arrives as JSON under "page", from the intent or
 * from saved state. ViewDidLoad either loads the page's URL directly or asks ShopService for the
 * page and handles the reply on the UI thread. A login-required URL page is opened after its
 * cookies replace the WebView's cookies; other replies are rendered from their HTML body. The
 * activity's pause and resume are passed on to the WebView.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using QuavoRo.UI;
using QuavoRo.Services;
using QuavoRo.DTO;
using QuavoRo.Network;
using Newtonsoft.Json;
using QuavoRo.UI.Dialogs;
using Android.Webkit;

namespace QuavoRo.Droid
{
    [Activity]
    public class PageScreen : BaseScreen
    {
        PageDTO _page;

        private IWaitingDialog _waitingDialog;

        private ShopService _shopService;

        private WebView _mainWebView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _shopService = Container.Resolve<ShopService>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();

            SetContentView(Resource.Layout.page_screen);

            // A saved bundle takes priority, so a recreated screen keeps its page; the page must
            // be restored before ViewDidLoad reads _page.
            if (bundle != null)
            {
                _page = JsonConvert.DeserializeObject<PageDTO>(bundle.GetString("page"));
            }
            else
            {
                _page = JsonConvert.DeserializeObject<PageDTO>(Intent.GetStringExtra("page"));
            }

            this.ShowCartIcon = true;
            ViewDidLoad();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString("page", JsonConvert.SerializeObject(_page));
            base.OnSaveInstanceState(outState);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Passing pause and resume on lets the WebView suspend and restart its own processing
            // along with the activity.
            _mainWebView.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _mainWebView.OnResume();
        }
            
        public void ViewDidLoad()
        {
            Title = _page.Title;

            InitializeViewControls();

            _mainWebView.Settings.DefaultTextEncodingName = "utf-8";
            _mainWebView.Settings.JavaScriptEnabled = true;

            // Only a plain URL page that needs no login loads without a server call; a
            // login-required URL page is fetched first so its cookies can be set.
            if (_page.PageType == PageType.Url && !_page.IsLoginRequired)
            {
                _mainWebView.LoadUrl(_page.Url);
            }
            else
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                _shopService.GetPage(SessionService.Store.ID, _page.ID, HandleGetPageCompleted);
            }
        }

        private void InitializeViewControls()
        {
            _mainWebView = FindViewById<WebView>(Resource.Id.PageScreenMainWebView);
            _mainWebView.SetWebViewClient(new WebViewClient());
        }

        private void HandleGetPageCompleted(RestResponse<BaseResponse<PageDTO>> response)
        {
            // The callback's thread is not assumed to be the UI thread, so the dialog and WebView
            // work is posted with RunOnUiThread.
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();
                // Success needs a completed request, a non-null body and ErrorCode 0; every other
                // case goes to ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    if (response.Data.Data.IsLoginRequired && response.Data.Data.PageType == PageType.Url)
                    {                                         
                        LoadPageWithCookies(response.Data.Data);
                    }
                    else
                    {
                        // With a null base URL, relative links in the HTML have no page address to
                        // resolve against.
                        this._mainWebView.LoadDataWithBaseURL(null, response.Data.Data.Body, "text/html", "utf-8", null);
                    }
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        /// <summary>
        /// Clears every WebView cookie, installs each of the page's cookies as "name=value;
        /// Domain=domain", then loads the page URL so the request carries them. A null cookie list
        /// just loads the URL.
        /// </summary>
        public void LoadPageWithCookies(PageDTO pageDTO)
        {
            CookieSyncManager.CreateInstance(Android.App.Application.Context);
            var cookieManager = CookieManager.Instance;

            CookieManager.Instance.RemoveAllCookie();
            cookieManager.SetAcceptCookie(true);
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                cookieManager.SetAcceptThirdPartyCookies(_mainWebView, true);
            }

            if (pageDTO.Cookies != null)
            {
                foreach (var cookieDTO in pageDTO.Cookies)
                {
                    var cookieString = cookieDTO.Name + "=" + cookieDTO.Value + "; Domain=" + cookieDTO.Domain;
                    cookieManager.SetCookie(cookieDTO.Domain, cookieString);
                }                         
            }

            _mainWebView.LoadUrl(pageDTO.Url);
        }
    }
}
