/*
 * Shows the screen that confirms a completed checkout. The constructor builds the XAML controls,
 * stores the session service, then fills the labels with localized text and the store theme's
 * primary color. Both the OK tap and the hardware back button switch the shared tabbed page to its
 * third tab and then its first, then run the base back-button handling.
 */
using QuavoRo.Services;
using QuavoRo.UI;
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using QuavoRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutCompletedPage : ContentPage
    {
        private ISessionService _sessionService;

        public CheckoutCompletedPage(ISessionService sessionService)
        {
            InitializeComponent();

            _sessionService = sessionService;

            // This must run after the field is set, because it reads _sessionService.Store for the
            // theme color.
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            // The SVG text 000000 is replaced with A1D45E when the image loads, so this map is set
            // before Source.
            SuccessIconImage.ReplaceStringMap = new Dictionary<string, string> { { "000000", "A1D45E" } };
            SuccessIconImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("success_icon.svg"), null, 0, 0, true);

            OrderCongratsLabel.Text = Lang.Get(LangKey.CONGRATS);
            OrderCongratsLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            OrderSuccessLabel.Text = Lang.Get(LangKey.TRANSACTIONS_SUCCESSFUL);
            OrderSuccessInfoLabel.Text = Lang.Get(LangKey.ORDER_SENT);

            OkFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            OkLabel.Text = Lang.Get(LangKey.OK).ToUpper();
        }

        public void OnOkFrameTapped(object sender, EventArgs e)
        {
            // Selecting index 2 and then 0 causes two page changes, and Children needs at least
            // three pages or the indexer throws.
            MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[2];
            MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[0];

            // Calling base directly skips this class's override, so the tab switch is not
            // repeated.
            base.OnBackButtonPressed();
        }

        protected override bool OnBackButtonPressed()
        {
            MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[2];
            MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[0];

            return base.OnBackButtonPressed();
        }
    }
}
