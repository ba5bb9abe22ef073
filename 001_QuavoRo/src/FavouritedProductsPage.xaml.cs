/*
 * Shows the signed-in user's favourited products in a single-select list. It shows a login prompt
 * instead when there is no session token, and an empty-state panel when the loaded list is empty.
 * The constructor stores the services and builds the list and the themed static views. OnAppearing
 * picks the panel from the session token and, when signed in, starts an asynchronous fetch whose
 * callback rebuilds the collection on the main thread. Delete messages from item cells remove the
 * matching entry from that same collection, and tapping an item pushes a detail page resolved from
 * the container.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FFImageLoading.Svg.Forms;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.UI.Widgets;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouritedProductsPage : ContentPage
    {
        private IWaitingDialog _waitingDialog;
        private ISessionService _sessionService;
        private ShopService _shopService;
        private UserService _userService;

        /// <summary>
        /// Null until the first successful load completes; the delete handler and
        /// ProductsCountLayoutControls read it, so they depend on a load having finished first.
        /// </summary>
        private ObservableCollection<FavouritedProductDTO> favouritedProducts;
        /// <summary>
        /// The last tapped item, handed to the detail page as an override.
        /// </summary>
        private FavouritedProductDTO _favouritedProduct;

        private DataTemplate _favouritedProductDataTemplate;
        private CollectionView _collectionView;

        public FavouritedProductsPage(IWaitingDialog waitingDialog, ISessionService sessionService, ShopService shopService, UserService userService)
        {
			InitializeComponent();

            _waitingDialog = waitingDialog;
            _sessionService = sessionService;
            _shopService = shopService;
            _userService = userService;

            InitializeViewControls();
        }

        #region INITIALIZE

        public void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.MY_FAVORITES);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            SetupDataTemplate();

            // The selector receives the cell template built just above, so SetupDataTemplate must
            // run first; MeasureAllItems measures each row on its own, letting rows differ in
            // height.
            _collectionView = new CollectionView
            {
                ItemTemplate = new FavouritedProductViewSelector
                {
                    FavouritedProductDataTemplate = _favouritedProductDataTemplate
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                SelectionMode = SelectionMode.Single,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
            }.Invoke(collectionView =>
            {
                collectionView.SelectionChanged += CollectionView_SelectionChanged;
            });

            CollectionViewLayout.Children.Add(_collectionView);
           
            SubscribeDeletedFavouritedProduct();

            // ReplaceStringMap swaps the text "000000" inside the SVG for the store's primary
            // colour, so the icon is drawn in the theme colour.
            FavouritedImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", _sessionService.Store.Theme.PrimaryColor } };
            FavouritedImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("favourited_selected.svg"));
            FavouritedLabel.Text = Lang.Get(LangKey.MY_FAVORITES);
            FavoritedExplainLabel.Text = Lang.Get(LangKey.LOGIN_FOR_FAVOURITED);
            LoginFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            LoginLabel.Text = Lang.Get(LangKey.LOGIN_ACTION);

            EmptyFavouritedImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", _sessionService.Store.Theme.PrimaryColor } };
            EmptyFavouritedImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("favourited_selected.svg"));
            EmptyFavouritedLabel.Text = Lang.Get(LangKey.MY_FAVORITES);
            EmptyFavoritedExplainLabel.Text = Lang.Get(LangKey.NO_FAVOURITED_PRODUCTS);
            ContiuneShoppingFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            ContiuneShoppingLabel.Text = Lang.Get(LangKey.CONTINUE_SHOPPING);
        }

        #endregion

        #region PUBLIC METHODS
        
        public void SubscribeDeletedFavouritedProduct()
        {
            // Cells send the item's external ID under this message key. When signed in, only the
            // first entry with that ID is removed and the panels are rechecked; an unknown ID
            // changes nothing. Without a token the list is left alone and OnAppearing switches to
            // the login panel.
            MessagingCenter.Subscribe<FavouritedProductViewCell, string>(this, "deleteFavouritedProduct",
                (load, externalID) =>
                 {
                     if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
                     {
                         var deleteProduct = favouritedProducts.Where(x => x.ExternalID == externalID).FirstOrDefault();

                         if(deleteProduct != null)
                         {
                             favouritedProducts.Remove(deleteProduct);
                             ProductsCountLayoutControls();
                             _collectionView.ItemsSource = favouritedProducts;
                         }
                     }
                     else
                     {
                         OnAppearing();
                     }
                });
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem at the end fires this handler again with an empty selection;
            // the count check ignores that second call, and clearing lets the same item be tapped
            // again.
            if (e.CurrentSelection == null)
				return;

            if(e.CurrentSelection.Count == 1)
			{
                _favouritedProduct = (FavouritedProductDTO) e.CurrentSelection[0];
				// Override names must match the ProductDetailPage constructor's parameter names
				// for the container to apply them.
				ProductDetailPage productDetailPage = Container.Resolve<ProductDetailPage>(
					new ParameterOverride("productID", _favouritedProduct.ProductID),
                    new ParameterOverride("productName", _favouritedProduct.ProductName),
                    new ParameterOverride("favouritedProduct", _favouritedProduct));

				Navigation.PushAsync(productDetailPage);
			}

			((CollectionView)sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so a signed-in user gets a fresh server load each time the
            // page is shown.
            if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
            {
                CollectionViewLayout.IsVisible = true;
                LoginViewLayout.IsVisible = false;
                EmptyFavouritedViewLayout.IsVisible = false;
                LoadProductList();
            }
            else
            {
                CollectionViewLayout.IsVisible = false;
                LoginViewLayout.IsVisible = true;
                EmptyFavouritedViewLayout.IsVisible = false;
            }
        }

        public void LoadProductList()
		{
            // The dialog is hidden in the callback on both the success and error paths.
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _shopService.GetFavouritedProducts(_sessionService.Store.ID, HandleGetFavouritedProductsCompleted);
        }

        private void HandleGetFavouritedProductsCompleted(RestResponse<BaseResponse<List<FavouritedProductDTO>>> response)
		{
            // The service callback may arrive off the UI thread, so all view and collection
            // changes are marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                // Success requires a completed transport, a non-null body and ErrorCode 0;
                // otherwise the body is passed to the service's error display as is.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // A new collection replaces the old one, so local removals are always
                    // superseded by the server's list.
                    favouritedProducts = new ObservableCollection<FavouritedProductDTO>(response.Data.Data);
                    ProductsCountLayoutControls();
                    _collectionView.ItemsSource = favouritedProducts;
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
		}

        public void SetupDataTemplate()
        {
            // The factory builds a fresh cell for each realized item.
            _favouritedProductDataTemplate = new DataTemplate(() =>
            {
                return new FavouritedProductViewCell();
            });
        }

        public void OnLoginTapped(object sender, EventArgs e)
        {
            LoginPage loginPage = Container.Resolve<LoginPage>(new ParameterOverride("isFromCart", false));
            Navigation.PushAsync(loginPage);
        }

        public void OnContiuneShoppingTapped(object sender, EventArgs e)
        {
            // Returns to shopping by selecting the first tab of the shared tabbed page, without
            // popping this page's navigation stack.
            MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[0];
        }

        public void ProductsCountLayoutControls()
        {
            // For example, 3 items show the list and 0 show the empty panel. The login panel is
            // hidden in both branches because this is only reached after a signed-in load or
            // delete.
            if (favouritedProducts.Count > 0)
            {
                CollectionViewLayout.IsVisible = true;
                LoginViewLayout.IsVisible = false;
                EmptyFavouritedViewLayout.IsVisible = false;
            }
            else
            {
                CollectionViewLayout.IsVisible = false;
                LoginViewLayout.IsVisible = false;
                EmptyFavouritedViewLayout.IsVisible = true;
            }
        }
        #endregion
    }
}
