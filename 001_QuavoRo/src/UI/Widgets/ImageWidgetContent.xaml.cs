/*
 * Shows one image widget from its data: the constructor loads the XAML, keeps the data and a
 * navigation helper, then sizes the image to the screen width and loads it from its URL. A tap
 * passes the widget's link and an ancestor page to that helper.
 */
using QuavoRo.DTO;
using QuavoRo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo.UI.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageWidgetContent : ContentView
    {
        ImageWidgetDTO _widget;
        WidgetLinkNavigateHelper _navigationHelper;

        public ImageWidgetContent(ImageWidgetDTO imageWidgetDTO)
        {
            this.InitializeComponent();

            _widget = imageWidgetDTO;
            _navigationHelper = new WidgetLinkNavigateHelper();
            // Runs last, because it uses the named XAML controls and the stored widget data.
            InitializeViewControls();
        }

        void InitializeViewControls()
        {
            this.MainImageStackLayout.Padding = new Thickness(_widget.Padding, 10, _widget.Padding, 10);

            this.MainFrame.CornerRadius = (float)_widget.CornerRadius;

            /**
             * We have widget parameere Width and Height to determine how to display image.
             * We need to calcuate how Width and Height need to be displayed in actual page.
             */
            double drawImageWidth = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width / Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density - _widget.Padding * 2;
            this.MainImage.WidthRequest = drawImageWidth;
            // Keeps the widget's aspect ratio: 1080 px at density 3 is 360 units, minus padding 10
            // twice gives 340; a 400×200 widget then gets height 170.
            this.MainImage.HeightRequest = drawImageWidth / _widget.Width * _widget.Height;

            this.MainImage.Source = Xamarin.Forms.ImageSource.FromUri(new Uri(_widget.ImageUrl));
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            if(_widget.WidgetLink != null)
            {
                // The cast gives null when the fourth ancestor is not a Page.
                _navigationHelper.Navigate(_widget.WidgetLink, this.Parent.Parent.Parent.Parent as Page);
            }
        }

    }
}
