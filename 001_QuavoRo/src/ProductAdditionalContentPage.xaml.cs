/*
 * Shows one piece of a product's additional content in a full-page web view. The constructor
 * builds the view and sets the title, and each OnAppearing chooses what to load based on the
 * content type: a URL, inline HTML, or HTML fetched from the shop service. For fetched content, a
 * waiting dialog stays up until the callback hides it. The callback then shows either the returned
 * body or an error message.
 */
using QuavoRo;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace QuavoRo {
  [XamlCompilation( XamlCompilationOptions.Compile )]
  public partial class ProductAdditionalContentPage : ContentPage {
    private string _productID;
    private ProductAdditionalContentDTO _additionalContent;
    private ISessionService _sessionService;
    private IWaitingDialog _waitingDialog;
    private ShopService _shopService;
    private CustomWebView _webView;

    public ProductAdditionalContentPage(
      IWaitingDialog waitingDialog, 
      ShopService shopService, 
      ISessionService sessionService, 
      ProductAdditionalContentDTO productAdditionalContent,
      string productID) {
      InitializeComponent();
      _waitingDialog = waitingDialog;
      _shopService = shopService;
      _sessionService = sessionService;
      _additionalContent = productAdditionalContent;
      _productID = productID;
      // The web view must exist before OnAppearing sets its source, so controls are built here in
      // the constructor.
      ViewDidLoad();
    }

    public void ViewDidLoad() {
      Title = _additionalContent.Title;
      NavigationPage.SetBackButtonTitle( this, Lang.Get( LangKey.BACK ) );
      InitializeViewControls();
    }

    /// <summary>
    /// This runs on every appearance, so the source is reassigned each time and async content is
    /// fetched again. A content type that matches no branch leaves the view empty.
    /// </summary>
    protected override void OnAppearing() {
      base.OnAppearing();
      _webView.PageName = "TaksitSeçenekleri";
      if ( _additionalContent.AdditionalContentType == ProductAdditionalContentType.Url ) {
        _webView.Source = _additionalContent.Url;
      }
      else if ( _additionalContent.AdditionalContentType == ProductAdditionalContentType.Content ) {
        _webView.Source = new HtmlWebViewSource {
          Html = _additionalContent.Body
        };
      }
      else if ( _additionalContent.AdditionalContentType == ProductAdditionalContentType.AsyncContent ) {
        LoadAsyncContent();
      }
    }

    private void InitializeViewControls() {
      _webView = new CustomWebView();
      _webView.VerticalOptions = LayoutOptions.FillAndExpand;
      _webView.HorizontalOptions = LayoutOptions.FillAndExpand;
      StackLayout layout = new StackLayout();
      layout.Children.Add(_webView );
      this.Content = layout;
      _webView.IsEnabled= true;
    }

    private void LoadAsyncContent() {
      _waitingDialog.Show( this, Lang.Get( LangKey.LOADING_PROCESS ) );
      _shopService.GetProductAdditionalContent( _sessionService.Store.ID, _productID, _additionalContent.ID, HandleGetProductAdditionalContentCompleted );
    }

    private void HandleGetProductAdditionalContentCompleted( RestResponse<BaseResponse<ProductAdditionalContentDTO>> response ) {
      // The UI work is moved to the main thread because the page does not control which thread the
      // service callback runs on.
      Device.InvokeOnMainThreadAsync(() => {
        _waitingDialog.Hide();
        // All three checks must pass for success. In any other case the dialog is already hidden,
        // and the error is shown from response.Data, which may be null.
        if ( response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0 ) {
          _webView.Source = new HtmlWebViewSource {
            Html = response.Data.Data.Body
          };
        }
        else {
          _shopService.ShowErrorMessage( response.Data );
        }
      } );
    }
  }
}
