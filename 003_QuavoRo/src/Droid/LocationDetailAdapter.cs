using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using System.Linq;
using Android.App;
using System;
using Android.Graphics;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Feeds a list of seven opening-hour rows for one location. Each position is used as a day
    /// index. GetView looks up that day's entry in the location's Hours and hands it to a
    /// LocationDetailHourCell, which renders the hours or shows the day as closed.
    /// </summary>
    public class LocationDetailAdapter : BaseAdapter
    {
        private Activity                            _activity;
        private LocationDTO                         _location;

        /// <summary>
        /// Initialisiert den Öffnungszeiten Adapter.
        /// </summary>
        public LocationDetailAdapter(Activity activity, LocationDTO location)
            : base(activity)
        {
            _activity = activity;
            _location = location;
        }

        /// <summary>
        /// Holt das Item.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Holt die ItemID.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Erstellt eine neue Row.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row view is reused when one is given, but a new cell wrapper is built on
            // every call.
            var cell = new LocationDetailHourCell(convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.location_detail_hour_cell, parent, false));

            var dayOfWeek = position;
            // SingleOrDefault yields null when the day has no entry, which the cell shows as
            // closed. It throws if two entries share the same DayOfWeek.
            var hour = _location.Hours.SingleOrDefault(x => x.DayOfWeek == dayOfWeek);
            cell.UpdateData(dayOfWeek, hour);

            return cell.View;
        }

        /// <summary>
        /// Holt die anzahl Datensätze.
        /// </summary>
        public override int Count
        {
            get { return 7; }
        }
    }
}
