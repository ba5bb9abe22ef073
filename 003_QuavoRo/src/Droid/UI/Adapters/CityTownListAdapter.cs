/*
 * List adapter that shows one CityTownCell per CityTownDTO and turns a row tap into a
 * TableRowSelected event carrying the row index and its DTO. The list is held by reference, so
 * Count follows it.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QuavoRo.Droid.UI.Adapters;
using QuavoRo.Droid.UI.TableCells.Address;
using QuavoRo.DTO;
using System;
using System.Collections.Generic;

namespace QuavoRo.Droid.UI.Adapters
{
    public class CityTownListAdapter : BaseAdapter
    {
        private Activity _activity;
        private List<CityTownDTO> _items;

        public CityTownListAdapter(Activity activity, List<CityTownDTO> items) : base(activity)
        {
            _activity = activity;
            _items = items;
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
            CityTownDTO cityTown = _items[position];

            // A recycled row view is reused when given. Either way, a new CityTownCell wrapper is
            // built for each call.
            var cell = new CityTownCell(convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.city_town_list_cell, parent, false));

            cell.UpdateDate(cityTown);

            return cell.View;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override void RowButtonClick(int position)
        {
            base.RowButtonClick(position);

            // position indexes _items directly, so it must be below Count.
            CityTownDTO cityTown = _items[position];

            OnTableRowSelected(position, cityTown);
        }
    }
}
