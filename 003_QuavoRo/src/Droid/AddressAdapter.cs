/*
 * Adapts a list of customer addresses to a list view. One row is marked as selected, and
 * row-button taps are reported together with the address at that position.
 */
using System;
using System.Collections.Generic;

using Android.Support.V7.Widget;
using Android.App;
using Android.Views;
using Android.Widget;

using QuavoRo.DTO;

namespace QuavoRo.Droid
{
	public class AddressAdapter : BaseAdapter 
	{
		private Activity _activity;
		private List<CustomerAddressDTO> _items;
		private int? _selectedItem;
		private bool _isCheckout;

		public AddressAdapter(Activity activity, List<CustomerAddressDTO> items, bool isCheckout) : base(activity)
		{
			this._activity = activity;
			this._items = items;
			this._isCheckout = isCheckout;
		}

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
			var item = _items[position];
			var cell = new AddressCell(convertView ?? 
				_activity.LayoutInflater.Inflate(Resource.Layout.address_list_cell, parent, false));
			cell.UpdateData(_isCheckout, item);

			// A single address is always shown selected. Otherwise only the row last passed to
			// RowButtonClick is selected, and before any tap no row is.
			if (_items.Count == 1 || (_selectedItem.HasValue && position == _selectedItem.Value))
			{
				cell.Selected = true;
			}
			else
			{
				cell.Selected = false;
			}

			return cell.View;
		}

		public override int Count
		{ 
			get
			{ 
				return _items.Count;
			}
		}

		public override void RowButtonClick(int position)
		{
			base.RowButtonClick(position);

			// Storing the position and calling NotifyDataSetChanged makes GetView redraw the rows,
			// so the previous selection is cleared before the selection event is raised.
			_selectedItem = position;
			this.NotifyDataSetChanged();

			CustomerAddressDTO address = _items[position];
			OnTableRowSelected(position, address);
		}
	}
}
