/*
 * Shows a product's additional content in a WebView. The product ID and the content as JSON come
 * from the intent extras on first start, or from the saved state after recreation.
 * OnSaveInstanceState writes them back under the same keys. ViewDidLoad then loads the content by
 * its type: a URL, inline HTML, or HTML fetched from the server through ShopService.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using System.Text;
using QuavoRo.DTO;
using QuavoRo;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.Services;
using Android.Views;
using QuavoRo.Network;
using Android.Content;
using Newtonsoft.Json;
using Android.Webkit;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Zeigt zusätzliche Inhalte eines Produkts an.
    /// </summary>
    [Activity]
	public class ProductAdditionalContentScreen : BaseScreen
	{
		private string _productID;
		private ProductAdditionalContentDTO _additionalContent;
		private IWaitingDialog _waitingDialog;
		private ShopService _shopService;
		private WebView _mainWebView;

		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);

			//Dependency Injection.
			_shopService = Container.Resolve<ShopService>();
			_waitingDialog = Container.Resolve<IWaitingDialog>();
			SetContentView(Resource.Layout.page_screen);

			// A non-null bundle means the activity is being recreated, so the values saved in
			// OnSaveInstanceState are read instead of the intent.
			if (bundle != null)
			{
				_productID = bundle.GetString("productID");
				_additionalContent = JsonConvert.DeserializeObject<ProductAdditionalContentDTO>(bundle.GetString("additionalContent"));
			}
			else
			{
				_productID = Intent.GetStringExtra("productID");
				_additionalContent = JsonConvert.DeserializeObject<ProductAdditionalContentDTO>(Intent.GetStringExtra("additionalContent"));
			}
			ShowCartIcon = true;

			ViewDidLoad();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutString("productID", _productID);
			outState.PutString("additionalContent", JsonConvert.SerializeObject(_additionalContent));
			base.OnSaveInstanceState(outState);
		}

		protected override void OnPause()
		{
			base.OnPause();
			// The WebView is paused and resumed along with the activity; this relies on
			// ViewDidLoad having found it during OnCreate.
			_mainWebView.OnPause();
		}

		protected override void OnResume()
		{
			base.OnResume();
			_mainWebView.OnResume();
		}

		public void ViewDidLoad()
		{
			//Titel überschreiben.
			Title = _additionalContent.Title;

			InitializeViewControls();

			_mainWebView.Settings.DefaultTextEncodingName = "utf-8";
			//WebView mit inhalt initialisieren.
            _mainWebView.Settings.JavaScriptEnabled = true;
			// JavaScript is enabled for every content type. A type other than these three leaves
			// the page empty.
			if (_additionalContent.AdditionalContentType == ProductAdditionalContentType.Url)
				_mainWebView.LoadUrl(_additionalContent.Url);
			else if (_additionalContent.AdditionalContentType == ProductAdditionalContentType.Content)
				_mainWebView.LoadDataWithBaseURL(null, _additionalContent.Body, "text/html", "utf-8", null);
			else if(_additionalContent.AdditionalContentType == ProductAdditionalContentType.AsyncContent)
				LoadAsyncContent();
		}

		private void InitializeViewControls()
		{
			_mainWebView = FindViewById<WebView>(Resource.Id.PageScreenMainWebView);
			// With a WebViewClient set, links open inside this WebView instead of being handed to
			// an external browser.
			_mainWebView.SetWebViewClient(new WebViewClient());
		}

		private void LoadAsyncContent()
		{
			//Warten Dialog anzeigen.
			_waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
			//Inhalt holen.
			_shopService.GetProductAdditionalContent(SessionService.Store.ID, _productID, _additionalContent.ID, HandleGetProductAdditionalContentCompleted);
		}

		/// <summary>
		/// Handles the result on the UI thread. On success, the fetched Body is shown as HTML with
		/// no base URL. Otherwise the service's error message is shown and the page stays blank.
		/// </summary>
		private void HandleGetProductAdditionalContentCompleted(RestResponse<BaseResponse<ProductAdditionalContentDTO>> response)
		{
			RunOnUiThread(new Action(() =>
			{
				_waitingDialog.Hide();
				if (response.ResponseStatus == RestResponseStatus.Completed
				&& response.Data != null
				&& response.Data.ErrorCode == 0)
				{
					_mainWebView.LoadDataWithBaseURL(null, response.Data.Data.Body, "text/html", "utf-8", null);
				}
				else
				{
					_shopService.ShowErrorMessage(this, response.Data); return;
				}
			}));
		}
    }
}
