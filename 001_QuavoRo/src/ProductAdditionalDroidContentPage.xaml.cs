/*
 * Shows a product's additional content in a web view, taken from a URL, inline HTML, or HTML
 * fetched from the shop service. The constructor stores its dependencies and content, then calls
 * ViewDidLoad, which sets the titles and picks the web view source by content type. For fetched
 * content, a waiting dialog stays up until the service callback hides it on the main thread, then
 * either loads the returned body or shows an error.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductAdditionalDroidContentPage : ContentPage
    {
        string                    _productID;
        ProductAdditionalContentDTO _additionalContent;
        ISessionService            _sessionService;
        IWaitingDialog            _waitingDialog;
        ShopService _shopService;
        WebView _webView;
        
		public ProductAdditionalDroidContentPage (IWaitingDialog waitingDialog, ShopService shopService, ISessionService sessionService,
                                                  ProductAdditionalContentDTO productAdditionalContent, string productID)
		{
            // This must run first, because the later steps set CookieWebView, which only exists
            // once the XAML is loaded.
            this.InitializeComponent ();
            _waitingDialog = waitingDialog;
            _shopService = shopService;
            _sessionService = sessionService;
            _additionalContent = productAdditionalContent;
            _productID = productID;

            // This comes after the fields are assigned, because ViewDidLoad and
            // InitializeViewControls read _additionalContent.
            this.ViewDidLoad();
        }

        public void ViewDidLoad()
        {
            this.Title = _additionalContent.Title;
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            this.InitializeViewControls();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void InitializeViewControls()
        {
            CookieWebView.IsEnabled = true;
            // A content type matching none of these three branches leaves the web view without a
            // source.
            if (_additionalContent.AdditionalContentType == ProductAdditionalContentType.Url)
            {
                CookieWebView.Source = _additionalContent.Url;
            }
            else if (_additionalContent.AdditionalContentType == ProductAdditionalContentType.Content)
            {
                CookieWebView.Source = new HtmlWebViewSource { Html = _additionalContent.Body };

            }
            else if (_additionalContent.AdditionalContentType == ProductAdditionalContentType.AsyncContent)
            {
                LoadAsyncContent();
            }
         }

        void LoadAsyncContent()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            // The request is keyed by the current store ID, the product ID and this content's ID.
            // The result arrives only through the callback.
            _shopService.GetProductAdditionalContent(_sessionService.Store.ID, _productID, _additionalContent.ID, this.HandleGetProductAdditionalContentCompleted);
        }

        private void HandleGetProductAdditionalContentCompleted(RestResponse<BaseResponse<ProductAdditionalContentDTO>> response)
        {

            // InvokeOnMainThreadAsync runs the dialog and web view updates on the main thread,
            // whichever thread delivers the callback.
            Device.InvokeOnMainThreadAsync(() =>
            {
                _waitingDialog.Hide();
                // A success needs a completed request, a parsed body and error code zero. Anything
                // else, including a null Data, goes to the error branch.
                if (response.ResponseStatus == RestResponseStatus.Completed &&
                    response.Data != null && response.Data.ErrorCode == 0)
                {
                    CookieWebView.Source = new HtmlWebViewSource { Html = response.Data.Data.Body };

                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });

        }

      }
}
