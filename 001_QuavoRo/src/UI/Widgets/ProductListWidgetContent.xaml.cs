/*
 * Shows a product carousel under a title colored by the store theme, and on a title tap resolves a
 * products page for the widget's category and pushes it.
 */
using System;
using QuavoRo.DTO;
using QuavoRo.Services;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo.UI.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductListWidgetContent : ContentView
    {
        private ISessionService _sessionService;
        private ProductListWidgetDTO _productListWidget;

        public ProductListWidgetContent(ProductListWidgetDTO productListWidget)
        {
            InitializeComponent();
            // Assigned before InitializeViewControls, which reads the store theme through it.
            _sessionService = Container.Resolve<ISessionService>();
            _productListWidget = productListWidget;
            // Follows InitializeComponent because the named label and cover-flow view exist only
            // after the XAML loads.
            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            ProductListNameLabel.Text = _productListWidget.Title;
            ProductListNameLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            MainCoverFlowView.ItemsSource = _productListWidget.ProductList;

            // With two or more products the second one (index 1) starts selected; otherwise the
            // default selection stays.
            if (_productListWidget.ProductList.Count > 1)
            {
                MainCoverFlowView.SelectedIndex = 1;
            }
        }

        public void OnProductListNameClick(object sender, EventArgs e)
        {
            if (_productListWidget != null)
            {
                // Overrides match constructor parameters by name; the null search text is wrapped
                // so its string type stays known.
                var productsPage = Container.Resolve<ProductsPage>(
                    new ParameterOverride("categoryID", _productListWidget.CategoryID),
                new ParameterOverride("categoryName", _productListWidget.Title),
                new ParameterOverride("searchText", new InjectionParameter<string>(null)),
                new ParameterOverride("showAll", false),
                new ParameterOverride("isTabbedRoot", false));

                Navigation.PushAsync(productsPage);
            }
        }
    }
}
