/*
 * Shows the current store's countries in a list and hands the tapped one back to the calling
 * activity. On every resume it shows a waiting dialog and requests the list from the shop service.
 * The callback hides the dialog on the UI thread and builds an adapter over the reply. The tapped
 * country goes back as JSON under CountryExtraName with the ActivityResultCode.Country result.
 */
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Text;
using Android.Content.PM;
using Android.Graphics;

using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Helpers;

namespace QuavoRo.Droid
{
	[Activity]
	public class CountryListScreen : BaseScreen
	{
		#region Constants
        /// <summary>
        /// The result intent carries the chosen country's JSON under this key, so whoever reads the
        /// result must use the same name.
        /// </summary>
        public static string CountryExtraName = "Country";
		#endregion

		#region Fields
		IWaitingDialog  _waitingDialog = null;
		IJsonHelper _jsonHelper = null;
		private ShopService _shopService;

		List<CountryDTO> _countryList;
		CountryListAdapter _countryAdapter;

		ListView _mainListView;
		#endregion

		#region iOS Events
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			this._waitingDialog = Container.Resolve<IWaitingDialog>();
			_jsonHelper = Container.Resolve<IJsonHelper>();
			_shopService = Container.Resolve<ShopService>();

			this.SetContentView(Resource.Layout.country_list_screen);
			this.ViewDidLoad();
		}

		public void ViewDidLoad()
		{			
			this.Title = Lang.Get (LangKey.ADDRESS_COUNTRY);
			this.InitializeViewControls ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			// Loading here rather than in OnCreate fetches the list again each time the screen
			// returns to the foreground.
			this.LoadList ();
		}
		#endregion

		#region Methods
		private void InitializeViewControls() {
			_mainListView = FindViewById<ListView>(Resource.Id.CountryListScreenMainListView);
		}
			
		private void LoadList() {
			_waitingDialog.Show (this, Lang.Get (LangKey.LOADING_PROCESS));
			_shopService.GetCountryList (SessionService.Store.ID, HandleGetCountryListCompleted);
		}

		private void HandleGetCountryListCompleted(RestResponse<BaseResponse<List<CountryDTO>>> response) {
			RunOnUiThread (() => {
				_waitingDialog.Hide ();

				// Success needs a completed transport, a non-null body and error code 0; anything
				// else goes to ShowErrorMessage with the body as received.
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) {
					this.InitializeViewControls ();
					_countryList = response.Data.Data;
					_countryAdapter = new CountryListAdapter (this, _countryList);
					_countryAdapter.TableRowSelected += HandleTableRowSelected;
					// Taps are handed by position to the adapter's RowButtonClick, while the
					// result itself is built in HandleTableRowSelected.
					this._mainListView.ItemClick += (sender, e) => {
						_countryAdapter.RowButtonClick(e.Position);
					};
					this._mainListView.Adapter = _countryAdapter;
				} else {
					_shopService.ShowErrorMessage(this, response.Data);
				}
			});
		}
		#endregion

        #region Event Handlers
        private void HandleTableRowSelected(object sender, int rowIndex, object data)
        {
            var backIntent = new Intent();
            backIntent.PutExtra (CountryExtraName, _jsonHelper.SerializeObject ((CountryDTO)data));
            SetResult((Result)ActivityResultCode.Country, backIntent);
            Finish();
        }
        #endregion

    }
}
