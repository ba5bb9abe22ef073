/*
 * Shows a store's categories, either the root list held on the session's store or the children of
 * one parent category fetched through the shop service, and leads the user on to a product list, a
 * text search or a camera scanner. The constructor stores its injected services and page
 * arguments, then calls ViewDidLoad to theme the fixed controls. The list itself is loaded in
 * LoadList, which runs from OnAppearing and again whenever the page becomes active. Fetched
 * subcategories come back through a callback that moves to the main thread before binding them.
 * The static root flag is shared by every instance of the page.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : Behaviors.LazyLoadedContentPage {
        #region Private Variables
        /// <summary>
        /// Static, so every LoadList call overwrites it and it reflects whichever instance loaded
        /// last.
        /// </summary>
        static bool _isRootCategories = false;
        IWaitingDialog _waitingDialog;
        IMessageDialog _messageDialog;
        ShopService _shopService;

        ISessionService _sessionService;
        List<CategoryDTO> _categoryList;
        List<ProductListDTO> _productList;
        /// <summary>
        /// _searchText starts null, so ViewDidLoad leaves the search entry empty on a new page.
        /// </summary>
        string _parentCategoryID, _parentCategoryName, _searchText;
        bool _isTabbedRoot, _isFromLeftMenu;
        PermissionStatus cameraPermission;
        bool loadRootCategories = true;
        #endregion
        #region Public Variables
        public static bool IsRootCategories {
            get {
                return _isRootCategories;
            }
        }

        #endregion
        #region Constructor..ctor()

        /// <summary>
        /// A null, empty or whitespace parentCategoryID makes this page show root categories;
        /// isFromLeftMenu forces a fetch on the first load.
        /// </summary>
        public CategoriesPage (ISessionService sessionService, ShopService shopService, IStoreService storeService, IMessageDialog messageDialog, IWaitingDialog waitingDialog, string parentCategoryID, string parentCategoryName, bool isTabbedRoot, bool isFromLeftMenu) {
            InitializeComponent ();
            _sessionService = sessionService;
            _shopService = shopService;
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;
            _parentCategoryID = parentCategoryID;
            _parentCategoryName = parentCategoryName;
            _isTabbedRoot = isTabbedRoot;
            _isFromLeftMenu = isFromLeftMenu;
            // Must follow InitializeComponent, because ViewDidLoad touches the XAML controls.
            ViewDidLoad ();
        }

        #endregion

        #region Overrided/Virtual Methods(s)

        public void ViewDidLoad () {
            NavigationPage.SetBackButtonTitle (this, Lang.Get (LangKey.BACK));
            BackgroundColor = Color.FromHex (_sessionService.Store.Theme.BackgroundColor);
            IsActiveChanged += CategoriesPage_IsActiveChanged;

            #region UI controllers

            SearchEntry.Placeholder = Lang.Get (LangKey.ALL_CATEGORIES_SEARCH);
            // Replaces the colour "000000" in the SVG with the theme's menu text colour, so the
            // black icon is drawn in the theme colour.
            PreviousCategoryPageImage.ReplaceStringMap = new Dictionary<string, string> {
                {
                "000000", _sessionService.Store.Theme.MenuTextColor
                }

            };
            PreviousCategoryPageImage.Source = SvgImageSource.FromResource (ImageResourcePath.GetImageResourcePath ("previous_page_button.svg"));
            SearchEntry.Text = _searchText;
            SearchEntry.Completed += SearchEntry_Completed;
            ScanImage.AutomationId = "scanContinuously";
            
            #endregion
        }

        public void LoadRootViews () {
            Title = Lang.Get (LangKey.ALL_CATEGORIES);
            // With no parent category there is nothing to title and no parent whose products could
            // be listed, so both rows are hidden.
            ParentCategoryLayout.IsVisible = false;
            AllProductsStackLayout.IsVisible = false;
        }
        public void LoadSubCategoriesViews () {
            Title = Lang.Get (LangKey.CATEGORIES);
            ParentCategoryLayout.IsVisible = true;
            ParentCategoryNameLabel.Text = _parentCategoryName;
            ParentCategoryNameLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.MenuTextColor);
            ParentCategoryLayout.BackgroundColor = Color.FromHex (_sessionService.Store.Theme.MenuBackgroundColor);
            AllProductsStackLayout.IsVisible = true;
            AllParoductsNameLabel.Text = Lang.Get (LangKey.ALL);
            AllParoductsNameLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
        }
        #endregion

        #region Event handlers

        public void OnScanImageTapped (object sender, EventArgs e) {
            CheckCameraSelfPermission ();
        }
        public void OnPreviousCategoryPageTabbed (object sender, EventArgs e) {
            // When opened from the left menu, the page leaves by setting the tabbed page's current
            // page to child 0 and then to child 1 instead of popping the navigation stack.
            if (_isFromLeftMenu) {
                MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children [0];
                MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children [1];
            } else
                 Navigation.PopAsync (true);
        }
        public void OnAllProductsTabbed (object sender, EventArgs e) {
            // Opens every product of the parent category: showAll is true and no search text is
            // passed.
            var gotoProductsPage = Container.Resolve<ProductsPage> (
                        new ParameterOverride ("categoryID", _parentCategoryID),
                        new ParameterOverride ("categoryName", _parentCategoryName),
                        new ParameterOverride ("searchText", new InjectionParameter<string> (null)),
                        new ParameterOverride ("showAll", true),
                        new ParameterOverride ("isTabbedRoot", false)
                        );

            Navigation.PushAsync (gotoProductsPage);
        }
        /// <summary>
        /// Being activated reruns OnAppearing. OnAppearing then clears IsActive, and that change is
        /// ignored here because IsActive is false.
        /// </summary>
        void CategoriesPage_IsActiveChanged (object sender, EventArgs e) {
            if (IsActive) {
                OnAppearing ();
            }
        }

        protected override void OnAppearing () {

            // A tabbed root page reloads only after being activated, while other pages run
            // LoadList on every appearance. Resetting IsActive stops the next plain appearance
            // from reloading.
            if (IsActive || !_isTabbedRoot) {
                LoadList ();
                IsActive = false;
            }
            base.OnAppearing ();
        }

        void SearchEntry_Completed (object sender, EventArgs e) {

            var searchEntry = (Entry) sender;
            // Null text counts as empty. For example, "ab" shows the three-letter warning, and
            // "abc" opens a product search.
            if ((searchEntry.Text ?? string.Empty).Length >= 3) {
                _searchText = searchEntry.Text;
                var gotoProductsPage = Container.Resolve<ProductsPage> (
                       new ParameterOverride ("categoryID", new InjectionParameter<string> (null)),
                       new ParameterOverride ("categoryName", new InjectionParameter<string> (null)),
                       new ParameterOverride ("searchText", searchEntry.Text),
                       new ParameterOverride ("showAll", false),
                       new ParameterOverride ("isTabbedRoot", false)

                       );

                Navigation.PushAsync (gotoProductsPage);
            } else
                _messageDialog.Show (Lang.Get (LangKey.WARNING), Lang.Get (LangKey.THREE_LETTERS), Lang.Get (LangKey.OK));
        }

        #endregion

        #region Private Methods

        void LoadList () {
            // Null, empty or whitespace IDs all count as root.
            _isRootCategories = string.IsNullOrWhiteSpace (_parentCategoryID);
            Content.IsVisible = false;
            // Fetches when opened from the left menu, or on the first load of a non-tabbed page
            // that is not active. If a non-tabbed page already has a list, neither branch runs and
            // the bound list stays as it is.
            if (_isFromLeftMenu || ( !_isTabbedRoot && !IsActive && _categoryList==null )) {
                _waitingDialog.Show (this, Lang.Get (LangKey.LOADING_PROCESS));
                _shopService.GetCategoryList (_sessionService.Store.ID, _parentCategoryID, HandleGetCategoryListCompleted);
                LoadSubCategoriesViews ();
                // Cleared so that later appearances take the cached-list path instead of fetching
                // again.
                _isFromLeftMenu = false;
            } else if (_isTabbedRoot) {
                // The tabbed root binds the root categories already held on the store, with no
                // network call.
                LoadRootCategories ();
                LoadRootViews ();
            }

            Content.IsVisible = true;
        }

        void HandleGetCategoryListCompleted (RestResponse<BaseResponse<List<CategoryDTO>>> response) {
            // The callback may run off the UI thread, and the dialog and layout can only be
            // changed on the main thread.
            Device.BeginInvokeOnMainThread (() => {
                _waitingDialog.Hide ();
                // Success needs all three: a completed request, a non-null body and ErrorCode 0.
                // In every other case the body, which may be null, goes to ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) {
                    _categoryList = response.Data.Data;

                    // Binding rebuilds MainStackLayout's children, one per category, from its item
                    // template.
                    BindableLayout.SetItemsSource (MainStackLayout, _categoryList);
                } else {
                    _shopService.ShowErrorMessage (response.Data);
                }
            });
        }

        public void LoadRootCategories () {

            _categoryList = _sessionService.Store.RootCategories;
            BindableLayout.SetItemsSource (MainStackLayout, _categoryList);
        }

        /// <summary>
        /// Checks first and only requests permission when it is not granted. A denial simply leaves
        /// the user on this page. Because the method is async void, the catch keeps any exception
        /// from escaping and records the status as Unknown.
        /// </summary>
        public async void CheckCameraSelfPermission () {
            try {
                cameraPermission = await Permissions.CheckStatusAsync<Permissions.Camera> ();
                if (cameraPermission == PermissionStatus.Granted) {
                    await Navigation.PushAsync (new ScannerPage ());
                } else {
                    cameraPermission = await Permissions.RequestAsync<Permissions.Camera> ();
                    if (cameraPermission == PermissionStatus.Granted) {
                        await Navigation.PushAsync (new ScannerPage ());
                    }
                }
            } catch (Exception) {
                cameraPermission = PermissionStatus.Unknown;
            }
        }
        #endregion
    }
}
