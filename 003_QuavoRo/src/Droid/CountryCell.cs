/*
 * Wraps a country list row: the constructor finds the name label once, and UpdateDate writes a
 * CountryDTO's Name into it, so one cell can be refilled.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class CountryCell
    {
        private TextView _nameTextView;

        public View View { get; set; }

        public CountryCell(View view)
        {
            this.View = view;

            _nameTextView = View.FindViewById<TextView>(Resource.Id.CountryListCellNameTextView);
        }

        public void UpdateDate(CountryDTO country)
        {
            this._nameTextView.Text = country.Name;
        }
    }
}
