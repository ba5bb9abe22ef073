/*
 * Wraps one inflated list row and fills its name label from a CityTownDTO. The adapter builds a
 * new wrapper for each GetView call.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.Droid;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Droid.Screens;
using QuavoRo.Droid.UI;

namespace QuavoRo.Droid.UI.TableCells.Address
{
    public class CityTownCell
    {
        private TextView _nameTextView;
        public View View { get; set; }

        public CityTownCell(View view)
        {
            View = view;

            _nameTextView = View.FindViewById<TextView>(Resource.Id.CityTownListCellNameTextView);
        }

        public void UpdateDate(CityTownDTO cityTown)
        {
            _nameTextView.Text = cityTown.Name;
        }
    }
}
