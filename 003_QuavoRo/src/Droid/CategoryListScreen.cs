/*
 * Lists categories one level at a time. Without the parent extras it asks the shop service for the
 * root level, and with them for that category's children. A successful load becomes a new adapter
 * whose row selection opens either another instance of this screen or the product list. A waiting
 * dialog covers each load.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Droid
{
	/// <summary>
	/// The sub-categories of a category (extras parentCategoryID, parentCategoryName), or the root
	/// categories without them. A category with children opens another list one level down, a
	/// leaf its products.
	/// </summary>
	[Activity]
	public class CategoryListScreen : BaseScreen
	{
		IWaitingDialog _waitingDialog;
		private ShopService _shopService;

		private string _parentCategoryID;
		private string _parentCategoryName;
		private CategoryListAdapter _categoryAdapter;
		private ListView _mainListView;

		protected override void OnCreate(Bundle bundle)
		{
			ShowCartIcon = true;
			base.OnCreate(bundle);

			_waitingDialog = Container.Resolve<IWaitingDialog>();
			_shopService = Container.Resolve<ShopService>();

			_parentCategoryID = Intent.GetStringExtra("parentCategoryID");
			_parentCategoryName = Intent.GetStringExtra("parentCategoryName");

			SetContentView(Resource.Layout.category_list_screen);
			// A root list has no parent name and takes the menu's Categories label.
			Title = _parentCategoryName ?? Lang.Get(LangKey.MENU_CATEGORIES);

			_mainListView = FindViewById<ListView>(Resource.Id.CategoryListScreenMainListView);
			// Taps before the list arrives are ignored, since the adapter is made only on a
			// successful load.
			_mainListView.ItemClick += (sender, e) =>
			{
				if (_categoryAdapter != null)
					_categoryAdapter.RowButtonClick(e.Position);
			};

			LoadList();
		}

		private void LoadList()
		{
			_waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
			// _parentCategoryID is null for the root level.
			_shopService.GetCategoryList(SessionService.Store.ID, _parentCategoryID, HandleGetCategoryListCompleted);
		}

		private void HandleGetCategoryListCompleted(RestResponse<BaseResponse<List<CategoryDTO>>> response)
		{
			RunOnUiThread(() =>
			{
				_waitingDialog.Hide();
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					_categoryAdapter = new CategoryListAdapter(this, response.Data.Data);
					_categoryAdapter.TableRowSelected += HandleTableRowSelected;
					_mainListView.Adapter = _categoryAdapter;
				}
				else
				{
					// On failure no adapter is set, so the list stays empty and taps do nothing.
					_shopService.ShowErrorMessage(this, response.Data);
				}
			});
		}

		private void HandleTableRowSelected(object sender, int rowIndex, object data)
		{
			var category = (CategoryDTO)data;
			Intent intent;
			// HasChild picks the branch: a category with children opens this screen again one
			// level deeper, with its ID and name as the new parent.
			if (category.HasChild)
			{
				intent = new Intent(this, typeof(CategoryListScreen));
				intent.PutExtra("parentCategoryID", category.ID);
				intent.PutExtra("parentCategoryName", category.Name);
			}
			else
			{
				intent = new Intent(this, typeof(ProductListScreen));
				intent.PutExtra("categoryID", category.ID);
				intent.PutExtra("categoryName", category.Name);
			}
			StartActivity(intent);
		}
	}
}
