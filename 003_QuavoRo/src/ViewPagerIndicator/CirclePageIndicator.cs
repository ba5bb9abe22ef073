/*
 * Tracks the current page of a ViewPager and holds the fill, page and stroke colours, stroke width
 * and radius for a circle indicator. The indicator registers itself as the pager's page-change
 * listener, updates CurrentPage when a page is selected, and forwards all three pager events to
 * one optional outside listener. SetViewPager must run before SetCurrentItem or
 * NotifyDataSetChanged, because both read the stored pager.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Views;

namespace ViewPagerIndicator
{
    /// <summary>
    /// One circle per page of a view pager, the current page's circle filled.
    /// </summary>
    public class CirclePageIndicator : View, PageIndicator
    {
        private ViewPager _viewPager;
        /// <summary>
        /// The outside listener gets each page event after this indicator has handled it. Null
        /// means there is none, and setting a new one replaces the old.
        /// </summary>
        private ViewPager.IOnPageChangeListener _listener;

        public CirclePageIndicator(Context context) : base(context)
        {
        }

        public CirclePageIndicator(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CurrentPage { get; private set; }

        public Color FillColor { get; private set; }

        public Color PageColor { get; private set; }

        public Color StrokeColor { get; private set; }

        public float StrokeWidth { get; private set; }

        public float Radius { get; private set; }

        public void SetFillColor(Color fillColor)
        {
            FillColor = fillColor;
        }

        public void SetPageColor(Color pageColor)
        {
            PageColor = pageColor;
        }

        public void SetStrokeColor(Color strokeColor)
        {
            StrokeColor = strokeColor;
        }

        public void SetStrokeWidth(float strokeWidth)
        {
            StrokeWidth = strokeWidth;
        }

        public void SetRadius(float radius)
        {
            Radius = radius;
        }

        public void SetViewPager(ViewPager view)
        {
            // Registers only when the pager differs from the stored one, so a repeat call with the
            // same pager does not add this indicator as a listener a second time.
            if (_viewPager != view)
            {
                _viewPager = view;
                _viewPager.AddOnPageChangeListener(this);
            }
            // This sits outside the check, so even a repeat call with the same pager picks up the
            // pager's current page.
            CurrentPage = view.CurrentItem;
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        public void SetCurrentItem(int item)
        {
            // False jumps straight to the page with no smooth scroll. CurrentPage is set here
            // directly rather than waiting for OnPageSelected.
            _viewPager.SetCurrentItem(item, false);
            CurrentPage = item;
        }

        public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            _listener = listener;
        }

        public void NotifyDataSetChanged()
        {
            CurrentPage = _viewPager.CurrentItem;
        }

        public void OnPageScrollStateChanged(int state)
        {
            if (_listener != null)
                _listener.OnPageScrollStateChanged(state);
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            if (_listener != null)
                _listener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageSelected(int position)
        {
            // CurrentPage is set before forwarding, so the outside listener already sees the
            // indicator on the new page.
            CurrentPage = position;
            if (_listener != null)
                _listener.OnPageSelected(position);
        }
    }
}
