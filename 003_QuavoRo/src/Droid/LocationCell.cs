/*
 * Fills a location row with the location's name, address and distance; UpdateData writes all three
 * labels that the constructor finds.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class LocationCell
    {
        private TextView _nameTextView;
        private TextView _addressTextView;
        private TextView _distanceTextView;

        public View View { get; set; }

        public LocationCell(View view)
        {
            this.View = view;

            _nameTextView = View.FindViewById<TextView>(Resource.Id.LocationCellNameTextView);
            _addressTextView = View.FindViewById<TextView>(Resource.Id.LocationCellAddressTextView);
            _distanceTextView = View.FindViewById<TextView>(Resource.Id.LocationCellDistanceTextView);
        }

        public void UpdateData(LocationDTO location, double? distance)
        {
            // The name line shows the state or province when it is present, otherwise the city,
            // each after a " - " separator.
            if (!String.IsNullOrEmpty(location.StateProvince))
            {
                _nameTextView.Text = String.Format("{0} - {1}", location.Name, location.StateProvince);    
            }
            else
            {
                _nameTextView.Text = String.Format("{0} - {1}", location.Name, location.CityLocality);    
            }

            _addressTextView.Text = String.Format("{0} - {1}", location.Street1, location.Street2);

            if (distance != null)
            {
                // "##.00" always keeps two decimals but no leading zero: 3.456 shows "3.46" and
                // 0.5 shows ".50".
                _distanceTextView.Text = String.Format("{0:##.00}", distance.Value);
            }
            else
            {
                // Without a distance the label is hidden but still keeps its space in the layout.
                _distanceTextView.Visibility = ViewStates.Invisible;
            }
        }
    }
}
