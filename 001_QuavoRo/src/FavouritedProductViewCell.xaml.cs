/*
 * Shows one favourited product as a list row and handles the delete and add-to-cart taps on it.
 * When the binding context is set, the cell stores the FavouritedProductDTO and fills the image,
 * labels and theme colours from it. Services and dialogs are resolved from Container the first
 * time their property is read, then cached in the fields. Each tap shows a waiting dialog where
 * needed and calls ShopService with a callback. Each callback posts back to the main thread to
 * hide the dialog and act on the response, and a successful delete is announced through
 * MessagingCenter.
 */
using QuavoRo.DTO;
using System;
using System.ComponentModel;
using QuavoRo.Helpers;
using System.IO.Compression;
using QuavoRo.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.Services;
using Microsoft.AppCenter.Crashes;
using QuavoRo.UI.Dialogs;
using QuavoRo.Network;
using Unity;
using Unity.Resolution;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouritedProductViewCell : StackLayout
    {
        /// <summary>
        /// Cached service and dialog instances. Each stays null until its property below first
        /// resolves it from Container.
        /// </summary>
        private ISessionService _sessionService;
        private IWaitingDialog _waitingDialog;
        private ShopService _shopService;
        private IUserService _userService;
        private IMessageDialog _messageDialog;

        /// <summary>
        /// Product bound to this cell. It is replaced on each non-null binding context change and
        /// read when building the view, after a delete and when opening the detail page.
        /// </summary>
        private FavouritedProductDTO _favouritedProduct;

        /// <summary>
        /// Resolves on the first get and returns the cached instance afterwards. The same lazy
        /// pattern is used by each property below.
        /// </summary>
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }

        public IWaitingDialog WaitingDialog
        {
            get
            {
                if (_waitingDialog == null)
                {
                    _waitingDialog = Container.Resolve<IWaitingDialog>();
                }

                return _waitingDialog;
            }
        }

        public ShopService ShopService
        {
            get
            {
                if (_shopService == null)
                {
                    _shopService = Container.Resolve<ShopService>();
                }

                return _shopService;
            }
        }

        public IUserService UserService
        {
            get
            {
                if (_userService == null)
                {
                    _userService = Container.Resolve<IUserService>();
                }

                return _userService;
            }
        }

        public IMessageDialog MessageDialog
        {
            get
            {
                if (_messageDialog == null)
                {
                    _messageDialog = Container.Resolve<IMessageDialog>();
                }

                return _messageDialog;
            }
        }

        public FavouritedProductViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context leaves the previously stored product and label values as they were.
            if (this.BindingContext != null)
            {
                // Direct cast, so a binding context of any other type throws InvalidCastException
                // here.
                _favouritedProduct = (FavouritedProductDTO)this.BindingContext;

                InitializeViewControls();
            }
        }

        /// <summary>
        /// Requires _favouritedProduct to be set, which OnBindingContextChanged does just before
        /// calling this.
        /// </summary>
        public void InitializeViewControls()
        {
            if (_favouritedProduct.Image != null)
            {
                // Uses the small image URL. The Uri constructor throws if SmallUrl is null or not
                // an absolute URI.
                FavouritedProductImage.Source = ImageSource.FromUri(new Uri(_favouritedProduct.Image.SmallUrl));
            }
            else
            {
                FavouritedProductImage.Source = ImageSource.FromResource(ImageResourcePath.GetImageResourcePath("default_image_icon.png"));
            }

            // The brand label is written only when a non-blank brand exists, so otherwise it keeps
            // its earlier text.
            if (!string.IsNullOrWhiteSpace(_favouritedProduct.BrandName))
            {
                BrandNameLabel.Text = _favouritedProduct.BrandName;
            }

            NameLabel.Text = _favouritedProduct.ProductName;

            PriceLabel.Text = CurrencyHelper.GetFormatted(_favouritedProduct.Price);
            // Colours are hex strings from the current store theme, so SessionService.Store must
            // already be loaded when the cell binds.
            PriceLabel.TextColor = Color.FromHex(SessionService.Store.Theme.PriceColor);

            // The old price is filled in only when one is present. Without one, this method leaves
            // the label untouched.
            if (_favouritedProduct.OldPrice.HasValue)
            {
                OldPriceLabel.Text = CurrencyHelper.GetFormatted(_favouritedProduct.OldPrice.Value);
                OldPriceLabel.TextColor = Color.FromHex(SessionService.Store.Theme.OldPriceColor);
            }

            AddToCartFrame.BackgroundColor = Color.FromHex(SessionService.Store.Theme.PrimaryColor);

            // The same button is labelled as a stock alert for out-of-stock products, and
            // OnAddToCartTapped uses the same test to choose its action.
            if (_favouritedProduct.IsOutOfStock == true)
            {
                AddToCartLabel.Text = UI.Lang.Get(UI.LangKey.STOCK_ALERT_BUTTON);
            }
            else
            {
                AddToCartLabel.Text = UI.Lang.Get(UI.LangKey.ADD_TO_CART_ACTION);
            }
        }

        public void OnDeleteTapped(object sender, EventArgs e)
        {
            // The product is read from the tapped StackLayout's binding context rather than from
            // _favouritedProduct.
            FavouritedProductDTO favouritedProduct = (sender as StackLayout).BindingContext as FavouritedProductDTO;

            // The dialog stays visible until HandleDeleteFavouritedProductCompleted hides it.
            this.WaitingDialog.Show(this.Parent, UI.Lang.Get(UI.LangKey.PROCESSING));

            this.ShopService.DeleteFavouritedProduct(SessionService.Store.ID, favouritedProduct.ExternalID, HandleDeleteFavouritedProductCompleted);
        }

        private void HandleDeleteFavouritedProductCompleted(RestResponse<BaseResponse> response)
        {
            // Posts the UI work to the main thread, so the dialog and messaging calls run there
            // whatever thread the callback arrives on.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.WaitingDialog.Hide();

                // Success requires a completed request, a response body and ErrorCode 0. Any other
                // outcome, including one where Data is null, goes to ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // Subscribers to "deleteFavouritedProduct" receive this cell as sender and the
                    // product's ExternalID as the argument.
                    MessagingCenter.Send(this, "deleteFavouritedProduct", _favouritedProduct.ExternalID);
                }
                else
                {
                    this.ShopService.ShowErrorMessage(response.Data);
                }
            });
        }

        public void OnAddToCartTapped(object sender, EventArgs e)
        {
            FavouritedProductDTO favouritedProduct = (sender as Frame).BindingContext as FavouritedProductDTO;

            // Out-of-stock products request a stock alert instead of being added to the cart. No
            // waiting dialog is shown on this path.
            if (favouritedProduct.IsOutOfStock == true)
            {
                this.ShopService.StockAlert(_sessionService.Store.ID, favouritedProduct.ExternalProductID, HandleStockAlertCompleted);
                return;
            }
            
            // When AddToCart is true, DefaultQuantity of the product is added straight to the
            // delivery cart. Otherwise the product detail page is opened.
            if (favouritedProduct.AddToCart == true)
            {
                this.WaitingDialog.Show(this.Parent, UI.Lang.Get(UI.LangKey.PROCESSING));

                ShopService.AddToCart(SessionService.Store.ID, StoreType.Delivery, favouritedProduct.ExternalProductID, favouritedProduct.DefaultQuantity, null, HandleAddToCartCompleted);
            }
            else
            {
                // Container builds the page with constructor parameters overridden by name, so
                // these names must match the ProductDetailPage constructor's parameters.
                ProductDetailPage productDetailPage = Container.Resolve<ProductDetailPage>(
                    new ParameterOverride("productID", _favouritedProduct.ProductID),
                    new ParameterOverride("productName", _favouritedProduct.ProductName),
                    new ParameterOverride("favouritedProduct", _favouritedProduct));

                // PushAsync is not awaited, so the handler returns before navigation finishes.
                Navigation.PushAsync(productDetailPage);
            }
        }

        private void HandleStockAlertCompleted(RestResponse<BaseResponse> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // On success the server's own message is shown in an information dialog.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    MessageDialog.Show(UI.Lang.Get(UI.LangKey.INFORMATION), response.Data.Message, UI.Lang.Get(UI.LangKey.OK));
                }
                else
                {
                    ShopService.ShowErrorMessage(response.Data);
                }
            });
        }

        private void HandleAddToCartCompleted(RestResponse<CartResponse> response)
        {
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                this.WaitingDialog.Hide();

                // Same success test as the other callbacks. The cart text is updated on both
                // branches.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    var cartService = Container.Resolve<CartService>();

                    // On success the cart text shows the returned item count, and the returned
                    // cart token is stored on UserService.
                    cartService.UpdateCartText(response.Data.CartItemCount.ToString());

                    UserService.CartToken = response.Data.CartToken;
                }
                else
                {
                    var cartService = Container.Resolve<CartService>();

                    // On failure null is passed to UpdateCartText before the error message is
                    // shown.
                    cartService.UpdateCartText(null);

                    this._shopService.ShowErrorMessage(response.Data);
                }
            });
        }
    }
}
