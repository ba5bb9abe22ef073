/*
 * Holds a state or province list row: the constructor finds its name label once, and UpdateDate
 * writes a StateProvinceDTO's Name into it for each bound item.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class StateProvinceCell
    {
        private TextView _nameTextView;

        public View View { get; set; }

        public StateProvinceCell(View view)
        {
            View = view;
            _nameTextView = View.FindViewById<TextView>(Resource.Id.StateProvinceListCellNameTextView);
        }

        public void UpdateDate(StateProvinceDTO stateProvince)
        {
            _nameTextView.Text = stateProvince.Name;
        }
    }
}
