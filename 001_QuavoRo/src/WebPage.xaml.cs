/*
 * Shows a page's content in a web view, beneath a title bar built from the store theme. When the
 * page has an ID, OnAppearing first fetches it from the shop service under a waiting dialog and
 * replaces the held page with the result. Otherwise the page passed to the constructor is shown as
 * given. LoadPage picks a URL source or an HTML body according to PageType.
 */
using System;
using QuavoRo.Services;
using QuavoRo.UI.Dialogs;
using QuavoRo.UI;
using Xamarin.Forms;
using QuavoRo.DTO;
using QuavoRo.Network;
using Xamarin.Forms.Xaml;
using QuavoRo.Helpers;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {

        private ISessionService _sessionService;
        private IWaitingDialog _waitingDialog;
        private ShopService _shopService;
        private PageDTO _page;
        private CookieHelper _cookieHelper;
        private CookieWebView cookieWebView;
        private string cookieUrl;
        private bool redirectToCookiePage;

        public WebPage(ISessionService sessionService, IWaitingDialog waitingDialog, ShopService shopService, PageDTO page)
        {
            InitializeComponent();
            _sessionService = sessionService;
            _waitingDialog = waitingDialog;
            _shopService = shopService;
            _page = page;
            _cookieHelper = new CookieHelper();
            InitializeViewControls();
        }

        /// <summary>
        /// The title is inserted at index 0 so it sits above the layout's other children. It reads
        /// _sessionService.Store.Theme, so Store must already be set when the page is constructed.
        /// </summary>
        public void InitializeViewControls()
        {
            // Hide Navigation Bar
            NavigationPage.SetHasNavigationBar(this, false);

            // Titleview class
            MainStackLayout.Children.Insert(0, new TitleView(_page.Title, _sessionService.Store.Theme.HeaderBackgroundColor, _sessionService.Store.Theme.HeaderTextColor));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A null or blank ID skips the request and shows the constructor's page directly.
            if (!string.IsNullOrWhiteSpace(_page.ID))
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                _shopService.GetPage(_sessionService.Store.ID, _page.ID, new Action<RestResponse<BaseResponse<PageDTO>>>(HandleGetPageCompleted));
            }
            else
            {
                LoadPage();
            }
        }

        private void HandleGetPageCompleted(RestResponse<BaseResponse<PageDTO>> response)
        {
            // Dialog and web view updates are marshalled onto the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // The fetched page replaces _page, so later appearances request again using
                    // the returned page's ID.
                    _page = response.Data.Data;
                    LoadPage();
                }
                else
                {
                    // On failure the web view keeps whatever source it had before.
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        public void LoadPage()
        {
            // Any PageType other than Url is treated as inline HTML from Body.
            if (_page.PageType == PageType.Url)
            {
                MainWebView.Source = _page.Url;
            }
            else
            {
                MainWebView.Source = new HtmlWebViewSource { Html = _page.Body };
            }
        }
    }
}
