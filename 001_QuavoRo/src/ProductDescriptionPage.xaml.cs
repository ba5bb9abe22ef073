/*
 * Displays a product description string as HTML in a web view that fills the page, with a
 * localized title and back-button caption. The constructor stores the string, then ViewLoad builds
 * the web view through InitializeViewControls and assigns the HTML.
 */
using QuavoRo.Helpers;
using QuavoRo.UI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ProductDescriptionPage : ContentPage
  {
    #region - Atributtes -
    private string _description;
    private CustomWebView _webView;
    #endregion

    #region - Constructors -
    public ProductDescriptionPage(string productDescription)
    {
      this.InitializeComponent();
      // Must be set before ViewLoad, which copies it into the web view's source.
      _description = productDescription;

      ViewLoad();
    }
    #endregion

    #region - Public Voids -
    public void InitializeViewControls()
    {
      _webView = new CustomWebView();
      _webView.VerticalOptions = LayoutOptions.FillAndExpand;
      _webView.HorizontalOptions = LayoutOptions.FillAndExpand;

      var StkView = new StackLayout();
      StkView.Children.Add(_webView);

      Content = StkView;

      _webView.IsEnabled = true;
    }
    #endregion

    #region - Public Voids -
    public void ViewLoad()
    {
      Title = Lang.Get(LangKey.PRODUCT_INFORMATION);
      NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
      // Creates _webView, so it has to run before Source is assigned below.
      InitializeViewControls();

      _webView.Source = new HtmlWebViewSource
      {
        Html = _description
      };
    }
    #endregion
  }
}
