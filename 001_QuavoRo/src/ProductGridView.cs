/*
 * Renders one product as a Xamarin.Forms grid cell and lets the user add it to the cart from the
 * list. When a binding context arrives, it is cached as the product and InitializeViewControls
 * fills the image, stock, discount, brand, price, VAT and add-to-cart controls from the product
 * plus the store's settings and theme. Services come from Container the first time each property
 * is read. Tapping add-to-cart either opens the detail page or calls ShopService.AddToCart, whose
 * callback updates the cart text and token on the main thread.
 */
using System;
using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI.Dialogs;
using QuavoRo.UI;
using Unity;
using Unity.Resolution;
using QuavoRo.Network;
using System.Collections.Generic;
using QuavoRo.Helpers;

using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductGridView: Xamarin.Forms.StackLayout
    {

        /// <summary>
        /// Cached after the first resolve; because the getter only checks for null, a null result
        /// would be resolved again on the next read.
        /// </summary>
        ISessionService _sessionService;
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                    _sessionService = Container.Resolve<ISessionService>();
                return _sessionService;
            }
        }

        IWaitingDialog _waitingDialog;
        public IWaitingDialog WaitingDialog
        {
            get
            {
                if (_waitingDialog == null)
                    _waitingDialog = Container.Resolve<IWaitingDialog>();
                return _waitingDialog;
            }
        }

        ShopService _shopService;
        public ShopService ShopService
        {
            get
            {
                if (_shopService == null)
                    _shopService = Container.Resolve<ShopService>();
                return _shopService;
            }
        }

        IUserService _userService;
        public IUserService UserService
        {
            get
            {
                if (_userService == null)
                    _userService = Container.Resolve<IUserService>();
                return _userService;
            }
        }

        /// <summary>
        /// Set only in OnBindingContextChanged, so InitializeViewControls and OnAddToCartTabbed
        /// both need a ProductListDTO binding context to have been assigned first.
        /// </summary>
        ProductListDTO _product;

        public ProductGridView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                // A direct cast, so a context of any other type throws InvalidCastException; a
                // null context skips the refresh and leaves the controls as they were.
                _product = (ProductListDTO)BindingContext;
                InitializeViewControls();
            }
        }

        public void InitializeViewControls()
        {
            var minDiscountPercentageLimit = 1;
            //Image
            if (_product.Image != null)
            {
                ProductImage.Source = Xamarin.Forms.ImageSource.FromUri(new Uri(_product.Image.SmallUrl));
            }
            else
            {
                ProductImage.Source = Xamarin.Forms.ImageSource.FromResource(ImageResourcePath.GetImageResourcePath("default_image_icon.png"));
            }
            //Out of stock label
            if (_product.IsOutOfStock && SessionService.Store.Settings.ShowOutStockProductLabel)
            {
                // Opacity rather than IsVisible keeps the frame's space in the layout whether or
                // not the label shows.
                OutOfStockFrame.Opacity = 1;
                OutOfStockLabel.Text = Lang.Get(LangKey.SOLD_OUT);
            }
            else
            {
                OutOfStockFrame.Opacity = 0;
            }
            // Discount Percentage Label
            if (_product.OldPrice != null)
            {
                // The badge needs both the store setting and an OldPrice above 1, which also keeps
                // the divisor below from being zero.
                if (SessionService.Store.Settings.ShowDiscountPercentage && _product.OldPrice > minDiscountPercentageLimit)
                {
                    DiscountFrame.BackgroundColor = Xamarin.Forms.Color.FromHex(SessionService.Store.Theme.PrimaryColor);
                    DiscountFrame.IsVisible = true;
                    // Example: OldPrice 80 and Price 60 give (20 / 80) * 100 = 25, shown as "%25";
                    // a half such as 12.5 rounds away from zero to 13.
                    DiscountLabel.Text = string.Format("%{0}", Math.Round(decimal.Divide(_product.OldPrice.Value - _product.Price, _product.OldPrice.Value) * 100, 0, MidpointRounding.AwayFromZero));
                }
                else
                {
                    DiscountFrame.IsVisible = false;
                }
                // Crossed Out Old Price
                OldPriceLabel.Opacity = 1;
                OldPriceLabel.Text = CurrencyHelper.GetFormatted(_product.OldPrice.Value);
                OldPriceLabel.TextColor = Xamarin.Forms.Color.FromHex(SessionService.Store.Theme.OldPriceColor);
            }
            else
            {
                DiscountFrame.IsVisible = false;
                OldPriceLabel.Opacity = 0;
            }
            //BrandLabel
            if (_product.Brand != null && SessionService.Store.Settings.ShowBrand)
            {
                BrandLabel.Text = _product.Brand.Name;
            }
            else
            {
                BrandLabel.Text = string.Empty;
            }
            //NameLabel
            NameLabel.Text = _product.Name;
            // PriceLabel
            PriceLabel.Text = CurrencyHelper.GetFormatted(_product.Price);
            // VAT
            if (!SessionService.Store.TaxIncluded)
            {
                // There is no else branch, so when tax is included the label keeps whatever text
                // it already had.
                VatLabel.Text = Lang.Get(LangKey.PLUS_VAT);
            }
            //AddToCart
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
                // A base height of 285 plus 55 for the add-to-cart row; when the setting is off,
                // none of these sizes are changed.
                MainStackLayout.HeightRequest = 285 + 55;
                ProductMainFrame.HeightRequest = 285 + 55;
                AddToCartFrame.BackgroundColor = Xamarin.Forms.Color.FromHex(SessionService.Store.Theme.PrimaryColor);
                AddToCartGridRow.Height = 55;
                AddToCartLayout.HeightRequest = 55;
            }
        }
        public void OnAddToCartTabbed(object sender, EventArgs e)
        {
            // Products with variants or no stock go to the detail page, with the product ID passed
            // to its productID constructor parameter.
            if (_product.HasVariant || _product.IsOutOfStock)
            {
                var page = Container.Resolve<ProductDetailPage>(new ParameterOverride("productID", _product.ID));
                Navigation.PushAsync(page);
            }
            else
            {
                var customFields = new List<CartCustomFieldValueDTO>();
                WaitingDialog.Show(Parent, Lang.Get(LangKey.PROCESSING));
                // Reads the _sessionService field directly, which is filled because
                // InitializeViewControls always reads SessionService for the TaxIncluded check.
                // The quantity comes from StockSetting.Default and the custom field list is empty.
                ShopService.AddToCart(_sessionService.Store.ID, StoreType.Regular, _product.ExternalID, _product.StockSetting.Default, customFields, HandleAddToCartCompleted);
            }
        }
        private void HandleAddToCartCompleted(RestResponse<CartResponse> response)
        {
            // The callback can arrive off the UI thread, so hiding the dialog and updating the
            // cart are moved onto the main thread.
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                WaitingDialog.Hide();
                // Success needs a completed transport, a non-null body and ErrorCode 0. In any
                // other case the cart text is reset with null and the error is shown from
                // response.Data, which may itself be null.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    Container.Resolve<CartService>().UpdateCartText(response.Data.CartItemCount.ToString());
                    // Keeps the cart token returned with this response on the user service.
                    UserService.CartToken = response.Data.CartToken;
                }
                else
                {
                    Container.Resolve<CartService>().UpdateCartText(null);
                    ShopService.ShowErrorMessage(response.Data);
                }
            });
        }
    }
}
