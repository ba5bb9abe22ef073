/*
 * Lets the user pick a state or province of one country for the current store. When the page
 * appears it shows a waiting dialog and asks the shop service for the list; the callback hides the
 * dialog and fills the list view, or shows the service's error message. Picking an item raises
 * StateProvinceSelected and pops the page.
 */
using System.Collections.Generic;
using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StateProvincePage : ContentPage
    {
        private IWaitingDialog _waitingDialog;
        private ISessionService _sessionService;
        private ShopService _shopService;
        private List<StateProvinceDTO> _stateProvinceList;
        private string _countryID;

        public event StateProvinceSelectedHandler StateProvinceSelected;

        public StateProvincePage(ISessionService sessionService,
            ShopService shopService,
            IWaitingDialog waitingDialog, string countryID)
        {
            InitializeComponent();

            _sessionService = sessionService;
            _shopService = shopService;
            _waitingDialog = waitingDialog;
            _countryID = countryID;

            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));

            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            // Selecting a row is the only way this page reports a result to its caller.
            MainListView.ItemSelected += MainListView_ItemSelected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_stateProvinceList is null)
            {
                LoadList();
            }
        }

        
        private void LoadList()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

            _shopService.GetStateProvinceList(_sessionService.Store.ID,
                _countryID, HandleGetStateProvinceCompleted);
        }

        private void HandleGetStateProvinceCompleted(Network.RestResponse<
            DTO.BaseResponse<List<DTO.StateProvinceDTO>>> response)
        {
            // The dialog and list view are updated on the UI thread, whichever thread the service
            // uses for its callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs a completed request, a response body, and an error code of zero;
                // anything else goes to the error message.
                if (response.ResponseStatus ==
                    Network.RestResponseStatus.Completed &&
                    response.Data != null &&
                    response.Data.ErrorCode == 0)
                {
                    // Resize list
                    int itemHeight = 50;
                    // Sizes the list to fit every row with no inner scrolling: 12 items at 50 each
                    // give a height of 600.
                    MainListView.HeightRequest = response.Data.Data.Count * itemHeight;

                    MainListView.ItemsSource = response.Data.Data;
                    return;
                }

                _shopService.ShowErrorMessage(response.Data);
            });
        }

        private void MainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The event is raised before the pop, so subscribers get the chosen item while this
            // page is still on the stack.
            OnStateProvincenSelected((StateProvinceDTO) e.SelectedItem);
            Navigation.PopAsync();
        }

        public void OnStateProvincenSelected(StateProvinceDTO data)
        {
            // With no subscribers the selection is ignored.
            StateProvinceSelected?.Invoke(this, data);
        }
    }
}
