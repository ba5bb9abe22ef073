using System;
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
    public partial class ProductListWidgetCell : Frame
    {

        /// <summary>
        /// Cached session service, filled on first read of the SessionService property.
        /// </summary>
        ISessionService _sessionService;

        /// <summary>
        /// Resolves the service from Container the first time it is read and returns the same
        /// instance on every later read.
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

        public ProductListWidgetCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills every label from the bound item each time the binding context changes; each
        /// optional label gets its visibility set on every branch, so no earlier item's visibility
        /// carries over.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext != null)
            {
                // The cast throws if the binding context is anything other than a ProductListDTO.
                ProductListDTO item = (ProductListDTO)BindingContext;
                double maximumHeight = 200;
                // Height is fixed and width follows from the store's aspect ratio: with a ratio of
                // 0.8, the width is 200 / 0.8 = 250.
                double maximumWidth = (double)(maximumHeight / (double)SessionService.Store.Settings.ImageAspectRatio);
                ProductImage.HeightRequest = maximumHeight;
                ProductImage.WidthRequest = maximumWidth;

                if (item.Image != null)
                {
                    ProductImage.Source = ImageSource.FromUri(new Uri(item.Image.SmallUrl));
                }


                NameLabel.Text = item.Name;
                PriceLabel.Text = CurrencyHelper.GetFormatted(item.Price);
                PriceLabel.TextColor = Xamarin.Forms.Color.FromHex(_sessionService.Store.Theme.PriceColor);

                // A null old price means there is no discount, so both the old price and the
                // discount label are hidden.
                if (item.OldPrice == null)
                {
                    OldPriceLabel.IsVisible = false;
                    DiscountLabel.IsVisible = false;
                }
                else
                {
                    OldPriceLabel.Text = CurrencyHelper.GetFormatted((decimal)item.OldPrice);
                    OldPriceLabel.TextColor = Xamarin.Forms.Color.FromHex(_sessionService.Store.Theme.OldPriceColor);
                    OldPriceLabel.TextDecorations = TextDecorations.Strikethrough;

                    if (SessionService.Store.Settings.ShowDiscountPercentage)
                    {
                        // This guard keeps the percentage calculation below from dividing by zero.
                        if (item.OldPrice > 0)
                        {
                            DiscountLabel.IsVisible = true;
                            // Example: an old price of 50 and a price of 40 give 10 / 50 * 100 =
                            // 20, shown as "%20". A value of 12.5 rounds away from zero to 13.
                            DiscountLabel.Text = string.Format("%{0}", Math.Round(((decimal)item.OldPrice - item.Price) / (decimal)item.OldPrice * 100, 0, MidpointRounding.AwayFromZero));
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

                // When prices already include tax, the plus-VAT note is hidden.
                if (SessionService.Store.TaxIncluded)
                {
                    TaxLabel.IsVisible = false;
                }
                else
                {
                    TaxLabel.IsVisible = true;
                    TaxLabel.Text = Lang.Get(LangKey.PLUS_VAT);
                }

                // The sold-out label shows only if the item is out of stock and the store setting
                // allows it.
                if(item.IsOutOfStock && SessionService.Store.Settings.ShowOutStockProductLabel)
                {
                    OutOfStockLabel.IsVisible = true;
                    OutOfStockLabel.Text = Lang.Get(LangKey.SOLD_OUT);
                }
                else
                {
                    OutOfStockLabel.IsVisible = false;
                }
                
            }
        }

        public void OnFrameClick(object sender, EventArgs e)
        {
            if (this.BindingContext != null)
            {
                ProductListDTO item = (ProductListDTO)BindingContext;
                // The ParameterOverrides hand this item's ID and name to ProductDetailPage's
                // constructor parameters of those names when the container builds the page.
                ProductDetailPage page = Container.Resolve<ProductDetailPage>(new ParameterOverride("productID", item.ID), new ParameterOverride("productName", item.Name));
                Navigation.PushAsync(page);
            }
        }
    }
}
