/*
 * Shows a product's review summary page: the average rating with the review count, a rating
 * control and the list of reviews, colored from the store theme. The constructor stores the
 * services and the summary, then builds the view from them, so the view setup relies on those
 * fields already being set.
 */
using System.Collections.Generic;

using FFImageLoading.Svg.Forms;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductReviewsPage : ContentPage
    {
        private ProductReviewSummaryDTO _reviewSummary;
        
        private IWaitingDialog _waitingDialog;
        private ISessionService _sessionService;
        private ShopService _shopService;

        public ProductReviewsPage(IWaitingDialog waitingDialog, ISessionService sessionService, ShopService shopService, ProductReviewSummaryDTO reviewSummary)
        {
            // Must run first so the named XAML controls exist before they are filled in.
            InitializeComponent();

            _waitingDialog = waitingDialog;
            _sessionService = sessionService;
            _shopService = shopService;
            _reviewSummary = reviewSummary;

            // Comes after the assignments because the setup reads the session theme and the review
            // summary.
            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            //Title
            Title = Lang.Get(LangKey.PRODUCT_REVIEWS);
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            // Theme colors are hex strings, parsed when the page is built.
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            //Summary Logo
            CommentImage.ReplaceStringMap = new Dictionary<string, string>
            {
                { "000000", "A1D45E" }
            };
            // The replace map set just above swaps the icon's black fill for another color when
            // this source loads.
            CommentImage.Source = SvgImageSource.FromResource(Helpers.ImageResourcePath.GetImageResourcePath("comment_icon.svg"));

            //Summary
            SummaryLabel.Text = _reviewSummary.AverageRating.GetValueOrDefault().ToString("0.0") + " - " + _reviewSummary.Count + " " + Lang.Get(LangKey.REVIEWS);
            SummaryLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            // A null average becomes 0, so the label shows 0.0 and the control draws a zero
            // rating.
            var ratingControl = new RatingControl((double)_reviewSummary.AverageRating.GetValueOrDefault());
            RatingSummaryLayout.Children.Add(ratingControl);

            //List
            ProductReviewListView.ItemsSource = _reviewSummary.Reviews;
        }
    }
}
