/*
 * Shows one slider image in a rounded frame, sized and padded by the values given to the
 * constructor, and navigates to the image's widget link when it is tapped. The first and last
 * flags pick which spacer layouts are visible around the image.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericSliderViewCell : StackLayout
    {
        private WidgetLinkNavigateHelper _navigateHelper;
        private SliderWidgetImageDTO _sliderWidgetImage;

        private double _width;
        private double _height;
        private int _cornerRadius;
        private int _padding;

        private bool _isFirstImage;
        private bool _isLastImage;

        public GenericSliderViewCell(SliderWidgetImageDTO sliderWidgetImage, double width, double height, int cornerRadius, int padding, bool isFirstImage, bool isLastImage)
        {
            InitializeComponent();

            _navigateHelper = new WidgetLinkNavigateHelper();

            _sliderWidgetImage = sliderWidgetImage;

            _width = width;
            _height = height;
            _cornerRadius = cornerRadius;
            _padding = padding;

            _isFirstImage = isFirstImage;
            _isLastImage = isLastImage;

            // This runs after the fields are assigned because it reads all of them.
            InitializeViewControls();
        }

        public void InitializeViewControls()
        {

            // new Uri throws if Url is null or not a well-formed absolute URI.
            SlideImage.Source = ImageSource.FromUri(new Uri(_sliderWidgetImage.Url));

            SlideImage.WidthRequest = _width;
            SlideImage.HeightRequest = _height;

            ImageFrame.CornerRadius = _cornerRadius;

            FirstImagePaddingLayout.WidthRequest = _padding;
            if (_isFirstImage)
            {
                FirstImagePaddingLayout.IsVisible = true;
            }
            else
            {
                FirstImagePaddingLayout.IsVisible = false;
            }

            LastImagePaddingLayout.WidthRequest = _padding;
            // A middle image shows the gap layout and no trailing spacer. An image that is both
            // first and last shows both edge spacers and no gap.
            if (_isLastImage)
            {
                ImageSpaceLayout.IsVisible = false;
                LastImagePaddingLayout.IsVisible = true;
            }
            else
            {
                ImageSpaceLayout.IsVisible = true;
                LastImagePaddingLayout.IsVisible = false;
            }
        }

        #region Event Handlers
        public void OnSliderImageTabbed(object sender, EventArgs e)
        {
            // This climbs exactly nine Parent levels. Because of the as cast, page is null when
            // that ancestor is not a Page.
            Page page = this.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent as Page;

            _navigateHelper.Navigate(_sliderWidgetImage.WidgetLink, page);
        }
        #endregion
    }
}
