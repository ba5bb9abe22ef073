/*
 * Shows a store's locations as map pins and as a bound list, and opens a detail page when one is
 * chosen. The constructor builds the themed header and map settings and subscribes to "location"
 * messages from list cells. OnAppearing loads the list only while _locations is null, and the
 * completion callback returns to the main thread, stores the data, adds pins and binds the list.
 * Adding pins then checks or requests when-in-use location permission, reads the device position
 * and centres the map on the user or, failing that, on the first location. _userPosition is the
 * state shared between GetUserPosition and MoveToRegion.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms.Xaml;

using System.Collections.Generic;
using QuavoRo.DTO;
using QuavoRo.Network;
using Xamarin.Forms.Maps;
using Unity;
using Unity.Resolution;
using Position = Xamarin.Forms.Maps.Position;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationListPage : ContentPage
    {
        #region private vars
        private ISessionService _sessionService;
        private IWaitingDialog _waitingDialog;
        private IJsonHelper _jsonHelper;
        private ShopService _shopService;
        private List<LocationDTO> _locations;
        private Coordinate _lastUserCoords;
        private Position _userPosition;
        
        //for location authorization
        private const int LocationRequestCode = 0;
        PermissionStatus locationPermissionStatus;
        #endregion

        #region constructor
        public LocationListPage(ISessionService sessionService, IWaitingDialog waitingDialog, IJsonHelper jsonHelper, ShopService shopService)
        {
            InitializeComponent();
            this._sessionService = sessionService;
            this._waitingDialog = waitingDialog;
            this._jsonHelper = jsonHelper;
            this._shopService = shopService;
            ViewDidLoad();
            SubscribeLocationPage();

        }
        #endregion

        #region view
        public void ViewDidLoad()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // The header is inserted at index 0 so it sits above the content declared in XAML; its
            // colours and the page background come from the current session store's theme.
            ContentMainLayout.Children.Insert(0, new TitleView(Lang.Get(LangKey.LOCATIONS), this._sessionService.Store.Theme.HeaderBackgroundColor, this._sessionService.Store.Theme.HeaderTextColor));
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            LocationMap.HasScrollEnabled = true;
            LocationMap.HasZoomEnabled = true;
        }

        /// <summary>
        /// Setting SelectedItem back to null at the end raises this event again with a null item,
        /// which the early return absorbs; the reset also lets the same row be tapped twice in a
        /// row.
        /// </summary>
        void MainLocationListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            var selectedlocation = (LocationDTO)e.SelectedItem;
            // The ParameterOverride names are matched against the detail page constructor's
            // parameter names when the container builds it.
            var locationDetailPage =
                Container.Resolve<LocationDetailPage>(new ParameterOverride("location", selectedlocation), new ParameterOverride("locationID", ""));
            Navigation.PushAsync(locationDetailPage);

            ((ListView)sender).SelectedItem = null;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // _locations is assigned only on a successful response, so a failed load is retried
            // the next time the page appears, while a loaded list is not fetched again.
            if (_locations == null)
            {
                LoadList();
            }
        }
        private void LoadList()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _shopService.GetLocations(_sessionService.Store.ID, this.HandleGetLocationsCompleted);
        }

        private void HandleGetLocationsCompleted(RestResponse<BaseResponse<List<LocationDTO>>> response)
        {
            // The service reports through this callback, and the dialog, map and list are only
            // touched inside the main-thread block.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs a completed transport, a non-null body and ErrorCode 0; any other
                // case hands response.Data, which may be null, to the service's error display.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null &&
                    response.Data.ErrorCode == 0)
                {
                    _locations = response.Data.Data;
                    SetMapLocations();
                    UpdateLocationList();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }
        /// <summary>
        /// Pins are added without clearing the map first, once per successful load. The label uses
        /// StateProvince when it is not blank, else CityLocality: Name "Central" with a blank
        /// StateProvince and CityLocality "Springfield" gives "Central - Springfield".
        /// </summary>
        public void SetMapLocations()
        {
            if (_locations != null)
            {
                foreach (var location in _locations)
                {
                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Address = string.Format("{0} -  {1}", location.Street1, location.Street2),
                        Label = !String.IsNullOrWhiteSpace(location.StateProvince)
                            ? string.Format("{0} - {1}", location.Name, location.StateProvince)
                            : string.Format("{0} - {1}", location.Name, location.CityLocality),
                        Position = new Position((double) location.Latitude, (double) location.Longitude)
                    };
                    
                    // Coordinates are cast to double before building each Position.
                    LocationMap.Pins.Add(pin);
                }
                //check if we have permission
                CheckLocationSelfPermission();
            }
        }

        public void MoveToRegion()
        {
            // A Position left at its default has latitude and longitude 0, so a zero in either one
            // counts as no user fix. The fallback centres on the first location and expects
            // _locations to hold at least one entry; both branches use a 20 km radius.
            if(_userPosition.Latitude!=0 && _userPosition.Longitude!=0){
                LocationMap.MoveToRegion(
                    MapSpan.FromCenterAndRadius(
                        new Position(_userPosition.Latitude, _userPosition.Longitude), Distance.FromKilometers(20)));
            }
            else
            {
                LocationMap.MoveToRegion(
                               MapSpan.FromCenterAndRadius(
                                   new Position((double) _locations[0].Latitude, (double) _locations[0].Longitude), Distance.FromKilometers(20)));
            }
        }
        
        public void UpdateLocationList()
        {
            if (_locations != null)
            {
                BindableLayout.SetItemsSource(MainLocationListLayout, _locations);
            }
        }

        #endregion

        #region click events
        /// <summary>
        /// Pops this page with animation.
        /// </summary>
        public void OnBackButtonTapped(object sender, EventArgs e)
        {
            this.Navigation.PopAsync(true);
        }

        /// <summary>
        /// GetUserPosition is async void and is not awaited, so the MoveToRegion that follows
        /// usually runs before a fix arrives and centres on the first location; GetUserPosition
        /// recentres on the user itself once a position is found. When permission is neither held
        /// nor granted on request, nothing is moved.
        /// </summary>
        private async void CheckLocationSelfPermission()
        {
            try
            {
                locationPermissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (locationPermissionStatus == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    //if granted, get the current position
                    GetUserPosition();
                    MoveToRegion();
                }
                else if (await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>() ==
                         PermissionStatus.Granted)
                {
                    //if request granted, get the current position
                    GetUserPosition();
                    MoveToRegion();
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
                // Unable to get location
                locationPermissionStatus = PermissionStatus.Unknown;
            }
        }
        /// <summary>
        /// Tries the cached last known location first and only asks for a fresh medium-accuracy
        /// fix, with a 10-second timeout, when none is cached.
        /// </summary>
        public async void GetUserPosition()
        {
            Xamarin.Essentials.Location location = null;
            try
            {
                location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    _userPosition = new Position(location.Latitude, location.Longitude);
                    LocationMap.IsShowingUser = true;
                }
                else
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                    location = await Geolocation.GetLocationAsync(request);
                    if (location != null)
                    {
                        _userPosition = new Position(location.Latitude, location.Longitude);
                        LocationMap.IsShowingUser = true;
                    }
                } 
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
                // Only the general catch turns off the user marker; the three specific location
                // exceptions are ignored and leave the map as it is.
                LocationMap.IsShowingUser = false;
                // Unable to get location
            }
            // Any fix obtained in either branch ends here, where the map is recentred on the user.
            if (location != null)
            {
                _userPosition = new Position(location.Latitude, location.Longitude);
                LocationMap.IsShowingUser = true;
                MoveToRegion();
            }
        }
        
        public void SubscribeLocationPage()
        {
            // Cells send the message under the key "location" with the chosen LocationDTO, and the
            // handler opens the same detail page as a list selection does.
            MessagingCenter.Subscribe<LocationListViewCell, LocationDTO>(this, "location", (load, selectedLocation) =>
            {
                var locationDetailPage =
                    Container.Resolve<LocationDetailPage>(
                        new ParameterOverride("location", selectedLocation),
                        new ParameterOverride("locationID", ""));
                this.Navigation.PushAsync(locationDetailPage);
            });
        }
        #endregion
    }
}
