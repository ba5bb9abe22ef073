/*
 * Activity that lists the cities or towns for a country and state or province and returns the one
 * the user taps. The two IDs come from the launching intent, or from the saved state after
 * recreation, and are written back in OnSaveInstanceState. Each OnResume shows a waiting dialog
 * and requests the list from ShopService. The callback runs on the UI thread, binds a
 * CityTownListAdapter and routes list taps to the adapter. The selected DTO is serialized to JSON
 * into the result intent under CityTownExtraName with result code CityTown, and the activity then
 * finishes.
 */
using Android.App;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.UI.Dialogs;
using QuavoRo.UI;
using System.Collections.Generic;
using QuavoRo.Droid.UI.Adapters;
using Android.Widget;
using QuavoRo.Helpers;
using QuavoRo.Services;
using Android.OS;

namespace QuavoRo.Droid.Screens.Address
{
    [Activity]
    public class CityTownListScreen : BaseScreen
    {
        /// <summary>
        /// Extra key under which the chosen city or town is returned as a JSON string.
        /// </summary>
        public static string CityTownExtraName = "CityTown";

        private IWaitingDialog _waitingDialog;
        private IJsonHelper _jsonHelper;
        private ShopService _shopService;

        private List<CityTownDTO> _cityTownList;
        private CityTownListAdapter _cityTownAdapter;

        private ListView _mainListView;

        private string _countryID;
        private string _stateProvinceID;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _jsonHelper = Container.Resolve<IJsonHelper>();
            _shopService = Container.Resolve<ShopService>();

            // Saved state takes priority over the intent. The keys must match those written in
            // OnSaveInstanceState.
            if (bundle != null)
            {
                _countryID = bundle.GetString("countryID");
                _stateProvinceID = bundle.GetString("stateProvinceID");
            }
            else
            {
                _countryID = Intent.GetStringExtra("countryID");
                _stateProvinceID = Intent.GetStringExtra("stateProvinceID");
            }

            SetContentView(Resource.Layout.city_town_list_screen);

            ViewDidLoad();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString("countryID", _countryID);
            outState.PutString("stateProvinceID", _stateProvinceID);

            base.OnSaveInstanceState(outState);
        }

        public void ViewDidLoad()
        {
            Title = Lang.Get(LangKey.ADDRESS_CITY_TOWN);

            InitializeViewControls();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The list is fetched on every resume, not only on creation.
            LoadList();
        }

        private void InitializeViewControls()
        {
            _mainListView = FindViewById<ListView>(Resource.Id.CityTownListScreenMainListView);
        }

        private void LoadList()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

            _shopService.GetCityTownList(SessionService.Store.ID, _countryID, _stateProvinceID, 
                HandleGetCityTownListCompleted);
        }

        private void HandleGetCityTownListCompleted(RestResponse<BaseResponse<List<CityTownDTO>>> response)
        {
            // View and dialog work is done inside RunOnUiThread, so the service may call back from
            // another thread.
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs a completed transport, a body and ErrorCode 0. Otherwise
                // ShowErrorMessage receives response.Data, which may be null here.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    InitializeViewControls();

                    _cityTownList = response.Data.Data;

                    _cityTownAdapter = new CityTownListAdapter(this, _cityTownList);
                    _cityTownAdapter.TableRowSelected += HandleTableRowSelected;

                    // Taps go through the adapter's RowButtonClick, which raises TableRowSelected
                    // and so reaches HandleTableRowSelected.
                    _mainListView.ItemClick += (sender, e) => {
                        _cityTownAdapter.RowButtonClick(e.Position);
                    };

                    _mainListView.Adapter = _cityTownAdapter;
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        private void HandleTableRowSelected(object sender, int rowIndex, object data)
        {
            Android.Content.Intent result = new Android.Content.Intent();
            result.PutExtra(CityTownExtraName, _jsonHelper.SerializeObject((CityTownDTO)data));
            // The cast passes the enum value, 2002, as the activity result code.
            SetResult((Android.App.Result)ActivityResultCode.CityTown, result);

            Finish();
        }
    }
}
