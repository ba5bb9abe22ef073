/*
 * Binds state or province records to a list view in the same way as the country adapter: a
 * StateProvinceCell fills each row, and a tap is passed on as the row index plus its
 * StateProvinceDTO.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.App;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
	public class StateProvinceListAdapter : BaseAdapter
	{
		#region Props
		private Activity _activity;
		private List<StateProvinceDTO> _items;
		#endregion

		#region Constructors
		public StateProvinceListAdapter(Activity activity, List<StateProvinceDTO> items) : base(activity)
		{
			_activity = activity;
			_items = items;
		}
		#endregion

		#region Override Method
		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return position;
		}
		#endregion
		#region Implement BaseAdapter
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = _items[position];
			// A recycled view from the list is refilled instead of a new one being inflated, but a
			// new StateProvinceCell wrapper is still built on every call.
			var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.state_province_list_cell, parent, false);
			var cell = new StateProvinceCell(view);
			cell.UpdateDate(item);
			return cell.View;
		}
		#endregion

		#region Implement BaseAdapter
		public override int Count
		{
			get
			{
				// The row count comes from the list passed in and is read on each call.
				return _items.Count;
			}
		}
		#endregion

		#region Implement Events
		public override void RowButtonClick(int position)
		{
			base.RowButtonClick(position);

			var item = _items[position];
			OnTableRowSelected(position, item);
		}
		#endregion
	}
}
