/*
 * Builds a product-list widget as a two-column vertical grid, with a title, a "more" label and
 * colours taken from the session's store theme. The constructor resolves the session service and
 * keeps the widget DTO, then InitializeViewControls builds the grid. The grid's height is set
 * explicitly from the number of rows. Selecting a product pushes its detail page, and tapping
 * "more" pushes the products page for the widget's category.
 */
using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Markup;
using System.Threading;
using Unity.Resolution;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class VerticalProductListWidgetContent : ContentView
    {
        ISessionService _sessionService;
        ProductListWidgetDTO _productListWidget;
        DataTemplate _productDataTemplate;
        CollectionView _collectionView;
        public VerticalProductListWidgetContent(ProductListWidgetDTO productListWidget)
        {
            InitializeComponent();

            _sessionService = Container.Resolve<ISessionService>();
            _productListWidget = productListWidget;

            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            AllFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            // Upper-casing uses the current thread's culture, so the title's casing follows the
            // device locale.
            ProductListNameLabel.Text = _productListWidget.Title.ToUpper(Thread.CurrentThread.CurrentCulture);
            ProductListNameLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            ProductListAllLabel.Text = Lang.Get(LangKey.MORE);

            // This must run before the CollectionView is built, because the template selector
            // takes _productDataTemplate when it is created and would otherwise get null.
            SetupDataTemplate();

            // Two items per row, rounded away from zero: 5 products give 2.5, which rounds to 3
            // rows, so the height is 3 × 305 = 915.
            var productCount = Math.Round((decimal)_productListWidget.ProductList.Count / 2, MidpointRounding.AwayFromZero);
            int cellHeightRequest = 305;

            // Cells are taller when the store shows add-to-cart in product lists.
            if (_sessionService.Store.Settings.ShowAddToCartInProductList)
                cellHeightRequest = 360;

            _collectionView = (new CollectionView
            {
                ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
                {
                    HorizontalItemSpacing = 0,
                    VerticalItemSpacing = 0
                },
                ItemTemplate = new ProductGridViewSelector
                {
                    ProductGridDataTemplate = _productDataTemplate
                },
                SelectionMode = SelectionMode.Single,
                HeightRequest = (double)productCount * cellHeightRequest,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }).Invoke(collectionView => {
                collectionView.SelectionChanged += CollectionView_SelectionChanged;
            });

            CollectionViewLayout.Children.Add(_collectionView);
            _collectionView.ItemsSource = _productListWidget.ProductList;
        }

        private void CollectionView_SelectionChanged(object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null)
            {
                return;
            }
            else if (e.CurrentSelection.Count == 1)
            {
                // Each item is cast to ProductListDTO, and the override names must match the
                // detail page's constructor parameters.
                var item = (ProductListDTO)e.CurrentSelection[0];
                var productPage = Container.Resolve<ProductDetailPage>(new ParameterOverride("productID", item.ID), new ParameterOverride("productName", item.Name));

                Navigation.PushAsync(productPage);
            }
            ((CollectionView)sender).SelectedItem = null;
        }

        public void OnProductListAllTabbed(object sender, EventArgs e)
        {
            if (_productListWidget != null)
            {
                // The null search text is wrapped in a typed injection parameter so that the
                // override still carries a string value.
                var productPage = Container.Resolve<ProductsPage>(new ParameterOverride("categoryID", _productListWidget.CategoryID), new ParameterOverride("categoryName", _productListWidget.Title), new ParameterOverride("searchText", new Unity.Injection.InjectionParameter<string>(null)), new ParameterOverride("showAll", false), new ParameterOverride("isTabbedRoot", false));

                Navigation.PushAsync(productPage);
            }
        }

        public void SetupDataTemplate()
        {
            _productDataTemplate = new DataTemplate(() =>
            {
                return new VerticalProductGridView();
            });
        }
    }
}
