/*
 * Adapts a list of shipping methods to a ListView and tracks which row is chosen. GetView wraps
 * each row view in a ShippingCell and sets its highlight. RowButtonClick records the chosen
 * position, redraws all rows and raises the row-selected event with the chosen ShippingMethodDTO.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class ShippingAdapter : BaseAdapter
    {
//==============================================================================================
// PRIVATE MEMBERS
//==============================================================================================

        private Activity _activity;
        private List<ShippingMethodDTO> _items;
        /// <summary>
        /// Position of the last clicked row; null until a row is clicked.
        /// </summary>
        private int? _selectedItem;

//==============================================================================================
// CONSTRUCTOR
//==============================================================================================

        public ShippingAdapter(Activity activity, List<ShippingMethodDTO> items) : base(activity)
        {
            _activity = activity;
            _items = items;
        }

//==============================================================================================
// PUBLIC METHODS
//==============================================================================================

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ShippingMethodDTO item = _items[position];

            // Reuses the recycled row view when the ListView supplies one, otherwise inflates a
            // new shipping_cell.
            View retVal = (convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.shipping_cell, parent, false));

            ShippingCell cell = new ShippingCell(retVal);
            cell.UpdateData(item);

            // A lone method is always highlighted, matching the screen that preselects it.
            // Otherwise only the clicked position is highlighted: with 3 items and _selectedItem
            // 1, only row 1 is.
            if(_items.Count == 1 || (_selectedItem != null && position == _selectedItem.Value) == true)
            {
                cell.Selected = true;
            }
            else
            {
                cell.Selected = false;
            }

            return cell.View;
        }

//==============================================================================================
// PUBLIC PROPERTIES
//==============================================================================================

        public override int Count
        {
            get { return _items.Count; }
        }

//==============================================================================================
// OVERRIDEED METHODS 
//==============================================================================================

        public override void RowButtonClick(int position)
        {
            base.RowButtonClick(position);

            // Stored before NotifyDataSetChanged, so the redraw triggered there highlights the new
            // row and clears the old one.
            _selectedItem = position;
            NotifyDataSetChanged();

            ShippingMethodDTO selectedShipping = _items[position];
            // Passes the DTO as the event's data, which listeners cast back to ShippingMethodDTO.
            OnTableRowSelected(position, selectedShipping);
        }
    }
}
