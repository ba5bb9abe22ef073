using Android.App;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;

using QuavoRo.UI;

namespace QuavoRo.Droid
{
	/// <summary>
	/// Products found for a text: the one passed as extra searchText is searched at once, and
	/// the search box searches again for three letters or more.
	/// </summary>
	[Activity]
	public class ProductSearchScreen : ProductListScreen
	{
		private EditText _searchEditText;

		protected override void ViewDidLoad()
		{
			Title = Lang.Get(LangKey.SEARCH);
			_searchEditText = FindViewById<EditText>(Resource.Id.ProductListScreenSearchEditText);
			_searchEditText.Visibility = ViewStates.Visible;
			_searchEditText.Hint = Lang.Get(LangKey.SEARCH);
			_searchEditText.EditorAction += (sender, e) =>
			{
				if (e.ActionId == ImeAction.Search && _searchEditText.Text.Length >= 3)
					Search(_searchEditText.Text);
			};

			var searchText = Intent.GetStringExtra("searchText");
			if (!string.IsNullOrEmpty(searchText))
			{
				_searchEditText.Text = searchText;
				Search(searchText);
			}
		}

		private void Search(string searchText)
		{
			Title = string.Format(Lang.Get(LangKey.SEARCH_FORMAT), searchText);
			LoadList(null, searchText);
		}
	}
}
