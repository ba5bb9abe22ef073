/*
 * Activity that shows a product's HTML description in a WebView. OnCreate takes the HTML, sets the
 * layout, then ViewDidLoad finds the WebView and loads the HTML into it; pause and resume are
 * passed on to the WebView.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using QuavoRo.UI;

namespace QuavoRo.Droid {
	[Activity]
	public class ProductDescriptionScreen : BaseScreen {
		private string _description;
		private WebView _mainWebView;
		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			// A saved-state bundle takes precedence; on first launch the HTML comes from the
			// intent's description extra.
			if (bundle != null) {
				_description = bundle.GetString("description");
			} else {
				_description = Intent.GetStringExtra("description");
			}
			SetContentView(Resource.Layout.product_description_screen);
			ShowCartIcon = true;
			// Must follow SetContentView, because the WebView lookup needs the inflated layout,
			// and OnPause and OnResume use the WebView field set here.
			ViewDidLoad();
		}
		protected override void OnPause() {
			base.OnPause();
			_mainWebView.OnPause();
		}
		protected override void OnResume() {
			base.OnResume();
			_mainWebView.OnResume();
		}
		public void ViewDidLoad() {
			Title = Lang.Get(LangKey.PRODUCT_INFORMATION);
			InitializeViewControls();
			_mainWebView.Settings.DefaultTextEncodingName = "utf-8";
			_mainWebView.Settings.JavaScriptEnabled = true;
			_mainWebView.LoadDataWithBaseURL(null, _description, "text/html", "utf-8", null);
		}
		private void InitializeViewControls() {
			_mainWebView = FindViewById<WebView>(Resource.Id.ProductDescriptionScreenMainWebView);
		}
	}
}
