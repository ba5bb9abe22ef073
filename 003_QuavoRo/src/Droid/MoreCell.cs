/*
 * Shows one page's title in a list row; UpdateData keeps the PageDTO with the view and writes its
 * Title into the label found at construction.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class MoreCell
    {
        private TextView _nameTextView;

        private PageDTO _page;

        public View View { get; set; }

        public MoreCell(View view)
        {
            this.View = view;

            _nameTextView = View.FindViewById<TextView>(Resource.Id.MoreCellNameTextView);
        }

        public void UpdateData(PageDTO page)
        {
            _page = page;
            this._nameTextView.Text = page.Title;
        }
    }
}
