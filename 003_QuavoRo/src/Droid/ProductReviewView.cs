/*
 * A button that opens the product's reviews. Whichever constructor is used, Initialize inflates
 * product_review_view into this layout, labels the button from the language table and forwards
 * taps to Screen.ShowProductReviews.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.UI;
using Object = Java.Lang.Object;

namespace QuavoRo.Droid
{
   public class ProductReviewView : LinearLayout
   {
      private Button _contentButton;
      private List<ProductReviewDTO> _productReviews;

      /// <summary>
      /// Must be assigned before the button is tapped, since the click handler calls through it.
      /// </summary>
      public ProductDetailScreen Screen {get;set;}

      #region Constructors
      public ProductReviewView(Context context)
         : base(context)
      {
         Initialize(context);
      }

      public ProductReviewView(Context context, IAttributeSet attrs)
         : base(context, attrs)
      {
         Initialize(context);
      }

      public ProductReviewView(Context context, IAttributeSet attrs,
                            int defStyle)
         : base(context, attrs, defStyle)
      {
         Initialize(context);
      }

      private void Initialize(Context context)
      {
         LayoutInflater inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
         inflater.Inflate(Resource.Layout.product_review_view, this, true);
         
         _contentButton = FindViewById<Button>(Resource.Id.ProductReviewButton);
         _contentButton.Text = Lang.Get(LangKey.PRODUCT_REVIEWS);
         _contentButton.Click += delegate(object sender, EventArgs e)
         {
            Screen.ShowProductReviews();
         };
      }
      #endregion

   }
}
