/*
 * Adapts a list of FilterValueDTO items to a list view, with one filter_value_list_cell per value
 * filled by FilterValueCell. Row button taps run the base class's handler first and are then
 * reported with the position and the matching FilterValueDTO through OnTableRowSelected.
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
   public class FilterValueListAdapter : BaseAdapter
   {
      private Activity _activity;
      private List<FilterValueDTO> _filterValues;

      public FilterValueListAdapter(Activity activity, List<FilterValueDTO> filterValues) : base(activity)
      {
         this._activity = activity;
         this._filterValues = filterValues;
      }

      #region implemented abstract members of BaseAdapter
      
      public override int Count
      {
         get { return _filterValues.Count; }
      }
      
      /// <summary>
      /// No item object is exposed; the row id from GetItemId is simply the position.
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
      /// A fresh cell is inflated for every row and convertView is ignored, so the cell always
      /// shows the value at the requested position.
      /// </summary>
      public override View GetView(int position, View convertView, ViewGroup parent)
      {
         FilterValueDTO filterValueDTO = (FilterValueDTO) _filterValues[position];

         var cell = new FilterValueCell(_activity.LayoutInflater.Inflate(Resource.Layout.filter_value_list_cell, parent, false));
         cell.UpdateData(filterValueDTO);
         return cell.View;
      }
      #endregion
      
      #region Event Handler
      
      /// <summary>
      /// The base handler runs first, then the FilterValueDTO at the tapped position is passed on
      /// with OnTableRowSelected.
      /// </summary>
      public override void RowButtonClick (int position)
      {
         base.RowButtonClick (position);
         FilterValueDTO item = _filterValues[position];
         OnTableRowSelected(position, item);
      }
      #endregion
   }
}
