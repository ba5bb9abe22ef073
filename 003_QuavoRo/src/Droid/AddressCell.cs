/*
 * Binds one customer address to a list row and colors the row by its selection state. The
 * constructor looks up the row's child views once. UpdateData fills the text and records whether
 * the list is in checkout mode. The Selected setter then paints the row from that mode and from
 * the store theme, which it reads through the lazily resolved session service. Because Selected
 * reads the checkout flag, set it after UpdateData so the colors match the current mode.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Services;

namespace QuavoRo.Droid
{
    public class AddressCell
    {
        private ISessionService _sessionService;

        public ISessionService SessionService
        {
            // Resolves the service from Container on the first read and reuses that instance
            // afterwards.
            get 
            {
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();    
                }
                return _sessionService;
            }
        }

        public View View { get; set; }

        private View _topView;
        private View _bottomView;
        private TextView _titleTextView;
        private TextView _stateProvinceTextView;
        private TextView _streetAddressTextView;
        private ImageView _circleImageView;

        private bool _isCheckout;
        private bool _selected;

        public bool Selected
        {
            get
            {
                return _selected;
            }
            // Only a selected row in checkout mode takes the theme's primary color on both bands
            // and on the circle tint. Every other case, including a selected row outside checkout,
            // falls back to the fixed hex colors.
            set
            {
                _selected = value;
                if (_isCheckout && value)
                {
                    _topView.SetBackgroundColor(ColorHelper.ConvertToColor(this.SessionService.Store.Theme.PrimaryColor));
                    _bottomView.SetBackgroundColor(ColorHelper.ConvertToColor(this.SessionService.Store.Theme.PrimaryColor));
                    _circleImageView.SetColorFilter(ColorHelper.ConvertToColor(this.SessionService.Store.Theme.PrimaryColor));
                }
                else
                {
                    _topView.SetBackgroundColor(ColorHelper.ConvertToColor("ffffff"));
                    _bottomView.SetBackgroundColor(ColorHelper.ConvertToColor("ffffff"));
                    _circleImageView.SetColorFilter(ColorHelper.ConvertToColor("777777"));
                }
            }
        }

        public AddressCell(View view)
        {
            this.View = view;

            _topView = view.FindViewById<View>(Resource.Id.AddressListCellTopView);
            _bottomView = view.FindViewById<View>(Resource.Id.AddressListCellBottomView);
            _titleTextView = View.FindViewById<TextView>(Resource.Id.AddressListCellTitleTextView);
            _stateProvinceTextView = View.FindViewById<TextView>(Resource.Id.AddressListCellStateProvinceTextView);
            _streetAddressTextView = View.FindViewById<TextView>(Resource.Id.AddressListCellStreetAddressTextView);
            _circleImageView = View.FindViewById<ImageView>(Resource.Id.AddressListCellCircleImageView);
        }

        public void UpdateData(bool isCheckout, CustomerAddressDTO address)
        {
            _isCheckout = isCheckout;
            _titleTextView.Text = address.Name;
            _stateProvinceTextView.Text = address.StateProvinceName;
            // The street lines are joined by one space, and a null Street2 formats as empty, so
            // "12 Main St" ends with a trailing space.
            _streetAddressTextView.Text = String.Format("{0} {1}", address.Street1, address.Street2);
            // Gone rather than Invisible, so outside checkout the circle takes up no layout space.
            _circleImageView.Visibility = isCheckout ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
