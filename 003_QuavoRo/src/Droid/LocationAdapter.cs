/*
 * Feeds a list view with locations, each paired with an optional distance. GetView fills a
 * LocationCell for each row, and RowButtonClick passes the clicked row's pair on through
 * OnTableRowSelected. GetItem returns null, so row data leaves the adapter only that way.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class LocationAdapter : BaseAdapter
    {
        private Activity _activity;
        private List<Tuple<LocationDTO,double?>> _locations;

        public LocationAdapter(Activity activity, List<Tuple<LocationDTO, double?>> locations) : base(activity)
        {
            _activity = activity;
            _locations = locations;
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
            // A recycled row view is reused when one is offered; otherwise a new one is inflated
            // from location_cell without being attached to the parent.
            var cell = new LocationCell(convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.location_cell, parent, false));
            var tuple = _locations[position];
            cell.UpdateData(tuple.Item1, tuple.Item2);
            return cell.View;
        }

        public override int Count
        {
            get { return _locations.Count; }
        }

        /// <summary>
        /// The whole Tuple is passed on, so a handler gets both the location and its distance.
        /// </summary>
        public override void RowButtonClick(int position)
        {
            base.RowButtonClick(position);

            var tuple = _locations[position];
            OnTableRowSelected(position, tuple);
        }
    }
}
