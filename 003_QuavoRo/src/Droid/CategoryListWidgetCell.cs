/*
 * Binds a category-list widget to a view. The constructor finds the title and list views and
 * colors the title from the store theme, and UpdateData fills them from a CategoryListWidgetDTO.
 * Row taps travel from the ListView through the adapter back to HandleTableRowSelected, which
 * opens the next screen. UpdateData must run after construction, because the click handler ignores
 * taps while no adapter exists.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Services;

namespace QuavoRo.Droid
{
	public class CategoryListWidgetCell : Java.Lang.Object
    {
//==============================================================================================
// PRIVATE MEMBERS
//==============================================================================================

		private ISessionService _sessionService;
		private TextView _titleTextView;
		private ListView _mainListView;
		private CategoryListAdapter _categoryAdapter;

//==============================================================================================
// PUBLIC PROPERTIES 
//==============================================================================================
     
		public ISessionService SessionService
        {
            get
            {
                // Resolved from the container on first access and cached, so later reads reuse the
                // same instance.
                if(_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }

        public View View { get; set; }
     
//==============================================================================================
// CONSTRUCTOR
//==============================================================================================

		public CategoryListWidgetCell(View view)
        {
			View = view;

            _titleTextView = View.FindViewById<TextView>(Resource.Id.CategoryListWidgetCellTitleTextView);
            _titleTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));

            _mainListView = View.FindViewById<ListView>(Resource.Id.CategoryListWidgetCellMainListView);
            // Move events are marked handled, so the touch listener consumes them and the list
            // does not scroll by itself. Its height is instead stretched to fit every row in
            // UpdateData.
            _mainListView.Touch += (sender, e) => 
			{
                e.Handled = e.Event.Action == MotionEventActions.Move;
            };

            _mainListView.ItemClick += (sender, e) => 
			{
                // Taps that arrive before the first UpdateData have no adapter and are dropped.
                if(_categoryAdapter != null)
                {
                    _categoryAdapter.RowButtonClick(e.Position);
                }
            };
        }

//==============================================================================================
// PUBLIC METHODS
//==============================================================================================
    
        public void UpdateData(CategoryListWidgetDTO widget)
        {
            _titleTextView.Text = widget.Title;

            // Each call builds a new adapter and subscribes to it, replacing the previous one. The
            // cast requires the view's context to be an Activity.
            _categoryAdapter = new CategoryListAdapter((Activity)View.Context, widget.CategoryList);
            _categoryAdapter.TableRowSelected += HandleTableRowSelected;

            _mainListView.Adapter = _categoryAdapter;
            // Sizes the list to the sum of its rows, so all categories show without inner
            // scrolling.
            _mainListView.SetHeightBasedOnChildren();
        }
    
    	private void HandleTableRowSelected(object sender, int rowIndex, object data)
        {
            CategoryDTO category = (CategoryDTO)data;
            // A category with children opens another category list with this category as the
            // parent. A leaf category opens the product list for this category.
            if(category.HasChild)
            {
                Intent intent = new Intent((Activity)View.Context, typeof(CategoryListScreen));
                intent.PutExtra("parentCategoryID", category.ID);
                intent.PutExtra("parentCategoryName", category.Name);
                View.Context.StartActivity(intent);
            }
            else
            {
                Intent intent = new Intent((Activity)View.Context, typeof(ProductListScreen));
                intent.PutExtra("categoryID", category.ID);
                intent.PutExtra("categoryName", category.Name);
                View.Context.StartActivity(intent);
            }
        }
    }
}
