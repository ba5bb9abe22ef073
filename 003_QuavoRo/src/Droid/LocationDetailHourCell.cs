/*
 * Renders one opening-hours row: the localized weekday name plus a closed text, an open-24-hours
 * text, or one or two formatted opening ranges. The hour values are tick counts measured from
 * midnight.
 */
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using System;
using System.Globalization;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    public class LocationDetailHourCell
    {
        private TextView                            _dayOfWeekTextView;
        private TextView                            _hoursTextView;

        public View                                 View { get; set; }

        /// <summary>
        /// Initialisiert die Row.
        /// </summary>
        public LocationDetailHourCell(View view)
        {
            View                                    = view;
            _dayOfWeekTextView                      = View.FindViewById<TextView>(Resource.Id.LocationDetailHourCellDayOfWeekTextView);
            _hoursTextView						    = View.FindViewById<TextView>(Resource.Id.LocationDetailHourCellHoursTextView);
        }

        /// <summary>
        /// Fügt die Daten in die Row.
        /// </summary>
        public void UpdateData(int dayOfWeek, LocationHourDTO locationHour)
        {
            // DayNames starts with Sunday, so index 0 is Sunday and 6 is Saturday; an index
            // outside 0 to 6 throws.
            var dayOfWeekString               = CultureInfo.CurrentCulture.DateTimeFormat.DayNames[dayOfWeek];
            _dayOfWeekTextView.Text              = dayOfWeekString;

            if (locationHour == null)
            {
				_hoursTextView.Text = Lang.Get(LangKey.CLOSED);
				return;
            }

            //24h
            if (locationHour.OpeningHour == new TimeSpan(0, 0, 0).Ticks
                && locationHour.ClosingHour == new TimeSpan(23, 59, 59).Ticks)
            {
				// Reached only for the exact pair of 00:00:00 opening and 23:59:59 closing; any
				// other pair falls through to the ranges below.
				_hoursTextView.Text = Lang.Get(LangKey.OPEN_24_HOURS);
                return;
            }

            // Each tick value becomes a DateTime on day one of year one, so ToShortTimeString
            // shows only the time of day in the current culture. For example, 9 hours is
            // 324,000,000,000 ticks and shows as 09:00 or 9:00 AM. A second opening adds a second
            // range after a slash.
            if (locationHour.SecondOpeningHour == null)
                _hoursTextView.Text = string.Format("{0} - {1}", new DateTime(locationHour.OpeningHour).ToShortTimeString(), new DateTime(locationHour.ClosingHour).ToShortTimeString());
            else
                _hoursTextView.Text = string.Format("{0} - {1} / {2} - {3}",
                    new DateTime(locationHour.OpeningHour).ToShortTimeString(), new DateTime(locationHour.ClosingHour).ToShortTimeString(),
                     new DateTime(locationHour.SecondOpeningHour.Value).ToShortTimeString(), new DateTime(locationHour.SecondClosingHour.Value).ToShortTimeString());
        }
    }
}
