/*
 * Builds the data template for product images. Each item binds an Image to the item's LargeUrl,
 * sends single taps to OnImageNameTapped, and sits in a borderless, unpadded Frame inside a
 * PinchToZoomContainer. DefaultImage supplies a LargeUrl for binding.
 */
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Plugin.Share;
using Plugin.Share.Abstractions;
using QuavoRo.Services;
using QuavoRo.UI.Extensions;
using Xamarin.Forms;

namespace QuavoRo
{
    public partial class ProductDetailPage : ContentPage
    {
        public class DefaultImage
        {
            public ImageSource LargeUrl { get; set; }
        }

        private DataTemplate CreateProductImageTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new Image
                {
                    Aspect = Aspect.AspectFit
                };
                // The path is matched by name at run time, so bound items such as DefaultImage
                // must expose LargeUrl; renaming it breaks the binding without a compile error.
                image.SetBinding(Image.SourceProperty, "LargeUrl");

                var imageTapGesture = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                // The factory runs once per created view, so each image gets its own recognizer.
                imageTapGesture.Tapped += OnImageNameTapped;
                image.GestureRecognizers.Add(imageTapGesture);

                var imageFrame = new Frame
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 0,
                    HasShadow = false,
                    Content = image
                };

                // The frame and image are zoomed together as one unit.
                return new PinchToZoomContainer
                {
                    Content = imageFrame
                };
            });
        }
    }
}
