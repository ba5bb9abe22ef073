/*
 * Wraps one shipping_cell row view. The constructor looks up its child views once and colors the
 * cost text from the store theme. UpdateData writes a shipping method's name, description and
 * cost, and Selected repaints the row to show whether it is the chosen one. ShippingAdapter
 * creates a new instance for every GetView call and sets Selected after UpdateData.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    public class ShippingCell
    {
//==============================================================================================
// PRIVATE MEMBERS
//==============================================================================================

        private ISessionService _sessionService;
        private View _topView;
        private View _bottomView;
        private TextView _nameTextView;
        private TextView _descTextView;
        private TextView _costTextView;
        private ImageView _circleImageView;

        /// <summary>
        /// Only remembers the last value set; the colors are applied in the setter.
        /// </summary>
        private bool _selected;

//==============================================================================================
// PUBLIC PROPERTIES 
//==============================================================================================

        public ISessionService SessionService
        {
            get
            {
                // Resolved from the container on first access and cached.
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }

        /// <summary>
        /// The row view passed to the constructor, which the adapter hands back to the ListView.
        /// </summary>
        public View View { get; set; }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // A selected row takes the theme's primary color on both bars and on the circle
                // icon. An unselected row gets white bars and a gray circle.
                if (value == true)
                {
                    _topView.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
                    _bottomView.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
                    _circleImageView.SetColorFilter(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
                }
                else
                {
                    _topView.SetBackgroundColor(ColorHelper.ConvertToColor("ffffff"));
                    _bottomView.SetBackgroundColor(ColorHelper.ConvertToColor("ffffff"));
                    _circleImageView.SetColorFilter(ColorHelper.ConvertToColor("777777"));
                }

                _selected = value;
            }
        }


//==============================================================================================
// CONSTRUCTOR
//==============================================================================================

        public ShippingCell(View view)
        {
            View = view;

            // The view must be an inflated shipping_cell layout, since every lookup below uses
            // that layout's IDs.
            _topView = view.FindViewById<View>(Resource.Id.ShippingCellTopView);
            _bottomView = view.FindViewById<View>(Resource.Id.ShippingCellBottomView);

            _nameTextView = View.FindViewById<TextView>(Resource.Id.ShippingCellNameTextView);
            _costTextView = View.FindViewById<TextView>(Resource.Id.ShippingCellCostTextView);
            // Reading SessionService here resolves it from the container if this is the first
            // access.
            _costTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PriceColor));
            _descTextView = View.FindViewById<TextView>(Resource.Id.ShippingCellDescriptionTextView);

            _circleImageView = View.FindViewById<ImageView>(Resource.Id.ShippingCellCircleImageView);
        }

//==============================================================================================
// PUBLIC METHODS
//==============================================================================================

        public void UpdateData(ShippingMethodDTO shippingMethod)
        {
            _nameTextView.Text = shippingMethod.Name;
            _descTextView.Text = shippingMethod.Description;

            // There are three cases. No cost hides the cost text, zero shows the localized free
            // label, and any other value is formatted as currency; for example, a Cost of 0 shows
            // the free label rather than a formatted zero.
            if(shippingMethod.Cost == null)
            {
                _costTextView.Visibility = ViewStates.Gone;
            }
            else 
            {
                if(shippingMethod.Cost == 0)
                {
                    _costTextView.Text = Lang.Get(LangKey.SHIPPING_FREE);
                }
                else
                {
                    _costTextView.Text = CurrencyHelper.GetFormatted(shippingMethod.Cost.Value);
                }   
            }
        }
    }
}
