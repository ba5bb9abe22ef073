/*
 * The icon and title views are looked up once in the constructor; UpdateData takes the title text
 * and a drawable resource ID from the caller, so rows differ only in those two values.
 */
using Android.Views;
using Android.Widget;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A row of the side menu: an icon and a title.
    /// </summary>
    public class MenuItemCell
    {
        private ImageView _iconImageView;
        private TextView _titleTextView;

        public View View { get; set; }

        public MenuItemCell(View view)
        {
            View = view;
            _iconImageView = View.FindViewById<ImageView>(Resource.Id.MenuItemCellIconImageView);
            _titleTextView = View.FindViewById<TextView>(Resource.Id.MenuItemCellTitleTextView);
        }

        public void UpdateData(string title, int drawableId)
        {
            _titleTextView.Text = title;
            _iconImageView.SetImageResource(drawableId);
        }
    }
}
