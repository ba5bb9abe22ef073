/*
 * Shows a category icon widget as a horizontal, single-selection CollectionView bound to the DTO's
 * CategoryIconList, with each item built as a CategoryIconGridView through a
 * ProductGridViewSelector. The constructor keeps the DTO, then builds the view into the
 * XAML-defined MainBodyStackLayout.
 */
using QuavoRo.DTO;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.Api;

namespace QuavoRo.UI.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryIconWidgetContent : ContentView
    {
        CategoryIconWidgetDTO _categoryIconWidget;
        Xamarin.Forms.DataTemplate _productDataTemplate;
        CollectionView _collectionView;

        public CategoryIconWidgetContent(CategoryIconWidgetDTO categoryIconWidget)
        {
            // Must come before InitializeViewControls, which adds to the MainBodyStackLayout
            // created by the XAML load.
            InitializeComponent();
            _categoryIconWidget = categoryIconWidget;
            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            // Runs first because the selector's initializer reads _productDataTemplate when it is
            // created.
            SetupDataTemplate();
            // MeasureFirstItem measures only the first item and reuses that size for the rest.
            _collectionView = new Xamarin.Forms.CollectionView()
            {
                ItemsLayout = new Xamarin.Forms.LinearItemsLayout(Xamarin.Forms.ItemsLayoutOrientation.Horizontal),
                ItemTemplate = new ProductGridViewSelector() { ProductGridDataTemplate = _productDataTemplate },
                ItemSizingStrategy = Xamarin.Forms.ItemSizingStrategy.MeasureFirstItem,
                HorizontalScrollBarVisibility = Xamarin.Forms.ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = Xamarin.Forms.ScrollBarVisibility.Never,
                SelectionMode = Xamarin.Forms.SelectionMode.Single
            };

            _collectionView.ItemsSource = _categoryIconWidget.CategoryIconList;

            if (_categoryIconWidget.ShowCategoriesNames)
            {
                // With names shown the stack gets a fixed height of 90; otherwise no height is
                // requested here.
                MainBodyStackLayout.HeightRequest = 90;
            }

            MainBodyStackLayout.Children.Add(_collectionView);
        }

        public void SetupDataTemplate()
        {
            _productDataTemplate = new DataTemplate(() =>
            {
                return new CategoryIconGridView();
            });
        }


    }
}
