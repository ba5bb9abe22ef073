/*
 * Holds the category row's name view, found once in the constructor, so each UpdateData only sets
 * the name of the category bound to the row.
 */
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A category row: its name.
    /// </summary>
    public class CategoryCell
    {
        private TextView _nameTextView;

        public View View { get; set; }

        public CategoryCell(View view)
        {
            View = view;
            _nameTextView = View.FindViewById<TextView>(Resource.Id.CategoryListCellNameTextView);
        }

        public void UpdateData(CategoryDTO category)
        {
            _nameTextView.Text = category.Name;
        }
    }
}
