/*
 * Shows one product as a fixed-width tile in a horizontal list and lets the user add it to the
 * cart. When the binding context is set to a ProductListDTO, the tile fills its image, sold-out
 * badge, discount badge, prices, brand, VAT note and optional add-to-cart row from the product and
 * from the store settings and theme held by the session service. A tap on the add-to-cart row
 * either opens the product detail page or shows a waiting dialog and calls ShopService.AddToCart.
 * That call's callback hides the dialog on the main thread and updates the cart text and cart
 * token. Services come from Container on first access and are cached in fields.
 */
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using System.Collections.Generic;
using QuavoRo.DTO;
using Unity.Resolution;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalProductGridView : StackLayout
    {
        ISessionService _sessionService;
        /// <summary>
        /// Resolved from Container on first read and cached, so later reads return the same
        /// instance.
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

        IWaitingDialog _waitingDialog;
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

        ShopService _shopService;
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

        IUserService _userService;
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

        private ProductListDTO _product;

        public HorizontalProductGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs whenever the binding context is replaced, so a reused tile redraws for the new
        /// product. A null context is ignored, and a context of any other type makes the cast
        /// throw.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext != null)
            {
                _product = (ProductListDTO)this.BindingContext;
                InitializeViewControls();
            }
        }

        /// <summary>
        /// Needs _product to be set first, which OnBindingContextChanged does before calling it.
        /// </summary>
        public void InitializeViewControls()
        {
            // Compared against the old price itself, not the discount, so the badge needs an old
            // price above 1.
            int DISCOUNT_MIN_FOR_LABEL = 1;

            this.MainStackLayout.WidthRequest = SessionService.HorizontalProductWidth;

            if (_product.Image != null)
            {
                // The Uri constructor throws if SmallUrl is null or not a valid absolute URI.
                this.ProductImage.Source = ImageSource.FromUri(new Uri((_product.Image.SmallUrl)));
            }
            else
            {
                this.ProductImage.Source = ImageSource.FromResource(ImageResourcePath.GetImageResourcePath("default_image_icon.png"));
            }

            if (_product.IsOutOfStock && SessionService.Store.Settings.ShowOutStockProductLabel)
            {
                // Opacity rather than IsVisible, so the frame keeps its space in the layout either
                // way.
                this.OutOfStockFrame.Opacity = 1;
                this.OutOfStockLabel.Text = QuavoRo.UI.Lang.Get(LangKey.SOLD_OUT);
            }
            else
            {
                this.OutOfStockFrame.Opacity = 0;
            }

            if (_product.OldPrice.HasValue)
            {
                if (SessionService.Store.Settings.ShowDiscountPercentage && _product.OldPrice > DISCOUNT_MIN_FOR_LABEL)
                {
                    this.DiscountFrame.BackgroundColor = Color.FromHex(SessionService.Store.Theme.PrimaryColor);
                    this.DiscountFrame.IsVisible = true;
                    // Discount in whole percent, rounded half away from zero and prefixed with
                    // "%": old price 200 and price 150 give 50 / 200 * 100 = 25, shown as "%25". A
                    // price above the old price gives a negative value.
                    this.DiscountLabel.Text = string.Format("%{0}", Math.Round(Decimal.Divide((_product.OldPrice.Value - _product.Price), _product.OldPrice.Value) * 100, 0, MidpointRounding.AwayFromZero));
                }
                else
                {
                    this.DiscountFrame.IsVisible = false;
                }

                this.OldPriceLabel.Opacity = 1;
                this.OldPriceLabel.Text = Helpers.CurrencyHelper.GetFormatted(_product.OldPrice.Value);
                this.OldPriceLabel.TextColor = Color.FromHex(this.SessionService.Store.Theme.OldPriceColor);
            }
            else
            {
                this.DiscountFrame.IsVisible = false;
                // Opacity 0 keeps the old price row's height, so tiles with and without an old
                // price stay the same size.
                this.OldPriceLabel.Opacity = 0;
            }

            if (_product.Brand != null && SessionService.Store.Settings.ShowBrand)
            {
                this.BrandLabel.Text = _product.Brand.Name;
            }
            else
            {
                this.BrandLabel.Text = string.Empty;
            }

            this.NameLabel.Text = _product.Name;
            this.PriceLabel.Text = Helpers.CurrencyHelper.GetFormatted(_product.Price);

            // When tax is included the label is not set here, so it keeps whatever text it already
            // had.
            if (SessionService.Store.TaxIncluded == false)
            {
                this.VatLabel.Text = QuavoRo.UI.Lang.Get(LangKey.PLUS_VAT);
            }

            // When this setting is off, the heights stay at their XAML values and the add-to-cart
            // row is not set up.
            if (SessionService.Store.Settings.ShowAddToCartInProductList)
            {
                if (_product.IsOutOfStock)
                {
                    // Sold-out products get a review label, because a tap on them opens the detail
                    // page instead of adding to the cart.
                    this.AddToCartLabel.Text = QuavoRo.UI.Lang.Get(LangKey.REVIEW);
                }
                else
                {
                    this.AddToCartLabel.Text = QuavoRo.UI.Lang.Get(LangKey.ADD_TO_CART_ACTION);
                }

                this.MainStackLayout.HeightRequest = 340;
                this.ProductMainFrame.HeightRequest = 340;

                this.AddToCartFrame.BackgroundColor = Color.FromHex(SessionService.Store.Theme.PrimaryColor);
                AddToCartGridRow.Height = 55;
                this.AddToCartLayout.HeightRequest = 55;
            }
        }

        /// <summary>
        /// Products with variants or no stock cannot be added straight from the list, so they open
        /// the detail page for their ID.
        /// </summary>
        public void OnAddToCartTabbed(System.Object sender, System.EventArgs e)
        {
            if (_product.HasVariant == true || _product.IsOutOfStock)
            {
                ProductDetailPage page = Container.Resolve<ProductDetailPage>(new ParameterOverride("productID", _product.ID));
                Navigation.PushAsync(page);
            }
            else
            {
                List<CartCustomFieldValueDTO> customFields = new List<CartCustomFieldValueDTO>();
                WaitingDialog.Show(this.Parent, QuavoRo.UI.Lang.Get(LangKey.PROCESSING));
                // Adds the product's default stock quantity with no custom field values. The
                // result arrives later through HandleAddToCartCompleted.
                ShopService.AddToCart(_sessionService.Store.ID, StoreType.Ecommerce, _product.ExternalID, _product.StockSetting.Default, customFields, this.HandleAddToCartCompleted);
            }
        }

        private void HandleAddToCartCompleted(Network.RestResponse<CartResponse> response)
        {
            // The callback may run off the UI thread, so the dialog and label updates are moved to
            // the main thread.
            Device.InvokeOnMainThreadAsync(() =>
            {
                this.WaitingDialog.Hide();

                // Success needs a completed request, a response body and error code 0. Any other
                // result clears the cart text and passes the response data, which may be null, to
                // ShowErrorMessage.
                if (response.ResponseStatus == QuavoRo.Network.RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    CartService cartService = Container.Resolve<CartService>();
                    cartService.UpdateCartText(response.Data.CartItemCount.ToString());
                    this.UserService.CartToken = response.Data.CartToken;
                }
                else
                {
                    CartService cartService = Container.Resolve<CartService>();
                    cartService.UpdateCartText(null);

                    ShopService.ShowErrorMessage(response.Data);
                }
            });
        }
    }
}
