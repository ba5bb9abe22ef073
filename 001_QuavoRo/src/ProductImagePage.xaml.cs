/*
 * Shows a product's images in a full-screen modal gallery. The constructor stores the given list
 * and resolves the session service, then sets up the controls: it binds the list to the image view
 * and colors the indicator from the store theme. Tapping the close icon dismisses the modal.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.Generic;
using QuavoRo.Services;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo
{
    public partial class ProductImagePage : ContentPage
    {
        ISessionService _sessionService;
        List<ProductImageDTO> _productImageList;

        public ProductImagePage(List<ProductImageDTO> productImageList)
        {
            InitializeComponent();
            // Must be resolved before ViewDidLoad, because InitializeViewControls reads the store
            // theme through it.
            _sessionService = Container.Resolve<ISessionService>();


            _productImageList = productImageList;

            ViewDidLoad();
        }

        public void ViewDidLoad()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            // This text substitution turns black (000000) in the SVG source to white.
            PreviousPageButton.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string>() { { "000000", "FFFFFF" } };
            PreviousPageButton.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("cancel_icon.svg"));
            ImageListIndicator.SelectedIndicatorColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            ProductImagesListView.ItemsSource = _productImageList;
        }

        public void OnPreviousPageTapped(object sender, EventArgs e)
        {
            // This only works if the page was pushed modally. The returned task is not awaited.
            Navigation.PopModalAsync();
        }
    }
}
