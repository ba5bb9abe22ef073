/*
 * Shows slider images in a carousel with an optional indicator and, when enabled, a timer that
 * advances the slides in a loop. The constructor stores the widget data, builds the XAML, resolves
 * the session service and then applies padding, corner radius, theme color and aspect-ratio
 * sizing. Timer ticks arrive off the UI thread and are posted to the main thread before the
 * position changes. OnParentSet hooks the nearest ancestor Page's Appearing and Disappearing
 * events, which start and stop the timer. A tap navigates with the link of the image at the
 * current position.
 */
using System;
using System.Timers;

using QuavoRo.Helpers;
using QuavoRo.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo.UI.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderIndicatorWidgetContent : ContentView
    {
        #region Properties

        private ISessionService _sessionService;

        private DTO.SliderWidgetDTO _sliderWidget;
        private System.Timers.Timer _autoSlideTimer;
        private WidgetLinkNavigateHelper _navigateHelper;
        private Xamarin.Forms.Page _hostPage;
        #endregion

        public SliderIndicatorWidgetContent(DTO.SliderWidgetDTO sliderWidget)
        {
            _sliderWidget = sliderWidget;
            InitializeComponent();

            _sessionService = Container.Resolve<ISessionService>();
            _navigateHelper = new WidgetLinkNavigateHelper();

            InitializeViewControls();
        }

        #region Setting up View

        private void InitializeViewControls()
        {
            SliderIndicator.IsVisible = _sliderWidget.ShowIndicator;
            SliderIndicator.SelectedIndicatorColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            WidgetMainLayout.Padding = new Thickness(_sliderWidget.Padding, 10, _sliderWidget.Padding, 10);
            CarouselFrame.CornerRadius = (float)_sliderWidget.CornerRadius;

            MainCarouselView.SizeChanged += MainCarouselView_SizeChanged;
            MainCarouselView.ItemsSource = _sliderWidget.Images;

            // The timer is created only once, and only when there are at least two images.
            // Otherwise it stays null, so every later ?. start or stop does nothing.
            if (_sliderWidget.AutoStart && _sliderWidget.Images.Count > 1 && _autoSlideTimer is null)
            {
                _autoSlideTimer = new System.Timers.Timer(_sliderWidget.AutoDelay);

                _autoSlideTimer.Elapsed += (sender, e) =>
                {
                    // Elapsed runs on a thread-pool thread, so the carousel is only touched inside
                    // the main-thread callback.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Wraps around. With 3 images the positions run 0, 1, 2, 0 and so on.
                        if (MainCarouselView.Position == _sliderWidget.Images.Count - 1)
                        {
                            MainCarouselView.Position = 0;
                        }
                        else
                        {
                            MainCarouselView.Position = MainCarouselView.Position + 1;
                        }
                    });
                };

                _autoSlideTimer.Start();
            }
            
        }

        private void MainCarouselView_SizeChanged(object sender, EventArgs e)
        {
            // Skipping zero width avoids setting a zero height before layout has measured the
            // view.
            if (MainCarouselView.Width > 0)
            {
                // Keeps the image aspect ratio. For example, width 360 with ImagesWidth 1080 and
                // ImagesHeight 540 gives 360 / 1080 * 540 = 180.
                MainCarouselView.HeightRequest = this.MainCarouselView.Width / _sliderWidget.ImagesWidth * _sliderWidget.ImagesHeight;
            }

        }
        #endregion

        #region Triggered Events

        public void OnImageTapped(object sender, EventArgs e)
        {
            var imageWidget = _sliderWidget.Images[MainCarouselView.Position];

            if (imageWidget is not null)
            {
                // The fourth ancestor is passed as the page. The as-cast gives null if that
                // ancestor is not a Page.
                _navigateHelper.Navigate(imageWidget.WidgetLink, this.Parent.Parent.Parent.Parent as Xamarin.Forms.Page);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Unhooks the previous page first, so a reparented widget is not started or stopped by
            // an old page's events.
            if (_hostPage is not null)
            {
                _hostPage.Appearing -= HostPage_Appearing;
                _hostPage.Disappearing -= HostPage_Disappearing;
            }

            _hostPage = null;
            Element element = Parent;
            // Walks up the parent chain to the nearest Page. If no ancestor is a Page, _hostPage
            // stays null.
            while (element is not null && _hostPage is null)
            {
                _hostPage = element as Xamarin.Forms.Page;
                element = element.Parent;
            }

            if (_hostPage is not null)
            {
                _hostPage.Appearing += HostPage_Appearing;
                _hostPage.Disappearing += HostPage_Disappearing;
            }

            // The slide timer runs only while the widget is attached.
            if (Parent is null)
            {
                _autoSlideTimer?.Stop();
            }
            else
            {
                _autoSlideTimer?.Start();
            }
        }

        private void HostPage_Appearing(object sender, EventArgs e)
        {
            // Resumes sliding when the host page is shown again.
            _autoSlideTimer?.Start();
        }

        private void HostPage_Disappearing(object sender, EventArgs e)
        {
            // Pauses sliding while the host page is hidden.
            _autoSlideTimer?.Stop();
        }
        #endregion


    }
}
