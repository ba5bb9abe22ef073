/*
 * Adapts a list of ProductReviewDTO items to a list view, with one product_review_list_cell per
 * review filled through ProductReviewCell. It handles no row selection; it only counts and draws
 * the reviews.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.UI;
using QuavoRo.DTO;
using QuavoRo.UI.Dialogs;
using Environment = System.Environment;

namespace QuavoRo.Droid
{   
   public class ProductReviewListAdapter : BaseAdapter
   {
      private Activity _activity;
      private List<ProductReviewDTO> _reviews;
      public ProductReviewListAdapter(Activity activity, List<ProductReviewDTO> reviews) : base(activity)
      {
         this._activity = activity;
         this._reviews = reviews;
      }

      #region implemented abstract members of BaseAdapter
      public override int Count 
      { 
         get { return this._reviews.Count; }
      }
      
      /// <summary>
      /// Returns the position itself, wrapped as a Java object, rather than the review.
      /// </summary>
      public override Java.Lang.Object GetItem(int position)
      {
         return position;
      }
      
      public override long GetItemId(int position)
      {
         return position;
      }
      
      /// <summary>
      /// Each call inflates a fresh cell and ignores convertView, so each row shows the review at
      /// its position.
      /// </summary>
      public override View GetView(int position, View convertView, ViewGroup parent)
      {
         ProductReviewDTO review = _reviews[position];
         var cell = new ProductReviewCell(_activity.LayoutInflater.Inflate(Resource.Layout.product_review_list_cell, parent, false));
         cell.UpdateData(review);
         return cell.View;
      }
      #endregion
   }
}
