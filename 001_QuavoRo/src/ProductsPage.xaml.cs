/*
 * Shows a two-column product grid for a category, a search term or the show-all mode, loading
 * results 40 at a time from the shop service. OnAppearing, the sort picker, the search box and the
 * filter page all lead to LoadList. LoadList turns the sort choice into orderby/sort values,
 * resets to page 0 and calls LoadProductList. The response comes back through
 * HandleGetProductListCompleted and then LoadDataAsync, which copies the newest page into the
 * bound collection. Scrolling near the end of the loaded items moves to the next page and repeats
 * the fetch, guarded by isDataLoading. The filter page returns JSON, which GetSelectedFilterList
 * cuts down to the selected values before it is sent.
 */
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UI = QuavoRo.UI;
using Xamarin.Essentials;
using Unity;
using Unity.Resolution;
using System.Collections.ObjectModel;
using FFImageLoading.Svg.Forms;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPage : Behaviors.LazyLoadedContentPage
    {
        private readonly IJsonHelper _jsonHelper;
        private readonly IWaitingDialog _waitingDialog;
        private readonly IMessageDialog _messageDialog;
        private readonly ISessionService _sessionService;

        private readonly ShopService _shopService;
        /// <summary>
        /// Every product fetched so far across all pages, kept in arrival order. LoadDataAsync
        /// slices from it by page index.
        /// </summary>
        public ObservableCollection<ProductListDTO> _products = new ObservableCollection<ProductListDTO>();
        /// <summary>
        /// The collection bound to the grid. It grows one page at a time from _products and is
        /// cleared only when page 0 arrives.
        /// </summary>
        public ObservableCollection<ProductListDTO> _loadedProducts = new ObservableCollection<ProductListDTO>();

        private DataTemplate _productDataTemplate;
        private CollectionView _collectionView;
        private string _sortOrder;
        /// <summary>
        /// Picker position, cast to ProductListSortOrderType whenever a list is reloaded, so picker
        /// positions 0 to 4 must match the cases LoadList handles.
        /// </summary>
        private int _sortOrderIndex;
        private string _categoryID;
        private string _categoryName;
        /// <summary>
        /// JSON of only the filters that have selections, or null. It is sent with every product
        /// request.
        /// </summary>
        private string _selectedFilterListString;
        /// <summary>
        /// Full filter JSON last returned by the filter page, handed back to it as previousFilters
        /// so earlier choices reappear.
        /// </summary>
        private string _filterListString = "";
        private string _searchText = "";
        private string _sort = "";
        private string _orderby = "";
        private bool _showAll;
        private bool _isTabbedRoot;
        /// <summary>
        /// Set by the scroll handler before a next-page fetch and cleared in LoadDataAsync once a
        /// non-empty result is shown, so repeated scroll events don't request the same page twice.
        /// </summary>
        private bool isDataLoading;
        int _pageIndex;
        /// <summary>
        /// Page size sent to the service and used both for the scroll threshold and for slicing
        /// _products.
        /// </summary>
        int _pageCount = 40;
        PermissionStatus cameraPermission;

        public ProductsPage(ISessionService sessionService, ShopService shopService, IWaitingDialog waitingDialog, IMessageDialog messageDialog, IJsonHelper jsonHelper, string categoryID, string categoryName, string searchText, bool showAll, bool isTabbedRoot)
        {
            InitializeComponent();

            _sessionService = sessionService;
            _shopService = shopService;
            _categoryID = categoryID;
            _categoryName = categoryName;
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _jsonHelper = jsonHelper;
            _searchText = searchText;
            _showAll = showAll;
            _isTabbedRoot = isTabbedRoot;

            InitializeViewControls();
        }

        protected override void OnAppearing()
        {
            // Fetch only when nothing has loaded yet. IsActiveChanged also calls OnAppearing, so
            // going back to this tab keeps the current list and scroll state.
            if (_products.Count == 0)
            {
                LoadList((ProductListSortOrderType)_sortOrderIndex, _selectedFilterListString);
            }

            base.OnAppearing();
        }

        void InitializeViewControls()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            IsActiveChanged += ProductsPage_IsActiveChanged;

            string mainTitle;

            if (!string.IsNullOrWhiteSpace(_categoryID))
            {
                mainTitle = _categoryName;
            }
            else
            {
                // With no category this page is a search, so the title is built from the search
                // text.
                mainTitle = string.Format(Lang.Get(LangKey.SEARCH_FORMAT), _searchText);
            }

            MainStackLayout.Children.Insert(0, new ProductsPageTitleView(mainTitle,
                _sessionService.Store.Theme.HeaderBackgroundColor,
                _sessionService.Store.Theme.HeaderTextColor,
                _isTabbedRoot));

            FrameMainLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            SearchEntry.Placeholder = Lang.Get(LangKey.WHAT_LOOKING_FOR);
            SearchEntry.Text = _searchText;
            SearchEntry.Completed += SearchEntry_Completed;
            ScanImage.AutomationId = "scanContinuously";

            _sortOrder = Lang.Get(LangKey.SORT_DEFAULT);

            // The filter entry is offered only when the store defines at least one filter.
            if (_sessionService.Store.Filters.Count > 0)
            {
                FilterPageLayout.IsVisible = true;

                FilterIconImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("filter.svg"));
                FilterPageLabel.Text = Lang.Get(LangKey.FILTER);
                FilterPageLabel.TextColor = Color.FromHex("7F8A92");
            }
            else
            {
                FilterPageLayout.IsVisible = false;
            }

            // Order matters: the switch in SortOrderPicker_SelectedIndexChanged and the enum cast
            // in LoadList both rely on these positions.
            var sortList = new List<string>
            {
                Lang.Get(LangKey.SORT_DEFAULT),
                Lang.Get(LangKey.SORT_NAME_ASC),
                Lang.Get(LangKey.SORT_NAME_DESC),
                Lang.Get(LangKey.SORT_PRICE_ASC),
                Lang.Get(LangKey.SORT_PRICE_DESC)
            };

            SortOrderPicker.ItemsSource = sortList;
            SortOrderPicker.Title = Lang.Get(LangKey.SORT);
            // The initial index is set before the handler is attached, so it does not trigger a
            // load during construction.
            SortOrderPicker.SelectedIndex = 0;
            SortOrderPicker.SelectedIndexChanged += SortOrderPicker_SelectedIndexChanged;

            FilterCountSortLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            SetupDataTemplate();

            // This local shadows the field of the same name and is copied into it below.
            // LoadDataAsync reads the field to set ItemsSource.
            var _collectionView = new CollectionView()

            { //Work as layout width (two element per row).

                ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical) { HorizontalItemSpacing = 0, VerticalItemSpacing = 0 },
                ItemTemplate = new ProductGridViewSelector() { ProductGridDataTemplate = _productDataTemplate },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                SelectionMode = SelectionMode.Single
            }.Invoke(collectionView =>
            {
                collectionView.SelectionChanged += CollectionView_SelectionChanged;
            })
            .Invoke(collectionView =>
            {
                collectionView.Scrolled += CollectionView_Scrolled;
            });

            this._collectionView = _collectionView;

            CollectionViewLayout.Children.Add(_collectionView);
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Example: with _pageIndex 0 and _pageCount 40 the threshold is 39. Once item 39 (the
            // 40th) is visible, page 1 is requested. The next threshold is 79.
            if (e.LastVisibleItemIndex >= ((_pageIndex + 1) * _pageCount) - 1 && !isDataLoading)
            {
                isDataLoading = true;
                _pageIndex++;

                LoadProductList();
            }
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null)
            {
                return;
            }

            // Only a single selected product opens its detail page. The container builds the page
            // with the product ID and name as constructor overrides.
            if (e.CurrentSelection.Count == 1)
            {
                var selectedProduct = (ProductListDTO)e.CurrentSelection[0];

                var productDetailPage = this.Container.Resolve<ProductDetailPage>(
                            new ParameterOverride("productID", selectedProduct.ID),
                            new ParameterOverride("productName", selectedProduct.Name));
                Navigation.PushAsync(productDetailPage);
            }

            var collectionView = (CollectionView)sender;
            // Clearing the selection lets the same product be tapped again. The SelectionChanged
            // event this raises has an empty selection, and the Count check ignores it.
            collectionView.SelectedItem = null;
        }

        private void ProductsPage_IsActiveChanged(object sender, System.EventArgs e)
        {
            if (IsActive == true)
            {
                // Runs the load-if-empty check from OnAppearing when this page becomes the active
                // tab.
                this.OnAppearing();
            }
        }

        public void OnScanImageTapped(object sender, System.EventArgs e)
        {
            CheckCameraSelfPermission();
        }

        public void OnFilterPageTabbed(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = this.Container.Resolve<FilterListPage>(new ParameterOverride("previousFilters", _filterListString));

                // When the filter page reports a choice, the full JSON is kept for next time. Only
                // the selected part is used for the search, and the list restarts from page 0.
                page.FilterSelected += (filterSender, filterList) =>
                {
                    _filterListString = "";
                    _filterListString = filterList;

                    _selectedFilterListString = GetSelectedFilterList(_filterListString);
                    LoadList((ProductListSortOrderType)_sortOrderIndex, _selectedFilterListString);
                };

                await Navigation.PushAsync(page, true);
            });

        }

        public void OnSortOrderTabbed(object sender, System.EventArgs e)
        {
            SortOrderPicker.Focus();
        }

        private void SortOrderPicker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var picker = (Picker)sender;

            // SelectedIndex is -1 when nothing is selected, and that case leaves the list
            // untouched.
            if (picker.SelectedIndex != -1)
            {

                switch (picker.SelectedIndex)
                {
                    case 0:
                        _sortOrder = Lang.Get(LangKey.SORT_DEFAULT);
                        break;

                    case 1:
                        _sortOrder = Lang.Get(LangKey.SORT_NAME_ASC);
                        break;

                    case 2:
                        _sortOrder = Lang.Get(LangKey.SORT_NAME_DESC);
                        break;

                    case 3:
                        _sortOrder = Lang.Get(LangKey.SORT_PRICE_ASC);
                        break;

                    case 4:
                        _sortOrder = Lang.Get(LangKey.SORT_PRICE_DESC);
                        break;
                }
                SortOrderLabel.Text = _sortOrder;
                _sortOrderIndex = picker.SelectedIndex;

                LoadList((ProductListSortOrderType)picker.SelectedIndex, _selectedFilterListString);
            }
        }

        private void SearchEntry_Completed(object sender, System.EventArgs e)
        {
            var entry = (Entry)sender;

            // A search needs at least 3 characters unless the page is showing a category, where
            // any text (even empty) may reload the list. Otherwise a warning is shown and nothing
            // is fetched.
            if (entry.Text?.Length >= 3 || !string.IsNullOrWhiteSpace(_categoryID))
            {
                _searchText = entry.Text;
                LoadList((ProductListSortOrderType)_sortOrderIndex, _selectedFilterListString);
            }
            else
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.THREE_LETTERS), Lang.Get(LangKey.OK));
            }
        }

        private void LoadList(ProductListSortOrderType sortOrder, string filterList)
        {
            string sort = "";
            string orderby = "";

            switch (sortOrder)
            {
                case ProductListSortOrderType.Default:
                    break;

                case ProductListSortOrderType.NameAsc:
                    orderby = "name";
                    sort = "asc";
                    break;

                case ProductListSortOrderType.NameDesc:
                    orderby = "name";
                    sort = "desc";
                    break;

                case ProductListSortOrderType.PriceAsc:
                    orderby = "price";
                    sort = "asc";
                    break;

                case ProductListSortOrderType.PriceDesc:
                    orderby = "price";
                    sort = "desc";
                    break;
            }

            // Text shorter than 3 characters is dropped rather than sent. In a category, a 1 or 2
            // letter entry therefore lists the whole category.
            if (SearchEntry.Text != null && SearchEntry.Text.Length >= 3)
            {
                _searchText = SearchEntry.Text;
            }
            else
            {
                _searchText = null;
            }

            // Without search text, a category or show-all there is nothing to query, so the
            // previous list and its visibility stay as they were.
            if (!string.IsNullOrWhiteSpace(_searchText) || !string.IsNullOrWhiteSpace(_categoryID) || _showAll)
            {
                FilterCountSortLayout.IsVisible = true;

                _sort = sort;
                _orderby = orderby;
                // Restarting at page 0 makes HandleGetProductListCompleted clear both collections
                // before adding results.
                _pageIndex = 0;

                LoadProductList();
            }
        }

        public void LoadProductList()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

            // The service reports back through HandleGetProductListCompleted, passing the current
            // paging and sort state held in fields.
            _shopService.GetProductSearch(_sessionService.Store.ID, _categoryID, _searchText, _selectedFilterListString, _showAll, _sort, _orderby, _pageIndex, _pageCount, HandleGetProductListCompleted);
        }

        private void HandleGetProductListCompleted(RestResponse<BaseResponse<List<ProductListDTO>>> response)
        {
            // Success needs a completed request, a body and error code 0. Anything else hides the
            // loader and lets the shop service show the error.
            if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
            {
                if (_pageIndex == 0)
                {
                    _products.Clear();
                    _loadedProducts.Clear();
                }

                // OrderBy on a bool puts false before true and keeps the original order otherwise.
                // In-stock items come first within each received page only, not across pages.
                var temp = response.Data.Data.OrderBy(x => x.IsOutOfStock);

                foreach (var item in temp)
                {

                    _products.Add(item);
                }

                this.LoadDataAsync();
            }
            else
            {
                _waitingDialog.Hide();
                _shopService.ShowErrorMessage(response.Data);
            }
        }

        public void LoadDataAsync()
        {
            // The work is posted straight back to the main thread, so all collection and label
            // updates run on the UI thread.
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_products.Count > 0)
                    {
                        // The total comes from the server's TotalCount on the first item, not from
                        // how many have been loaded.
                        ProductCountLabel.Text = string.Format(Lang.Get(LangKey.NUMBER_OF_PRODUCTS_FORMAT), _products.FirstOrDefault().TotalCount);

                        // Takes just the page that was appended. For example, at _pageIndex 1 this
                        // skips 40 and takes items 40 to 79.
                        foreach (var item in _products.Skip(_pageIndex * _pageCount).Take(_pageCount).ToList())
                        {
                            _loadedProducts.Add(item);
                        }

                        _waitingDialog.Hide();
                        _collectionView.ItemsSource = _loadedProducts;

                        
                        isDataLoading = false;
                    }
                    else
                    {
                        _waitingDialog.Hide();
                        // An empty result shows a count of 0 and leaves the grid as it was.
                        ProductCountLabel.Text = string.Format(Lang.Get(LangKey.NUMBER_OF_PRODUCTS_FORMAT), _products.Count);
                    }
                });

            });
        }

        /// <summary>
        /// Parses the full filter JSON and keeps each filter that GetSelectedFilterList's helper
        /// reports as selected. It resets the filter icon and label to grey, then tints them with
        /// the theme's primary colour when more than one filter is selected, or when the only one
        /// is a price filter whose SendFilter flag is set. It returns JSON of the kept filters, or
        /// null when the input is empty or nothing was kept.
        /// </summary>
        protected string GetSelectedFilterList(string filterListString)
        {
            var selectedFilters = new List<FilterDTO>();

            if (!string.IsNullOrEmpty(filterListString))
            {
                var filters = _jsonHelper.DeserializeObject<List<FilterDTO>>(filterListString);

                if (filters.Count > 0)
                {
                    foreach (var filter in filters)
                    {
                        var selectedFilter = GetSelectedFilterValues(filter);

                        if (selectedFilter != null)
                        {
                            selectedFilters.Add(selectedFilter);
                        }
                    }
                }

                FilterPageLabel.TextColor = Color.FromHex("7F8A92");
                FilterIconImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("filter.svg"));

                if (selectedFilters.Count > 0)
                {
                    if (selectedFilters.Count > 1)
                    {
                        FilterIconImage.Source = null;
                        // The map replaces the colour "000000" inside the SVG with the theme
                        // colour. Source is cleared first and set again afterwards, so the new map
                        // applies to a fresh load.
                        FilterIconImage.ReplaceStringMap = new Dictionary<string, string> { { "000000", _sessionService.Store.Theme.PrimaryColor } };
                        FilterIconImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("private_filter.svg"));
                        FilterPageLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
                    }
                    /**
                     * 
                     * Hide old price filter from showing on labels.
                     * 
                     */
                    else if (selectedFilters.Count == 1 && selectedFilters[0].ProductFilterType == ProductFilterType.Price && _jsonHelper.DeserializeObject<FilterPriceValueDTO>(selectedFilters[0].Value).SendFilter)
                    {
                        FilterIconImage.Source = null;
                        FilterIconImage.ReplaceStringMap = new Dictionary<string, string> { { "000000", _sessionService.Store.Theme.PrimaryColor } };
                        FilterIconImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("private_filter.svg"));
                        FilterPageLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
                    }

                    return _jsonHelper.SerializeObject(selectedFilters);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// For non-price filters, this parses Value as a list and keeps entries with Selected true.
        /// For Brand, Size and Color it rewrites Value in place as ID/Name objects and returns the
        /// same instance. Any other type keeps its original Value. It returns null when nothing is
        /// selected or Value is empty. A price filter with a non-empty Value is returned unchanged.
        /// </summary>
        protected FilterDTO GetSelectedFilterValues(FilterDTO filter)
        {
            if (!string.IsNullOrEmpty(filter.Value) &&
                filter.ProductFilterType != ProductFilterType.Price)
            {
                var filterValue = _jsonHelper.DeserializeObject<List<FilterValueDTO>>(filter.Value);
                var selectedFilterValues = filterValue.Where(x => x.Selected == true).ToList();

                if (selectedFilterValues.Count > 0)
                {
                    switch (filter.ProductFilterType)
                    {
                        case ProductFilterType.Brand:
                            var brands = selectedFilterValues.Select(x => new FilterBrandValueDTO { ID = x.ID, Name = x.Name }).ToList();
                            filter.Value = _jsonHelper.SerializeObject(brands);
                            break;

                        case ProductFilterType.Size:
                            var sizes = selectedFilterValues.Select(x => new FilterSizeValueDTO { ID = x.ID, Name = x.Name }).ToList();
                            filter.Value = _jsonHelper.SerializeObject(sizes);
                            break;

                        case ProductFilterType.Color:
                            var colors = selectedFilterValues.Select(x => new FilterColorValueDTO { ID = x.ID, Name = x.Name }).ToList();
                            filter.Value = _jsonHelper.SerializeObject(colors);
                            break;
                    }

                    return filter;
                }

                return null;
            }
            else
            {
                if (!string.IsNullOrEmpty(filter.Value) && filter.ProductFilterType == ProductFilterType.Price)
                {
                    return filter;
                }

                return null;
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it. The scanner opens only if permission is already
        /// granted or granted when asked. A denial does nothing, and any exception just records the
        /// status as Unknown.
        /// </summary>
        public async void CheckCameraSelfPermission()
        {
            try
            {
                cameraPermission = await Permissions.CheckStatusAsync<Permissions.Camera>();

                if (cameraPermission == PermissionStatus.Granted)
                {
                   
                        await Navigation.PushAsync(new ScannerPage());
                   
                }
                else
                {
                    cameraPermission = await Permissions.RequestAsync<Permissions.Camera>();

                    if (cameraPermission == PermissionStatus.Granted)
                    {
                        await Navigation.PushAsync(new ScannerPage());
                    }
                }
            }
            catch (System.Exception e)
            {
                cameraPermission = PermissionStatus.Unknown;
            }
        }

        public void SetupDataTemplate()
        {
           
            // Each grid cell is a fresh ProductGridView. The template is wrapped by
            // ProductGridViewSelector in the collection view, so it must exist before
            // InitializeViewControls builds that view.
            _productDataTemplate = new DataTemplate(() =>
            {
                return new ProductGridView();
            });
        }
    }
}
