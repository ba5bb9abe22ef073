/*
 * Sizes a product image to the screen width and the store's aspect ratio, then loads its large URL
 * each time a non-null binding context is set.
 */
using QuavoRo.DTO;
using QuavoRo.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductImageCell : ContentView
    {
        ISessionService _sessionService;

        public ProductImageCell()
        {
            InitializeComponent();
            _sessionService = Container.Resolve<ISessionService>();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                var productImage = (ProductImageDTO)BindingContext;
                // Pixels divided by density give device-independent units: 1080 at density 3 gives
                // 360.
                var width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                Image.WidthRequest = width;
                // With a ratio of 0.75, a width of 360 gives a height of 270.
                Image.HeightRequest = width * (double)_sessionService.Store.Settings.ImageAspectRatio;
                Image.Source = ImageSource.FromUri(new Uri(productImage.LargeUrl));
            }
        }
    }
}
