/*
 * Adapts a list of FilterDTO items to a list view, with one filter_list_cell per item filled by
 * FilterCell. A tap on a row button goes through the base class's RowButtonClick, and the position
 * and its FilterDTO are then reported through OnTableRowSelected.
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
   public class FilterListAdapter : BaseAdapter
   {
      private Activity _activity;
      private List<FilterDTO> _filters;

      public FilterListAdapter(Activity activity, List<FilterDTO> filters) : base(activity)
      {
         this._activity = activity;
         this._filters = filters;
      }

      #region implemented abstract members of BaseAdapter
      
      public override int Count
      {
         get { return _filters.Count; }
      }
      
      /// <summary>
      /// Returns no object; callers work from the position, which GetItemId also returns as the row
      /// id.
      /// </summary>
      public override Java.Lang.Object GetItem (int position)
      {
         return null;
      }
      
      public override long GetItemId (int position)
      {
         return position;
      }
      
      /// <summary>
      /// Inflates a new cell on every call instead of reusing convertView, so each row is rebuilt
      /// from the FilterDTO at its position.
      /// </summary>
      public override View GetView(int position, View convertView, ViewGroup parent)
      {
         FilterDTO filterDTO = (FilterDTO) _filters[position];

         var cell = new FilterCell(_activity.LayoutInflater.Inflate(Resource.Layout.filter_list_cell, parent, false));
         cell.UpdateData(filterDTO);
         return cell.View;
      }
      #endregion
      
      #region Event Handler
      
      public override void RowButtonClick (int position)
      {
         base.RowButtonClick (position);
         FilterDTO item = _filters[position];
         OnTableRowSelected(position, item);
      }
      #endregion
   }
}
