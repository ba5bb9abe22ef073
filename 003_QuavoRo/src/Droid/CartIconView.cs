using Android.Content;
using Android.Widget;

namespace QuavoRo.Droid
{
    /// <summary>
    /// The cart icon of the action bar with the number of items in the cart as its badge; an
    /// empty text hides the badge.
    /// </summary>
    public class CartIconView : LinearLayout
    {
        private ImageView _iconImageView;
        private TextView _badgeTextView;

        public string CartIconText
        {
            set
            {
                _badgeTextView.Text = value ?? "";
                _badgeTextView.Visibility = string.IsNullOrEmpty(value) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            }
        }

        public CartIconView(Context context) : base(context)
        {
            _iconImageView = new ImageView(context);
            _iconImageView.SetImageResource(Resource.Drawable.cart_icon);
            AddView(_iconImageView);
            _badgeTextView = new TextView(context);
            AddView(_badgeTextView);
            CartIconText = null;
        }
    }
}
