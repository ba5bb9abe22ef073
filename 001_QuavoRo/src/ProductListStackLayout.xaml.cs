/*
 * Builds one product tile for a product list from a product DTO plus the store settings and theme
 * held by the session service, and opens that product's detail page when tapped. The constructor
 * stores the DTO and width before calling InitializeViewControls, which reads both, so that order
 * must stay. The session service is resolved from Container on first use and reused afterwards.
 */
using System;
using FFImageLoading.Transformations;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductListStackLayout
    {
        private ISessionService _sessionService;
        /// <summary>
        /// Lazily resolved on first access and cached in _sessionService, so later reads return the
        /// same instance.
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

        private ProductListDTO _productList;
        private double _imageWidth;

        public ProductListStackLayout(ProductListDTO productList, double imageWidth)
        {
            InitializeComponent();
            _productList = productList;
            _imageWidth = imageWidth;
            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            var product = _productList;
            // With no image, no source is assigned here and the image view keeps whatever the XAML
            // gives it.
            if (product.Image != null)
            {
                ProductImage.Source = ImageSource.FromUri(new Uri(product.Image.SmallUrl));
            }
            MainLayout.WidthRequest = _imageWidth;
            // Height follows the tile width times the store's aspect ratio, e.g. width 150 and
            // ratio 1.5 give 225.
            ProductImage.HeightRequest = _imageWidth * (double)SessionService.Store.Settings.ImageAspectRatio;

            NameLabel.Text = product.Name;

            PriceLabel.Text = CurrencyHelper.GetFormatted(product.Price);
            PriceLabel.TextColor = Color.FromHex(SessionService.Store.Theme.PriceColor);

            // Without an old price, neither the struck-through price nor the discount is shown.
            if (product.OldPrice == null)
            {
                OldPriceLabel.IsVisible = false;
                DiscountLabel.IsVisible = false;
            }
            else
            {
                OldPriceLabel.Text = CurrencyHelper.GetFormatted((decimal)product.OldPrice);
                OldPriceLabel.TextColor = Color.FromHex(SessionService.Store.Theme.OldPriceColor);
                OldPriceLabel.TextDecorations = TextDecorations.Strikethrough;

                // iskonto oranı
                if (SessionService.Store.Settings.ShowDiscountPercentage)
                {
                    // The positive check keeps the division below from dividing by zero.
                    if ((product.OldPrice > 0) && (product.OldPrice != null))
                    {
                        DiscountLabel.IsVisible = true;
                        // Discount is the drop relative to the old price, rounded to a whole
                        // percent, e.g. old 200 and price 150 give 25, shown as "%25"; 0.5 rounds
                        // up.
                        DiscountLabel.Text = $"%{Math.Round(((decimal)product.OldPrice - product.Price) / (decimal)product.OldPrice * 100, 0, MidpointRounding.AwayFromZero)}";
                    }
                    else
                    {
                        DiscountLabel.IsVisible = false;
                    }
                }
                else
                {
                    DiscountLabel.IsVisible = false;
                }
            }

            // The "plus VAT" note appears only when store prices exclude tax.
            if (SessionService.Store.TaxIncluded)
            {
                TaxLabel.IsVisible = false;
            }
            else
            {
                TaxLabel.IsVisible = true;
                TaxLabel.Text = Lang.Get(LangKey.PLUS_VAT);
            }

            // Sold-out items show the label only if the store setting enables it.
            if (product.IsOutOfStock)
            {
                if (SessionService.Store.Settings.ShowOutStockProductLabel)
                {
                    OutOfStockLabel.IsVisible = true;
                    OutOfStockLabel.Text = Lang.Get(LangKey.SOLD_OUT);
                }
                else
                {
                    OutOfStockLabel.IsVisible = false;
                }
            }
            else
            {
                OutOfStockLabel.IsVisible = false;
            }
        }

        public void OnTappedProduct(object sender, EventArgs e)
        {
            if (_productList != null)
            {
                // Override names must match the detail page's constructor parameter names for the
                // ID and name to be passed in.
                var productDetailPage = Container.Resolve<ProductDetailPage>(
                    new ParameterOverride("productID", _productList.ID),
                    new ParameterOverride("productName", _productList.Name)
                );

                Navigation.PushAsync(productDetailPage);
            }
        }
    }
}
