/*
 * Shows one store location on a Xamarin.Forms page, with a map pin, an address, seven days of
 * opening hours, and call and directions buttons. The constructor wires up the services, and
 * ViewDidLoad themes the header and buttons. OnAppearing either uses the location passed in or
 * fetches it through the shop service, whose callback returns to the main thread before filling
 * the map and labels. The isLoaded flag limits this to one successful fill per page instance.
 * Centering the map depends on the shared _userPosition field: once the user's position is known
 * the map moves there, otherwise it moves to the store.
 */
using System;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationDetailPage : ContentPage
    {
        ISessionService _sessionService;
        IMessageDialog _messageDialog;
        IJsonHelper _jsonHelper;
        IWaitingDialog _waitingDialog;

        ShopService _shopService;
        LocationDTO _location;
        string _locationID;
        /// <summary>
        /// Set only after the map and controls are filled, so a failed or empty fetch leaves it
        /// false and the next OnAppearing tries again.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// Position is a struct, so this starts at 0,0, which MoveToRegion reads as "no user
        /// position yet".
        /// </summary>
        Position _userPosition;

        PermissionStatus locationPermissionStatus;

        /// <summary>
        /// SetLocationMap fills these with a dot decimal separator so they can go straight into the
        /// maps URL query.
        /// </summary>
        string latitude = "";
        string longitude = "";

        #region SelfPermission
        /// <summary>
        /// Starts as Granted and nothing in this class changes it, so a confirmed call goes
        /// straight to the dialer.
        /// </summary>
        PermissionStatus phoneCallPermissionStatus = PermissionStatus.Granted;
        #endregion

        public LocationDetailPage(IWaitingDialog waitingDialog, IJsonHelper jsonHelper, IMessageDialog messageDialog, LocationDTO location, string locationID)
        {
            InitializeComponent();

            _sessionService = Container.Resolve<ISessionService>();
            _shopService = Container.Resolve<ShopService>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _jsonHelper = jsonHelper;
            _messageDialog = messageDialog;
            _location = location;
            _locationID = locationID;
            // Runs after InitializeComponent because it uses named XAML elements, and it inserts
            // the title at index 0 so it sits above the existing content.
            ViewDidLoad();
        }

        public void ViewDidLoad()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            ContentMainLayout.Children.Insert(0, new TitleView(Lang.Get(LangKey.LOCATION), _sessionService.Store.Theme.HeaderBackgroundColor, _sessionService.Store.Theme.HeaderTextColor));
            this.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            CallFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            CallLabel.Text = Lang.Get(LangKey.CALL);

            DirectionFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            DirectionLabel.Text = Lang.Get(LangKey.DIRECTIONS);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The guard stops a second fill when the page reappears, for example after returning
            // from the dialer, which would otherwise add a duplicate pin.
            if (!isLoaded)
            {
                if (_location == null)
                    LoadLocation();
                else
                {
                    SetLocationMap();
                    UpdateViewControls();
                    isLoaded = true;
                }
            }
        }

        public void LoadLocation()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            // The result arrives later through HandleGetLocationCompleted, so the waiting dialog
            // stays visible until that callback hides it.
            _shopService.GetLocation(_sessionService.Store.ID, "", HandleGetLocationCompleted);
        }

        public void OnCallFrameTapped(object sender, EventArgs e)
        {
            _messageDialog.Confirm(Lang.Get(LangKey.CONFIRMATION), Lang.Get(LangKey.CALL_PHONE_CONFIRMATION), Lang.Get(LangKey.YES), Lang.Get(LangKey.NO),
                dismissPositive: () => { CheckPhoneSelfPermission(); });
        }

        public void OnDirectionFrameTapped(object sender, EventArgs e)
        {
            _messageDialog.Confirm(Lang.Get(LangKey.CONFIRMATION), Lang.Get(LangKey.MAP_CONFIRMATION), Lang.Get(LangKey.YES), Lang.Get(LangKey.NO),
                dismissPositive: () =>
                {
                    // Android opens Google Maps and iOS opens Apple Maps; on any other platform
                    // nothing opens. OpenAsync is not awaited.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        Launcher.OpenAsync(new Uri($"http://maps.google.com/?daddr={latitude},{longitude}"));
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        Launcher.OpenAsync(new Uri($"http://maps.apple.com/?daddr={latitude},{longitude}"));
                    }

                });
        }

        #region Handle Methods
        void HandleGetLocationCompleted(RestResponse<BaseResponse<LocationDTO>> response)
        {
            // The service callback may run off the UI thread, so the dialog and all view changes
            // are marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();
                // Success needs a completed transport, a non-null body and error code 0; any other
                // outcome goes to the error branch.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _location = response.Data.Data;
                    // A successful reply with null data fills nothing and leaves isLoaded false.
                    if (_location != null)
                    {
                        SetLocationMap();
                        UpdateViewControls();
                        isLoaded = true;
                    }
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }
        #endregion

        #region Location Map
        public void SetLocationMap()
        {
            if (_location != null)
            {
                // ToString uses the current culture, so under a comma-decimal culture 44,43
                // becomes 44.43 before it is used in the URL.
                latitude = _location.Latitude.ToString().Replace(",", ".");
                longitude = _location.Longitude.ToString().Replace(",", ".");

                LocationMap.HasScrollEnabled = true;
                LocationMap.HasZoomEnabled = true;

                // The label prefers the state or province and falls back to the city when the
                // state is blank.
                Pin pin = new Pin()
                {
                    Type = PinType.Place,
                    Address = $"{_location.Street1} -  {_location.Street2}",
                    Label = !string.IsNullOrWhiteSpace(_location.StateProvince) ? $"{_location.Name} - {_location.StateProvince}" : $"{_location.Name} - {_location.CityLocality}",
                    Position = new Position((double)_location.Latitude, (double)_location.Longitude)
                };
                LocationMap.Pins.Add(pin);
                // CheckLocationSelfPermission is async void and returns at its first await, so the
                // next line first centers on the store. The map re-centers on the user later if a
                // position is found.
                CheckLocationSelfPermission();
                MoveToRegion();

            }

        }

        public void MoveToRegion()
        {


            // A position with either coordinate equal to 0 counts as unknown, and the map then
            // falls back to the store coordinates.
            if (_userPosition.Latitude != 0 && _userPosition.Longitude != 0)
            {

                // Both branches show a 20 km radius, so the zoom level is the same whichever
                // center is chosen.
                LocationMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_userPosition.Latitude, _userPosition.Longitude), Distance.FromKilometers(20)));

            }
            else
            {

                LocationMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position((double)_location.Latitude, (double)_location.Longitude), Distance.FromKilometers(20)));

            }
        }
        #endregion

        #region Control
        public void UpdateViewControls()
        {
            AdresLabel.Text = GetLocationAddress();

            WorkingHourTitleLabel.Text = Lang.Get(LangKey.OPENING_HOURS);
            WorkingHoursListLayout.Children.Clear();
            // Days 0 through 6 are matched against each hour's DayOfWeek. SingleOrDefault gives
            // null for a missing day, which the cell receives as is, and throws if two entries
            // share a day.
            for (int dayOfWeek = 0; dayOfWeek <= 6; dayOfWeek++)
            {
                var hour = _location.Hours.SingleOrDefault(x => x.DayOfWeek == dayOfWeek);

                LocationDetailViewCell cell = new LocationDetailViewCell(dayOfWeek, hour);
                WorkingHoursListLayout.Children.Add(cell);
            }
        }

        /// <summary>
        /// Example: Street1 "Main St", City "Springfield", no state, postal "12345" gives "Main
        /// St\nSpringfield, 12345". Each street line ends with a newline, and line two has no
        /// newline after it.
        /// </summary>
        public string GetLocationAddress()
        {
            string address = string.Empty;
            if (!string.IsNullOrEmpty(_location.Street1))
            {
                address += _location.Street1 + "\n";
            }
            if (!string.IsNullOrEmpty(_location.Street2))
            {
                address += _location.Street2 + "\n";
            }

            //Line 2
            string line2 = string.Empty;
            if (!string.IsNullOrEmpty(_location.CityLocality))
            {
                line2 += _location.CityLocality + ", ";
            }
            if (!string.IsNullOrEmpty(_location.StateProvince))
            {
                line2 += _location.StateProvince + " ";
            }
            if (!string.IsNullOrEmpty(_location.PostalCode))
            {
                line2 += _location.PostalCode;
            }
            // The trailing ", " is left only when the city is the last non-empty part. For
            // example, a city alone gives "Springfield, ", which is trimmed to "Springfield".
            if (line2.EndsWith(", "))
            {
                line2 = line2.Remove(line2.Length - 2, 2);
            }

            if (!string.IsNullOrEmpty(line2))
            {
                address += line2;
            }
            return address;
        }
        #endregion

        #region Permission
        private async void CheckLocationSelfPermission()
        {
            try
            {
                // The status is checked first, and the user is prompted only when it is not
                // granted. The result of the prompt is not stored back in
                // locationPermissionStatus.
                locationPermissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (locationPermissionStatus == PermissionStatus.Granted)
                {
                    // GetUserPosition is also async void, so this MoveToRegion runs before the
                    // position arrives. GetUserPosition moves the map again itself once it has a
                    // fix.
                    GetUserPosition();
                    MoveToRegion();

                }
                else if (locationPermissionStatus != PermissionStatus.Granted)
                {
                    var result = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    if (result == PermissionStatus.Granted)
                    {
                        GetUserPosition();
                        MoveToRegion();

                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
            }
            catch (Exception ex)
            {
                // Any unexpected failure marks the status Unknown; the specific Essentials
                // exceptions above leave it unchanged.
                locationPermissionStatus = PermissionStatus.Unknown;
            }

        }

        /// <summary>
        /// Retrieves the last known location and requests a new location if the last location
        /// could not be determined.
        /// </summary>
        public async void GetUserPosition()
        {
            Location location = null;
            try
            {
                // The cached last-known fix is tried first. Only when it is null does the code
                // request a fresh medium-accuracy fix, waiting up to 10 seconds.
                location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    _userPosition = new Position(location.Latitude, location.Longitude);
                    LocationMap.IsShowingUser = true;
                    MoveToRegion();
                    return;
                }

                location = await Geolocation.GetLocationAsync(new GeolocationRequest
                {
                    DesiredAccuracy = GeolocationAccuracy.Medium,
                    Timeout = TimeSpan.FromSeconds(10)
                });
                if (location != null)
                {
                    _userPosition = new Position(location.Latitude, location.Longitude);
                    LocationMap.IsShowingUser = true;
                    MoveToRegion();
                    return;
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
            }
            catch (Exception ex)
            {
                // Unable to get location
                LocationMap.IsShowingUser = false;
            }

            // Reached when both lookups returned null or an exception was caught. It applies a
            // position only when one was obtained before the exception, and it does not recenter
            // the map.
            if (location != null)
            {
                _userPosition = new Position(location.Latitude, location.Longitude);
                LocationMap.IsShowingUser = true;
            }
        }

        public async void CheckPhoneSelfPermission()
        {
            try
            {
                // Dials only when the status is Granted and the location has a non-blank phone
                // number; otherwise the tap does nothing after the confirmation. Errors from the
                // dialer are caught and ignored.
                if(phoneCallPermissionStatus==PermissionStatus.Granted)
                {
                    if (!string.IsNullOrWhiteSpace(_location.Phone))
                        PhoneDialer.Open(_location.Phone);

                }
                else if(phoneCallPermissionStatus==PermissionStatus.Granted)
                {
                    if (!string.IsNullOrWhiteSpace(_location.Phone))
                        PhoneDialer.Open(_location.Phone);
                }
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }
        #endregion



    }

}
