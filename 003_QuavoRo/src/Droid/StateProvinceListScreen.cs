/*
 * Lets the user pick a state or province of one country. The country ID comes from the launching
 * intent or a restored bundle. On each resume, the list is fetched from ShopService for the
 * current store while a waiting dialog shows. A tapped row goes back to the caller as a JSON
 * string in the result intent, and then the screen closes. Services are resolved in OnCreate, so
 * they exist before OnResume first calls LoadList.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using QuavoRo.UI;
using QuavoRo.Helpers;
using QuavoRo.Network;
using System.Collections.Generic;
using QuavoRo.Services;
using QuavoRo.DTO;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Droid
{
	[Activity()]
	public class StateProvinceListScreen : BaseScreen
	{

		#region Extra Name
		/// <summary>
		/// Key under which the caller reads the JSON-serialized selection.
		/// </summary>
		public static string StateProvinceExtraName = "StateProvince";
		#endregion

		#region Props
		private IWaitingDialog _waitingDialog;
		private IJsonHelper _jsonHelper;
		private ShopService _shopService;
		private List<StateProvinceDTO> _stateProvinceList;
		private StateProvinceListAdapter _stateProvinceAdapter;
		private ListView _mainListView;
		private string _countryID;
		#endregion

		#region Override Method
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_waitingDialog = Container.Resolve<IWaitingDialog>();
			_jsonHelper = Container.Resolve<IJsonHelper>();
			_shopService = Container.Resolve<ShopService>();

			// Restore from bundle
			if (bundle != null)
			{
				// A restored bundle takes precedence over the intent, so the ID saved in
				// OnSaveInstanceState survives recreation of the activity.
				_countryID = bundle.GetString ("countryID");
			}
			else 
			{
				_countryID = this.Intent.GetStringExtra ("countryID");
			}

			// Set our view from the layout resource
			SetContentView(Resource.Layout.state_province_list_screen);

			// Process
			ViewDidLoad();
		}
		#endregion

		#region Override Method
		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutString ("countryID", _countryID);

			base.OnSaveInstanceState(outState);
		}
		#endregion

		#region ViewDidLoad
		public void ViewDidLoad()
		{
			// Set Title
			Title = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);

			// Load View
			InitializeViewControls();
		}
		#endregion

		#region OnResume
		protected override void OnResume()
		{
			base.OnResume();

			// Load List
			LoadList();
		}
		#endregion

		#region InitializeViewControls
		private void InitializeViewControls()
		{
			_mainListView = FindViewById<ListView>(Resource.Id.StateProvinceListScreenMainListView);
		}
		#endregion

		#region Load List
		private void LoadList()
		{
			// Display
			_waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

			// Call Service
			_shopService.GetStateProvinceList(SessionService.Store.ID, _countryID, HandleGetStateProvinceListCompleted);
		}
		#endregion

		#region Handle Service - Get State Province List
		private void HandleGetStateProvinceListCompleted (RestResponse<BaseResponse<List<StateProvinceDTO>>> response)
		{
			// The handler's UI work, hiding the dialog and binding the adapter, is marshalled onto
			// the UI thread.
			RunOnUiThread (() => {

				// Close Dialog
				_waitingDialog.Hide();

				// Check for success
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) 
				{
					// Active View
					InitializeViewControls();

					// Cache data
					_stateProvinceList = response.Data.Data;

					// Prepare Adapter
					_stateProvinceAdapter = new StateProvinceListAdapter(this, _stateProvinceList);
					_stateProvinceAdapter.TableRowSelected += HandleTableRowSelected;
					// Item clicks are routed through the adapter, which looks up the row's item
					// and raises TableRowSelected to HandleTableRowSelected.
					_mainListView.ItemClick += (sender, e) =>
					{
						_stateProvinceAdapter.RowButtonClick(e.Position);
					};

					// Binding Adapter
					_mainListView.Adapter = _stateProvinceAdapter;
				}
				else 
				{
					// Reached when the call did not complete, returned no data or returned a
					// non-zero error code; the list is left as it was.
					_shopService.ShowErrorMessage (this, response.Data);
				}
			});
		}
		#endregion

		#region Handle Events
		void HandleTableRowSelected (object sender, int rowIndex, object data)
		{
			var item = (StateProvinceDTO)data;

			// Return
			var resultIntent = new Intent();
			resultIntent.PutExtra(StateProvinceExtraName, _jsonHelper.SerializeObject(item));
			// The result code is the StateProvince value, which the caller can match; Finish then
			// returns control to it.
			SetResult((Result)ActivityResultCode.StateProvince, resultIntent);
			Finish ();
		}
		#endregion
	}
}
