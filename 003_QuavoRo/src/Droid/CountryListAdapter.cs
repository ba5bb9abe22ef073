/*
 * Binds country records to a list view, filling each row through a CountryCell and reporting a
 * tapped row's index and CountryDTO through the base adapter's row-selected notification.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.App;
using QuavoRo.DTO;
namespace QuavoRo.Droid
{
	public class CountryListAdapter : BaseAdapter
	{
		#region Props
		private Activity _activity;
		private List<CountryDTO> _items;
		#endregion
		
		#region Constructors
		public CountryListAdapter(Activity activity, List<CountryDTO> items) : base(activity)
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
			
		/// <summary>
		/// Position doubles as the row id, so row 3 has id 3.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}
		#endregion
		#region Implement BaseAdapter
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = _items[position];
			// Reuses the recycled row when the list supplies one; otherwise inflates without
			// attaching, because the list adds the row itself.
			var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.country_list_cell, parent, false);
			var cell = new CountryCell(view);
			cell.UpdateDate(item);
			return cell.View;
		}
		#endregion

		#region Implement BaseAdapter
		public override int Count
		{
			get
			{
				return _items.Count;
			}
		}
		#endregion

		#region Implement Events
		public override void RowButtonClick(int position)
		{
			base.RowButtonClick(position);

			// An out-of-range position throws from the list indexer before any subscriber is
			// notified.
			var item = _items[position];
			OnTableRowSelected(position, item);
		}
		#endregion
	}
}
