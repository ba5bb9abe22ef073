/*
 * Shows the countries available to the session's current store and reports the one the user picks.
 * Each time the page appears, it shows a waiting dialog and asks the shop service for the country
 * list. The callback hides the dialog, then either fills and sizes the list or shows the service's
 * error message. Picking a row raises CountrySelected with that country and then leaves the page.
 */
using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountryPage : ContentPage
    {
        private IWaitingDialog _waitingDialog = null;

        private ShopService _shopService = null;

        private ISessionService _sessionService = null;

        /// <summary>
        /// Raised with the chosen country just before the page is popped.
        /// </summary>
        public event CountrySelectedHandler CountrySelected;

        public CountryPage(ISessionService sessionService, ShopService shopService, IWaitingDialog waitingDialog)
        {
            InitializeComponent();
            _sessionService = sessionService;
            _shopService = shopService;
            _waitingDialog = waitingDialog;
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            Title = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.ADDRESS_COUNTRY);
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.BACK));
            MainListView.ItemSelected += MainListView_ItemSelected;
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so the list is fetched again whenever the page becomes
            // visible.
            LoadList();
            base.OnAppearing();
        }

        private void LoadList()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _shopService.GetCountryList(_sessionService.Store.ID, HandleGetCountryCompleted);
        }

        private void HandleGetCountryCompleted(Network.RestResponse<BaseResponse<System.Collections.Generic.List<CountryDTO>>> response)
        {
            // The service callback is marshalled to the main thread because it touches the dialog
            // and the list view.
            Device.BeginInvokeOnMainThread
            (
                () =>
                {
                    _waitingDialog.Hide();
                    if (response.ResponseStatus == Network.RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                    {
                        int itemHeight = 50;
                        // The list is sized to fit all rows, e.g. 12 countries at 50 each gives a
                        // height of 600.
                        MainListView.HeightRequest = response.Data.Data.Count * itemHeight;
                        MainListView.ItemsSource = response.Data.Data;
                    }
                    else
                    {
                        // This branch also covers transport failures, where Data may be null.
                        _shopService.ShowErrorMessage(response.Data);
                    }
                });
        }

        private void MainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // If the selected item is not a CountryDTO, the cast gives null and subscribers
            // receive null.
            OnCountrySelected(e.SelectedItem as CountryDTO);
            Navigation.PopAsync();
        }

        public void OnCountrySelected(CountryDTO data)
        {
            CountrySelected?.Invoke(this, data);
        }
    }
}
