/*
 * Builds a view that shows a product list widget as a horizontal, single-select carousel under a
 * header with the widget's title and an "all" label. The constructor resolves the session service
 * and stores the widget data, and then builds the controls. Theme colors and the add-to-cart
 * setting are read from the session's store. Selecting an item pushes a product detail page for
 * that item. The "all" handler pushes a products page for the widget's category.
 */
using System;
using System.Threading;
using QuavoRo.DTO;
using QuavoRo.Services;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace QuavoRo.UI.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalProductListWidgetContent : ContentView
    {
        ISessionService _sessionService;
        ProductListWidgetDTO _productListWidget;

        DataTemplate _productDataTemplate;
        CollectionView _collectionView;

        public HorizontalProductListWidgetContent(ProductListWidgetDTO productListWidget)
        {
            InitializeComponent();

            // Resolved before InitializeViewControls, which reads the theme and settings through
            // it; InitializeComponent must run first so the named controls exist.
            _sessionService = Container.Resolve<ISessionService>();
            _productListWidget = productListWidget;

            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            AllFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            // Upper-cased with the current thread's culture, so casing follows the device locale.
            ProductListNameLabel.Text = _productListWidget.Title.ToUpper(Thread.CurrentThread.CurrentCulture);
            ProductListNameLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            ProductListAllLabel.Text = Lang.Get(LangKey.ALL);

            // Must run before the collection view is built, because the selector reads
            // _productDataTemplate when it is created; otherwise it would hold null.
            SetupDataTemplate();

            _collectionView = new CollectionView()
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal),
                ItemTemplate = new ProductGridViewSelector() { ProductGridDataTemplate = _productDataTemplate },
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                SelectionMode = SelectionMode.Single

            }.Invoke(collectionView =>
            {
                collectionView.SelectionChanged += CollectionView_SelectionChanged;
            });

            // The body is made taller (340 rather than 285) when items show an add-to-cart
            // control.
            if (_sessionService.Store.Settings.ShowAddToCartInProductList)
            {
                MainBodyStackLayout.HeightRequest = 340;
            }
            else
            {
                MainBodyStackLayout.HeightRequest = 285;
            }

            _collectionView.ItemsSource = _productListWidget.ProductList;
            MainBodyStackLayout.Children.Add(_collectionView);
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null)
            {
                return;
            }

            // Clearing SelectedItem below raises SelectionChanged again with an empty selection,
            // which fails this check and does not navigate. The clearing also lets the same item
            // be tapped again.
            if (e.CurrentSelection.Count == 1)
            {
                // Assumes every item in ProductList is a ProductListDTO; any other type throws on
                // the cast.
                ProductListDTO productListDTO = (ProductListDTO)e.CurrentSelection[0];

                var productPage = Container.Resolve<ProductDetailPage>(
                        new ParameterOverride("productID", productListDTO.ID),
                        new ParameterOverride("productName", productListDTO.Name));

                this.Navigation.PushAsync(productPage);
            }

            ((CollectionView)sender).SelectedItem = null;
        }

        public void OnProductListAllTabbed(object sender, EventArgs e)
        {
            if (_productListWidget != null)
            {
                // The null search text is wrapped in InjectionParameter<string> so the override
                // carries the string type along with the null value.
                var productsPage = Container.Resolve<ProductsPage>(new ParameterOverride("categoryID", _productListWidget.CategoryID),
                                                                   new ParameterOverride("categoryName", _productListWidget.Title),
                                                                   new ParameterOverride("searchText", new InjectionParameter<string>(null)),
                                                                   new ParameterOverride("showAll", false),
                                                                   new ParameterOverride("isTabbedRoot", false));

                    this.Navigation.PushAsync(productsPage);
            }
        }

        public void SetupDataTemplate()
        {
            // The factory returns a new HorizontalProductGridView each time the template is
            // applied.
            _productDataTemplate = new DataTemplate(() =>
            {
                // Create the View
                return new HorizontalProductGridView();
            });
        }
    }
}
