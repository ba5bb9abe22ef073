/*
 * Feeds a slider widget's images to a ViewPager. InstantiateItem inflates a cell for each page,
 * loads its image with Picasso and adds it to the pager, and DestroyItem removes it.
 * IsViewFromObject matches pages by identity, because the inflated layout itself serves as the
 * page key. Tapping an image follows its WidgetLink when it has one.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using Square.Picasso;

namespace QuavoRo.Droid
{
    public class SliderWidgetPagerAdapter : PagerAdapter
    {
//==============================================================================================
// PRIVATE MEMBERS
//==============================================================================================

        private Context _context;
        /// <summary>
        /// Minimum height given to every image view, which keeps each page at least this tall even
        /// before its image arrives.
        /// </summary>
        private int _calculatedHeight;
        private SliderWidgetDTO _sliderWidget;

//==============================================================================================
// CONSTRUCTOR
//==============================================================================================

        public SliderWidgetPagerAdapter(Context context, SliderWidgetDTO sliderWidget, int calculatedHeight)
        {
            _context = context;
            _calculatedHeight = calculatedHeight;
            _sliderWidget = sliderWidget;
        }

//==============================================================================================
// PUBLIC METHODS
//==============================================================================================

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            SliderWidgetImageDTO image = _sliderWidget.Images[position];
            ViewGroup layout = (ViewGroup)LayoutInflater.From(_context).Inflate(Resource.Layout.slider_widget_image_cell, container, false);

            ImageView imageView = layout.FindViewById<ImageView>(Resource.Id.SliderWidgetImageCellMainImageView);
            imageView.SetMinimumHeight(_calculatedHeight);
            // The position is kept in the Tag so the shared click handler can tell which image was
            // tapped.
            imageView.Tag = position;
            imageView.Click += ImageView_Click;

            // Picasso loads the URL in the background and sets the image when it arrives, so the
            // page is returned before its picture appears.
            Picasso.With(_context).Load(image.Url).Into(imageView);

            container.AddView(layout);
            // The returned layout is the key the pager later passes to IsViewFromObject and
            // DestroyItem.
            return layout;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            // Removes the same layout that InstantiateItem added.
            container.RemoveView((View)objectValue);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            return view == objectValue;
        }

//==============================================================================================
// PUBLIC PROPERTIES
//==============================================================================================

        public override int Count
        {
            get { return _sliderWidget.Images.Count; }
        }

//==============================================================================================
// EVENT CALL-BACKS
//==============================================================================================

        private void ImageView_Click(object sender, EventArgs e)
        {
            ImageView imageView = (ImageView)sender;
            // Reads the position back from the Tag to index the same image list used to build the
            // page.
            SliderWidgetImageDTO sliderWidgetImageDTO = _sliderWidget.Images[(int)imageView.Tag];
            // An image without a link does nothing when tapped.
            if (sliderWidgetImageDTO.WidgetLink != null)
            {
                WidgetLinkHelper.Navigate(_context, sliderWidgetImageDTO.WidgetLink);
            }
        }
    }
}
