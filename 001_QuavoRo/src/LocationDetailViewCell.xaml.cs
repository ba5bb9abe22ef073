/*
 * Fills one row of a location's weekly hours: the constructor stores a day index and that day's
 * hours, then sets a day-name label and an hours label to a closed text, an all-day text, one time
 * range, or two ranges.
 */
namespace QuavoRo
{
    using System;
    using QuavoRo.DTO;
    using QuavoRo.UI;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationDetailViewCell : ContentView
    {

        int _dayOfWeek;
        LocationHourDTO _locationHour;

        /// <summary>
        /// Initializes an instance of the <see cref="T:QuavoRo.LocationDetailViewCell" />
        /// class.
        /// </summary>
        /// <param name="dayOfWeek">Index of the day of the week.</param>
        /// <param name="locationHour">Opening hours for that day, or null when closed.</param>
        public LocationDetailViewCell(int dayOfWeek, LocationHourDTO locationHour)
        {
            // The XAML loads first so the labels exist, and the fields are set before
            // InitializeViewControls reads them.
            this.InitializeComponent();
            this._dayOfWeek = dayOfWeek;
            this._locationHour = locationHour;
            this.InitializeViewControls();
        }

        void InitializeViewControls()
        {
            // DayNames begins at Sunday, so index 0 gives Sunday's localized name.
            string day = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames[this._dayOfWeek];
            this.DayNameLabel.Text = day;

            if (this._locationHour == null) {
                this.HoursLabel.Text = Lang.Get(LangKey.CLOSED);
            } else {
                // Hours are ticks from midnight, so a DateTime of 342,000,000,000 ticks shows
                // 9:30, e.g. "9:30 AM".
                var fullTimeDisplay = $"{new DateTime(this._locationHour.OpeningHour).ToShortTimeString()} - {new DateTime(this._locationHour.ClosingHour).ToShortTimeString()}";

                // Only exactly 00:00:00 to 23:59:59 counts as open all day.
                if (this._locationHour.OpeningHour == new TimeSpan(0,0,0).Ticks
                    && this._locationHour.ClosingHour == new TimeSpan(23,59,59).Ticks) {
                    this.HoursLabel.Text = Lang.Get(LangKey.OPEN_24_HOURS);
                } else if (this._locationHour.SecondOpeningHour.HasValue) {
                    this.HoursLabel.Text = $"{fullTimeDisplay} / {new DateTime(this._locationHour.SecondOpeningHour.Value).ToShortTimeString()} - {new DateTime(this._locationHour.SecondClosingHour.Value).ToShortTimeString()}";
                } else {
                    this.HoursLabel.Text = $"{fullTimeDisplay}";
                }
            }
        }
    }
}
