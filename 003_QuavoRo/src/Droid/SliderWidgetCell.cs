/*
 * Binds an image slider widget to a ViewPager with a circle page indicator, sizing the pager to
 * the widget's aspect ratio across the screen width less 16 dp. UpdateData installs a
 * SliderWidgetPagerAdapter. For auto-starting sliders with more than one image, it also starts a
 * System.Timers.Timer whose ticks advance the pager on the UI thread and wrap from the last image
 * back to the first.
 */
using Android.Views;
using Android.Widget;
using Java.Lang;
using QuavoRo.Helpers;
using QuavoRo.Services;
using System;
using System.Timers;
using Android.Graphics;
using Android.Support.V4.View;

namespace QuavoRo.Droid
{
    public class SliderWidgetCell : Java.Lang.Object
    {
        ISessionService _sessionService;

        #region Controls
        RelativeLayout _mainRelativeLayout;
        ViewPager _mainViewPager;
        ViewPagerIndicator.CirclePageIndicator _mainCirclePageIndicator;
        #endregion

        #region Fields
        DTO.SliderWidgetDTO _sliderWidget;
        Timer _autoSlideTimer;
        #endregion

        #region Services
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
        #endregion

        #region Constructors

        public View View { get; set; }

        public SliderWidgetCell(View view)
        {
            View = view;

            _mainRelativeLayout = View.FindViewById<RelativeLayout>(Resource.Id.SliderWidgetCellMainRelativeLayout);
            _mainViewPager = View.FindViewById<ViewPager>(Resource.Id.SliderWidgetCellMainViewPager);
            _mainCirclePageIndicator = View.FindViewById<ViewPagerIndicator.CirclePageIndicator>(Resource.Id.SliderWidgetCellMainCirclePageIndicator);
        }

        #endregion

        public void UpdateData(DTO.SliderWidgetDTO sliderWidget)
        {
            _sliderWidget = sliderWidget;

            // Height is the usable width divided by the Width/Height ratio. For example, a 1080 px
            // screen where 16 dp is 48 px, with a 1200x400 slider, gives (1080 - 48) / 3 = 344 px.
            int height = Convert.ToInt32((DimensionHelper.GetDeviceWidthPixel() - DimensionHelper.DpToPixel(16)) / (float)decimal.Divide(sliderWidget.Width, sliderWidget.Height));

            _mainRelativeLayout.SetMinimumHeight(height);

            RelativeLayout.LayoutParams layoutParam = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
            _mainViewPager.LayoutParameters = layoutParam;
            _mainViewPager.Adapter = new SliderWidgetPagerAdapter(View.Context, sliderWidget, height);
            // The timer is created only on the first qualifying call. A later call keeps the
            // existing timer and its interval, while ticks read the current _sliderWidget.
            if (_sliderWidget.AutoStart && _sliderWidget.Images.Count > 1)
            {
                if (_autoSlideTimer == null)
                {
                    _autoSlideTimer = new Timer();
                    _autoSlideTimer.Interval = _sliderWidget.AutoDelay;
                    _autoSlideTimer.Elapsed += OnAutoSlideTimerEvent;
                    _autoSlideTimer.Start();
                }
            }

			_mainCirclePageIndicator.SetFillColor(SessionService.Store.Theme.PrimaryColor.ConvertToColor());
			_mainCirclePageIndicator.SetPageColor(Color.Black);
            _mainCirclePageIndicator.SetStrokeColor(Color.Black);
            _mainCirclePageIndicator.SetStrokeWidth(0);
            _mainCirclePageIndicator.SetRadius(15);
            _mainCirclePageIndicator.SetViewPager(_mainViewPager);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed off the UI thread, so paging is posted through the
        /// view's Context cast to an Activity.
        /// </summary>
        private void OnAutoSlideTimerEvent(object sender, ElapsedEventArgs e)
        {
            (View.Context as Android.App.Activity).RunOnUiThread(() =>
                {
                    // With 3 images the pager moves through positions 0, 1, 2, then back to 0.
                    if (_mainViewPager.CurrentItem != _sliderWidget.Images.Count - 1)
                    {
                        _mainViewPager.SetCurrentItem(_mainViewPager.CurrentItem + 1, true);
                    }
                    else
                    {
                        _mainViewPager.SetCurrentItem(0, true);
                    }
                });
        }
    }
}
