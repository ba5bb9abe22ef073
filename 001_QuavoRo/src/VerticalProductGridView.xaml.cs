/*
 * Shows one product cell in a vertical grid, built from the ProductListDTO set as its binding
 * context, and lets the user add that product to the cart. Each time the binding context changes
 * to a non-null value, the control casts it and fills the image, stock, discount, brand, price and
 * add-to-cart controls from the store settings and theme held by the session service. Services are
 * resolved from Container on first access and then cached in their fields. A tap on add-to-cart
 * either opens the product detail page, or shows a waiting dialog and calls the shop service,
 * whose callback updates the cart text on the main thread.
 */
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerticalProductGridView : StackLayout
    {
        #region Properties
        /// <summary>
        /// Each service property below resolves from Container only while its field is null, so
        /// later reads return the same instance.
        /// </summary>
        private ISessionService _sessionService;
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

        private UI.Dialogs.IWaitingDialog _waitingDialog;
        public UI.Dialogs.IWaitingDialog WaitingDialog
        {
            get
            {
                if (_waitingDialog == null)
                {
                    _waitingDialog = Container.Resolve<UI.Dialogs.IWaitingDialog>();
                }
                return _waitingDialog;
            }
        }

        private ShopService _shopService;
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

        private IUserService _userService;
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

        /// <summary>
        /// Set only in OnBindingContextChanged, and read by both InitializeViewControls and
        /// OnAddToCartTabbed.
        /// </summary>
        private ProductListDTO _product;
        #endregion

        public VerticalProductGridView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context leaves the previous product and control values as they were.
            if (BindingContext != null)
            {
                // A direct cast, so a context of any other type throws InvalidCastException.
                _product = (ProductListDTO)BindingContext;
                InitializeViewControls();
            }
        }

        #region Initialize Controls

        public void InitializeViewControls()
        {
            // The discount badge needs an old price above 1, so an old price of exactly 1 still
            // shows the old-price label but no badge.
            int minimumOldPriceToDisplay = 1;

            if (_product.Image != null)
            {
                // new Uri throws if SmallUrl is null or is not an absolute URI.
                ProductImage.Source = ImageSource.FromUri(new Uri(_product.Image.SmallUrl));
            }
            else
            {
                ProductImage.Source = ImageSource.FromResource(ImageResourcePath.GetImageResourcePath("default_image_icon.png"));
            }

            /* OUT OF STOCK */
            if (_product.IsOutOfStock && SessionService.Store.Settings.ShowOutStockProductLabel)
            {
                // Opacity is used instead of IsVisible so the frame keeps its place in the layout.
                OutOfStockFrame.Opacity = 1;
                OutOfStockLabel.Text = Lang.Get(LangKey.SOLD_OUT);
            }
            else
            {
                OutOfStockFrame.Opacity = 0;
            }

            /* DISCOUNT */
            if (_product.OldPrice != null)
            {
                if (SessionService.Store.Settings.ShowDiscountPercentage && _product.OldPrice > minimumOldPriceToDisplay)
                {
                    DiscountFrame.BackgroundColor = Color.FromHex(SessionService.Store.Theme.PrimaryColor);
                    DiscountFrame.IsVisible = true;
                    // For example, an old price of 200 and a price of 150 give 50 / 200 * 100 =
                    // 25, shown as "%25". A result of 12.5 rounds away from zero to 13.
                    DiscountLabel.Text = "%" + Math.Round(Decimal.Divide(_product.OldPrice.Value - _product.Price, _product.OldPrice.Value) * 100, 0, MidpointRounding.AwayFromZero);
                }
                else
                {
                    DiscountFrame.IsVisible = false;
                }
                // The old price label is shown whenever OldPrice has a value, even when the badge
                // is hidden.
                OldPriceLabel.Opacity = 1;
                OldPriceLabel.Text = CurrencyHelper.GetFormatted(_product.OldPrice.Value);
                OldPriceLabel.TextColor = Color.FromHex(SessionService.Store.Theme.OldPriceColor);
            }
            else
            {
                DiscountFrame.IsVisible = false;
                OldPriceLabel.Opacity = 0;
            }

            /* BRAND */
            if (_product.Brand != null && SessionService.Store.Settings.ShowBrand)
            {
                BrandLabel.Text = _product.Brand.Name;
            }
            else
            {
                BrandLabel.Text = string.Empty;
            }

            /* NAME */
            NameLabel.Text = _product.Name;

            /* PRICE */
            PriceLabel.Text = CurrencyHelper.GetFormatted(_product.Price);
            // VatLabel is only written here when tax is not included. Otherwise it keeps its XAML
            // value.
            if (!SessionService.Store.TaxIncluded)
            {
                VatLabel.Text = Lang.Get(LangKey.PLUS_VAT);
            }

            if (SessionService.Store.Settings.ShowAddToCartInProductList)
            {
                if (_product.IsOutOfStock)
                {
                    AddToCartLabel.Text = Lang.Get(LangKey.REVIEW);
                }
                else
                {
                    AddToCartLabel.Text = Lang.Get(LangKey.ADD_TO_CART_ACTION);
                }
                // The taller cell and the 55-unit row make room for the button. Without this
                // setting the heights stay as set in XAML.
                MainStackLayout.HeightRequest = 340;
                ProductMainFrame.HeightRequest = 340;
                AddToCartFrame.BackgroundColor = Color.FromHex(SessionService.Store.Theme.PrimaryColor);

                AddToCartGridRow.Height = 55;
                AddToCartLayout.HeightRequest = 55;
            }
        }
        #endregion

        public void OnAddToCartTabbed(object sender, EventArgs e)
        {
            // Products with variants, and products out of stock (whose label reads REVIEW), open
            // the detail page instead of being added directly.
            if (_product.HasVariant || _product.IsOutOfStock)
            {
                // ParameterOverride passes the product ID to the constructor parameter named
                // productID.
                var productPage = Container.Resolve<ProductDetailPage>(new ParameterOverride("productID", _product.ID));
                Navigation.PushAsync(productPage);
                return;
            }

            var customFields = new List<CartCustomFieldValueDTO>();
            // The dialog is hosted on the eighth ancestor, so this depends on the control's exact
            // depth in the visual tree.
            WaitingDialog.Show(Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent, Lang.Get(LangKey.PROCESSING));

            // Adds StockSetting.Default as the quantity, with an empty custom field list.
            ShopService.AddToCart(_sessionService.Store.ID, StoreType.Apparel, _product.ExternalID, _product.StockSetting.Default, customFields, HandleAddToCartCompleted);
        }
        void HandleAddToCartCompleted(RestResponse<CartResponse> response)
        {
            // The callback may run off the UI thread, so the dialog and cart updates are
            // marshalled to the main thread.
            Device.InvokeOnMainThreadAsync(() =>
            {
                WaitingDialog.Hide();
                // Success needs all three conditions: a completed request, non-null data and
                // ErrorCode 0.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    Container.Resolve<CartService>().UpdateCartText(response.Data.CartItemCount.ToString(CultureInfo.InvariantCulture));
                    UserService.CartToken = response.Data.CartToken;
                }
                else
                {
                    // On any failure the cart text gets null, and response.Data, which may itself
                    // be null, goes to the error display.
                    Container.Resolve<CartService>().UpdateCartText(null);
                    ShopService.ShowErrorMessage(response.Data);
                }
            });
            
        }
    }
}
