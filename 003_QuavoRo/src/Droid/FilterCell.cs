/*
 * Finds its two text views once when the cell wraps its view. UpdateData writes the filter's name
 * and the value chosen for it, replacing what an earlier call wrote.
 */
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A filter row: its name and the value chosen for it.
    /// </summary>
    public class FilterCell
    {
        private TextView _nameTextView;
        private TextView _valueTextView;

        public View View { get; set; }

        public FilterCell(View view)
        {
            View = view;
            _nameTextView = View.FindViewById<TextView>(Resource.Id.FilterListCellNameTextView);
            _valueTextView = View.FindViewById<TextView>(Resource.Id.FilterListCellValueTextView);
        }

        public void UpdateData(FilterDTO filter)
        {
            _nameTextView.Text = filter.Name;
            _valueTextView.Text = filter.Value;
        }
    }
}
