/*
 * This is the store's home page. It renders a vertical list of widgets (images, sliders, product
 * lists, category lists and category icons) from the widget list cached on the session's Store. It
 * refetches that list from ShopService when the session's RefreshHomePageWidgets flag is set.
 * OnAppearing is the central step: it is re-entered on tab activation and it controls first-time
 * rendering, refreshes and one-shot push-notification deep links. Search, the scan image and
 * MessagingCenter messages from MainDetailPage push other pages onto this page's navigation stack.
 * Those pages are built through Unity with constructor parameters overridden by name.
 */
using FFImageLoading.Transformations;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.UI.Widgets;
using QuavoRo.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.Shared.DTO;
using QuavoRo.Behaviors;
using FFImageLoading.Svg.Forms;
using Unity;
using Unity.Injection;
using Unity.Resolution;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : LazyLoadedContentPage
    {
        /// <summary>
        /// Resolved as the concrete type. It is used both to fetch the widgets and to show the
        /// error message when that fetch fails.
        /// </summary>
        ShopService _shopService;
        ISessionService _sessionService;
        IUserService _userService;
        IJsonHelper _jsonHelper;
        INotificationService _notificationService;
        IWaitingDialog _waitingDialog;
        IMessageDialog _messageDialog;
        /// <summary>
        /// Holds the last camera permission result, or Unknown if checking or requesting threw.
        /// </summary>
        PermissionStatus cameraPermission;
        /// <summary>
        /// The raw JSON passed to the constructor. It is parsed into the DTO below once, during
        /// construction.
        /// </summary>
        string _pushNotification;
        /// <summary>
        /// A pending deep link. It is null when there is none or after OnAppearing has consumed it.
        /// </summary>
        PushNotificationDTO _pushNotificationDTO;
        /// <summary>
        /// When false, OnAppearing checks the refresh flag on every appearance instead of only
        /// while IsActive.
        /// </summary>
        bool _isTabbedRoot;
        /// <summary>
        /// Guards the first-appearance work in OnAppearing so it runs once per page instance.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// Built in code and reused by each rebuild in UpdateHomePageWidgets, which clears it
        /// first.
        /// </summary>
        StackLayout MainStackLayout;

        public HomePage(bool isTabbedRoot, string pushNotification = null)
        {
            // This has to come first, because InitializeViewControls touches XAML elements such as
            // LogoHeaderImage and SearchEntry.
            InitializeComponent();

            // Services are resolved before InitializeViewControls, which reads
            // _sessionService.Store.Theme, and before LoadNotificationParameters, which needs
            // _jsonHelper.
            _sessionService = Container.Resolve<ISessionService>();
            _userService = Container.Resolve<IUserService>();
            _jsonHelper = Container.Resolve<IJsonHelper>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _messageDialog = Container.Resolve<IMessageDialog>();
            _shopService = Container.Resolve<ShopService>();

            // The raw notification is stored before LoadNotificationParameters parses it, so a
            // pending deep link exists by the time OnAppearing first runs.
            _pushNotification = pushNotification;
            _isTabbedRoot = isTabbedRoot;

            InitializeViewControls();
            LoadNotificationParameters();
            SubscribeLeftMenuProducts();
            SubscribeLeftMenuCategories();
            SubscribeInfoPage();
        }

        private void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.MENU_HOME_PAGE);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            MainStackLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start
            };
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            LogoHeaderImage.Source = "LogoHeader.png";
            HomePageMainLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            // Tab activation routes into OnAppearing, so switching back to this tab re-runs the
            // refresh and deep-link checks.
            IsActiveChanged += HomePage_IsActiveChanged;
            SearchEntry.Placeholder = Lang.Get(LangKey.WHAT_LOOKING_FOR);
            SearchEntry.Completed += SearchEntry_Completed;
            ScanImage.AutomationId = "scanContinuously";
        }

        public void OnScanImageTapped(object sender, EventArgs e)
        {
            CheckCameraSelfPermission();
        }

        private void HomePage_IsActiveChanged(object sender, EventArgs e)
        {
            if (IsActive)
            {
                // Calling OnAppearing directly also re-runs base.OnAppearing. The isLoaded guard
                // and the refresh flag keep the first-load and refetch work from repeating.
                OnAppearing();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (isLoaded == false)
            {
                // On first appearance only, the push token is sent and the cached widgets are
                // rendered.
                DependencyService.Get<IPushNotificationSubscribeService>().SendTokenToServer();
                // The thread only posts work back to the main thread. The net effect is that
                // cached widgets are built in a later main-thread pass, after OnAppearing has
                // returned.
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UpdateHomePageWidgets(_sessionService.Store.HomePageWidgets);
                    });
                })).Start();
                // This is set immediately rather than when the posted build finishes. A second
                // OnAppearing call before that build runs therefore cannot queue it again.
                isLoaded = true;
            }

            // A tabbed root refreshes only while its tab is active. A pushed instance checks on
            // each appearance.
            if (IsActive || !_isTabbedRoot)
            {
                if (_sessionService.RefreshHomePageWidgets == true)
                {
                    GetWidgets();
                    // The flag is cleared as soon as the request starts, not on success. A failed
                    // fetch is not retried until something sets the flag again.
                    _sessionService.RefreshHomePageWidgets = false;
                }
            }
            
            // The deep link is followed once and then cleared, so returning to this page does not
            // push the target page again.
            if(_pushNotificationDTO != null)
            {
                LoadNotificationPage();
                SetNullNotificationParameters();
            }
        }

        private void SearchEntry_Completed(object sender, EventArgs e)
        {
            var entry = (Entry)sender;
            // Searches need at least three characters. For example, "ab" does nothing, while "abc"
            // opens ProductsPage with that search text.
            if (entry.Text != null && entry.Text.Length >= 3)
            {
                // Unity matches ParameterOverride by constructor parameter name, so these names
                // must match ProductsPage's constructor. The category values are passed as typed
                // null strings.
                var productsPage = Container.Resolve<ProductsPage>(
                new ParameterOverride("categoryID", new InjectionParameter<string>(null)),
                new ParameterOverride("categoryName", new InjectionParameter<string>(null)),
                new ParameterOverride("searchText", entry.Text),
                new ParameterOverride("showAll", false),
                new ParameterOverride("isTabbedRoot", false));

                Navigation.PushAsync(productsPage);
            }
        }

        public void GetWidgets()
        {
            // The dialog is hidden in the callback on both the success path and the failure path.
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _shopService.GetHomePageWidgets(_sessionService.Store.ID, HandleGetHomePageWidgetsComplated);
        }

        /// <summary>
        /// All work is marshalled to the main thread because it touches the waiting dialog and the
        /// page layout.
        /// </summary>
        private void HandleGetHomePageWidgetsComplated(RestResponse<BaseResponse<List<WidgetDTO>>> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                // Success needs three things: a completed transport, a non-null body and ErrorCode
                // 0. Anything else goes to ShowErrorMessage with the body as received.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // The Store is read, modified and written back through the property rather
                    // than only mutated. The rebuild then reads the widgets back from the session.
                    var store = _sessionService.Store;
                    store.HomePageWidgets = response.Data.Data;
                    _sessionService.Store = store;

                    UpdateHomePageWidgets(_sessionService.Store.HomePageWidgets);
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        /// <summary>
        /// Clears and rebuilds every child in list order. An empty list leaves the page blank, and
        /// widget types not handled below are skipped. iOS attaches the layout to the scroll view
        /// before filling it, while Android attaches it after.
        /// </summary>
        public void UpdateHomePageWidgets(List<WidgetDTO> widgets)
        {
            MainStackLayout.Children.Clear();

            if (Device.RuntimePlatform == Device.iOS)
            {
                MainScrollView.Content = MainStackLayout;
            }

            foreach (var item in widgets)
            {
                switch (item.WidgetType)
                {
                    case WidgetType.Image: // -> ImageWidget
                        ImageWidgetContent imageWidget = new ImageWidgetContent(item.ImageWidget);
                        MainStackLayout.Children.Add(imageWidget);
                        break;

                    case WidgetType.Slider: // -> SliderWidget
                        // A slider with either image dimension at zero is skipped, so a width of 0
                        // and a height of 300 renders nothing. When VisibleElement is 1 the
                        // indicator slider is used, and any other count uses the generic slider.
                        if (item.SliderWidget.ImagesHeight != 0 && item.SliderWidget.ImagesWidth != 0)
                        {
                            if (item.SliderWidget.VisibleElement != 1)
                            {
                                GenericSliderWidgetContent genericSliderWidget = new GenericSliderWidgetContent(item.SliderWidget);
                                MainStackLayout.Children.Add(genericSliderWidget);
                            }
                            else
                            {
                                SliderIndicatorWidgetContent sliderIndicatorWidget = new SliderIndicatorWidgetContent(item.SliderWidget);
                                MainStackLayout.Children.Add(sliderIndicatorWidget);
                            }
                        }
                        break;

                    case WidgetType.ProductList: // -> ProductListWidget
                        if (item.ProductListWidget.ListingType == ProductListWidgetListingType.Horizontal)
                        {
                            // OrderBy is stable and false sorts before true, so in-stock products
                            // come first and each group keeps its original order. For example, [A
                            // out, B in, C out] becomes [B, A, C]. The sorted list replaces the
                            // one on the widget's DTO itself.
                            var reOrdered = item.ProductListWidget.ProductList.OrderBy(x => x.IsOutOfStock);
                            item.ProductListWidget.ProductList = reOrdered.ToList();

                            HorizontalProductListWidgetContent widget_hor = new HorizontalProductListWidgetContent(item.ProductListWidget);
                            MainStackLayout.Children.Add(widget_hor);
                        }
                        else
                        {
                            var reOrdered = item.ProductListWidget.ProductList.OrderBy(x => x.IsOutOfStock);
                            item.ProductListWidget.ProductList = reOrdered.ToList();

                            VerticalProductListWidgetContent widget_ver = new VerticalProductListWidgetContent(item.ProductListWidget);
                            MainStackLayout.Children.Add(widget_ver);
                        }
                        break;

                    case WidgetType.CategoryList: // -> CategoryListWidget
                        CategoryListWidgetContent c_list_widget = new CategoryListWidgetContent(item.CategoryListWidget);
                        MainStackLayout.Children.Add(c_list_widget);
                        break;

                    case WidgetType.CategoryIcon: // -> CategoryIconWidget
                        CategoryIconWidgetContent categoryIconWidget = new CategoryIconWidgetContent(item.CategoryIconWidget);
                        MainStackLayout.Children.Add(categoryIconWidget);
                        break;
                }
            }

            // On Android the layout is attached only after all children have been added.
            if (Device.RuntimePlatform == Device.Android)
            {
                MainScrollView.Content = MainStackLayout;
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. Every awaited step sits inside the try block,
        /// which keeps exceptions from escaping. The scanner opens when permission is already
        /// granted or is granted on request; a denial simply does nothing.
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
            catch (Exception)
            {
                // Any failure while checking, requesting or navigating records Unknown and leaves
                // the page where it is.
                cameraPermission = PermissionStatus.Unknown;
            }
        }

        public void LoadNotificationParameters()
        {
            // A null or empty string leaves no pending deep link.
            if (!string.IsNullOrEmpty(_pushNotification))
            {
                _pushNotificationDTO = _jsonHelper.DeserializeObject<PushNotificationDTO>(_pushNotification);
            }
            else
            {
                _pushNotificationDTO = null;
            }
        }

        public void LoadNotificationPage()
        {
            // Expects a non-null DTO, which OnAppearing checks before calling. Link types other
            // than Product and Category do nothing.
            if (_pushNotificationDTO.PushNotificationLinkType == PushNotificationLinkType.Product)
            {
                var page = Container.Resolve<ProductDetailPage>(new ParameterOverride("productID", _pushNotificationDTO.ProductID));
                Navigation.PushAsync(page);
            }
            else if (_pushNotificationDTO.PushNotificationLinkType == PushNotificationLinkType.Category)
            {
                // HasChild is compared as the exact string "true". Any other value, including
                // "True", opens the product list instead of subcategories.
                if (_pushNotificationDTO.HasChild == "true")
                {
                    var catePage = Container.Resolve<CategoriesPage>(
                    new ParameterOverride("parentCategoryID", _pushNotificationDTO.CategoryID),
                    new ParameterOverride("parentCategoryName", _pushNotificationDTO.CategoryName),
                    new ParameterOverride("isTabbedRoot", false),
                    new ParameterOverride("isFromLeftMenu", false));

                    Navigation.PushAsync(catePage);
                }
                else
                {
                    var page = Container.Resolve<ProductsPage>(
                    new ParameterOverride("categoryID", _pushNotificationDTO.CategoryID),
                    new ParameterOverride("categoryName", _pushNotificationDTO.CategoryName),
                    new ParameterOverride("searchText", new InjectionParameter<string>(null)),
                    new ParameterOverride("showAll", false),
                    new ParameterOverride("isTabbedRoot", false));

                    Navigation.PushAsync(page);
                }
            }
        }

        public void SetNullNotificationParameters()
        {
            _pushNotificationDTO = null; 
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        public void SubscribeLeftMenuProducts()
        {
            // Handles "products" messages sent by MainDetailPage with the chosen category. Unlike
            // search, this opens ProductsPage with isTabbedRoot set to true.
            MessagingCenter.Subscribe<MainDetailPage, CategoryDTO>(this, "products", (sender, selectedCategory) =>
            {
                var productsPage = Container.Resolve<ProductsPage>(
                new ParameterOverride("categoryID", selectedCategory.ID),
                new ParameterOverride("categoryName", selectedCategory.Name),
                new ParameterOverride("searchText", new InjectionParameter<string>(null)),
                new ParameterOverride("showAll", false),
                new ParameterOverride("isTabbedRoot", true));

                Navigation.PushAsync(productsPage);
            });
        }

        public void SubscribeLeftMenuCategories()
        {
            // Handles "categories" messages and marks the pushed CategoriesPage as coming from the
            // left menu.
            MessagingCenter.Subscribe<MainDetailPage, CategoryDTO>(this, "categories", (sender, selectedCategory) =>
            {
                var catePage = Container.Resolve<CategoriesPage>(
                    new ParameterOverride("parentCategoryID", selectedCategory.ID),
                    new ParameterOverride("parentCategoryName", selectedCategory.Name),
                    new ParameterOverride("isTabbedRoot", false),
                    new ParameterOverride("isFromLeftMenu", true));

                Navigation.PushAsync(catePage);
            });
        }

        public void SubscribeInfoPage()
        {
            MessagingCenter.Subscribe<MainDetailPage>(this, "infoHomePage", load =>
            {
                // Selects the first tab before pushing AboutUsPage onto this page's own navigation
                // stack.
                MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[0];
                var aboutUsPage = new AboutUsPage();
                Navigation.PushAsync(aboutUsPage);
            });
        }
    }
}
