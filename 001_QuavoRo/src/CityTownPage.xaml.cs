/*
 * Loads the city/town list for the store, country and state/province from the shop service the
 * first time the page appears, and shows it in a list sized to fit its rows. A waiting dialog
 * covers the request and is hidden on the main thread before the list or an error message is
 * shown. Tapping an item raises CityTownSelected with that item and pops the page off the
 * navigation stack.
 */
using System.Collections.Generic;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CityTownPage : ContentPage
    {
        public event CityTownSelectedHandler CityTownSelected;

        private IWaitingDialog _waitingDialog;
        private ShopService _shopService;
        private ISessionService _sessionService;
        
        private List<CityTownDTO> _cityTownList;
        private string _countryID;
        private string _stateProvinceID;

        public CityTownPage(ISessionService sessionService, ShopService shopService, IWaitingDialog waitingDialog, string countryID, string stateProvinceID)
        {
            InitializeComponent();

            _stateProvinceID = stateProvinceID;
            _countryID = countryID;

            _sessionService = sessionService;
            _shopService = shopService;

            _waitingDialog = waitingDialog;

            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            MainListView.ItemSelected += MainListView_ItemSelected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // _cityTownList is set only after a successful load, so a later appearance fetches
            // again only if the earlier request failed.
            if (_cityTownList == null)
            {
                LoadList();
            }
        }

        #region Service

        private void LoadList()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

            _shopService.GetCityTownList(_sessionService.Store.ID, _countryID, _stateProvinceID, HandleGetCityTownCompleted);
        }

        private void HandleGetCityTownCompleted(RestResponse<BaseResponse<List<CityTownDTO>>> response)
        {
            // The dialog and list view are updated inside a block posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _cityTownList = response.Data.Data;
                    var itemHeight = 50;
                    // Each row is counted as 50 units high, so 12 cities give a HeightRequest of
                    // 600.
                    MainListView.HeightRequest = (response.Data.Data.Count * itemHeight);
                    MainListView.ItemsSource = response.Data.Data;
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }
        #endregion

        private void MainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // If the selection is cleared, the cast yields null; that null is still passed to
            // subscribers and the page still pops.
            var data = e.SelectedItem as CityTownDTO;
            OnCityTownSelected(data);
            Navigation.PopAsync();
        }

        public void OnCityTownSelected(CityTownDTO data)
        {
            // With no subscribers the selection is dropped and nothing is raised.
            if (CityTownSelected != null)
            {
                CityTownSelected(this, data);
            }
        }

    }
}
