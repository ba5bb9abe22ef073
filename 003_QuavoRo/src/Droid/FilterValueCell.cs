/*
 * The check box carries both the value's name and its state: UpdateData sets the label and checks
 * the box exactly when the value's Selected flag is true.
 */
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A value of a filter: its name, checked when selected.
    /// </summary>
    public class FilterValueCell
    {
        private CheckBox _nameCheckBox;

        public View View { get; set; }

        public FilterValueCell(View view)
        {
            View = view;
            _nameCheckBox = View.FindViewById<CheckBox>(Resource.Id.FilterValueListCellNameCheckBox);
        }

        public void UpdateData(FilterValueDTO filterValue)
        {
            _nameCheckBox.Text = filterValue.Name;
            _nameCheckBox.Checked = filterValue.Selected;
        }
    }
}
