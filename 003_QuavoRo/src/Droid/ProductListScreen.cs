using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Droid
{
	/// <summary>
	/// The products of a category (extras categoryID, categoryName); a row opens the product.
	/// </summary>
	[Activity]
	public class ProductListScreen : BaseScreen
	{
		protected IWaitingDialog _waitingDialog;
		protected ShopService _shopService;

		private ProductListAdapter _productAdapter;
		private List<ProductListDTO> _products;
		private ListView _mainListView;

		private const int PageCount = 40;
		private int _pageIndex;
		private bool _isLoading;
		private string _categoryID;
		private string _searchText;

		protected override void OnCreate(Bundle bundle)
		{
			ShowCartIcon = true;
			base.OnCreate(bundle);

			_waitingDialog = Container.Resolve<IWaitingDialog>();
			_shopService = Container.Resolve<ShopService>();

			SetContentView(Resource.Layout.product_list_screen);
			_mainListView = FindViewById<ListView>(Resource.Id.ProductListScreenMainListView);
			_mainListView.ItemClick += (sender, e) =>
			{
				if (_productAdapter != null)
					_productAdapter.RowButtonClick(e.Position);
			};
			// The next page is asked for when the last row of the pages loaded so far shows.
			_mainListView.Scroll += (sender, e) =>
			{
				if (_productAdapter != null && !_isLoading && e.FirstVisibleItem + e.VisibleItemCount >= (_pageIndex + 1) * PageCount)
				{
					_pageIndex++;
					LoadPage();
				}
			};

			ViewDidLoad();
		}

		protected virtual void ViewDidLoad()
		{
			Title = Intent.GetStringExtra("categoryName");
			LoadList(Intent.GetStringExtra("categoryID"), null);
		}

		/// <summary>
		/// The first page of the products of a category or of a search, in the server's order.
		/// </summary>
		protected void LoadList(string categoryID, string searchText)
		{
			_categoryID = categoryID;
			_searchText = searchText;
			_pageIndex = 0;
			LoadPage();
		}

		private void LoadPage()
		{
			_isLoading = true;
			_waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
			_shopService.GetProductSearch(SessionService.Store.ID, _categoryID, _searchText, null, false, null, null, _pageIndex, PageCount, HandleGetProductListCompleted);
		}

		private void HandleGetProductListCompleted(RestResponse<BaseResponse<List<ProductListDTO>>> response)
		{
			RunOnUiThread(() =>
			{
				_waitingDialog.Hide();
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					// A later page is added to the list the adapter holds; a failed page stops paging.
					_isLoading = false;
					if (_pageIndex > 0)
					{
						_products.AddRange(response.Data.Data);
						_productAdapter.NotifyDataSetChanged();
						return;
					}
					_products = response.Data.Data;
					_productAdapter = new ProductListAdapter(this, _products);
					_productAdapter.TableRowSelected += HandleTableRowSelected;
					_mainListView.Adapter = _productAdapter;
				}
				else
				{
					_shopService.ShowErrorMessage(this, response.Data);
				}
			});
		}

		private void HandleTableRowSelected(object sender, int rowIndex, object data)
		{
			var product = (ProductListDTO)data;
			var intent = new Intent(this, typeof(ProductDetailScreen));
			intent.PutExtra("productID", product.ID);
			intent.PutExtra("productName", product.Name);
			StartActivity(intent);
		}
	}
}
