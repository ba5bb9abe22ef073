/*
 * Shows one store location: its address, working hours and a map marker, plus buttons to call the
 * store or open directions. The LocationDTO comes from the saved bundle or the start intent, or is
 * fetched through ShopService when absent. The map arrives separately through GetMapAsync, so both
 * HandleGetLocationCompleted and OnMapReady place the marker, whichever finds the other already
 * present. A GoogleApiClient is built and connected on each resume and disconnected on pause; once
 * connected it moves the camera to the device's last known position and asks for location updates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Environment = System.Environment;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Provider;
using Android.Support.V4.Content;

namespace QuavoRo.Droid
{
   [Activity]
   public class LocationDetailScreen : BaseScreen, IOnMapReadyCallback ,
                                              GoogleApiClient.IConnectionCallbacks,
                                              GoogleApiClient.IOnConnectionFailedListener,
                                              ILocationListener
   {
      #region IViewController
      
      private IMessageDialog _messageDialog;
      private IJsonHelper _jsonHelper;
      private IWaitingDialog _waitingDialog;
      private ShopService _shopService;
      
      protected override void OnCreate(Bundle bundle)
      {
         base.OnCreate(bundle);
         
         _messageDialog = Container.Resolve<IMessageDialog>();
         _jsonHelper = Container.Resolve<IJsonHelper>();
         _waitingDialog = Container.Resolve<IWaitingDialog>();
         _shopService = Container.Resolve<ShopService>();

         // A saved bundle takes precedence over the intent; from the intent the location JSON is
         // only deserialized when the extra is non-empty, and a null _location makes OnResume
         // fetch it.
         if (bundle != null)
         {
            _locationID = bundle.GetInt("locationID");
            _location = _jsonHelper.DeserializeObject<LocationDTO>(bundle.GetString("location"));
         }
         else
         {
            _locationID = this.Intent.GetIntExtra("locationID", 0);
            if(!String.IsNullOrEmpty(this.Intent.GetStringExtra("location")))
               _location = _jsonHelper.DeserializeObject<LocationDTO>(this.Intent.GetStringExtra("location"));
         }
         
         SetContentView(Resource.Layout.location_detail_screen);
         // Runs after SetContentView because InitializeViewControls looks up views in that layout.
         ViewDidLoad();
      }
      
      /// <summary>
      /// Only asks for the map while the map or the fragment is missing; OnMapReady stores the map,
      /// so later resumes do not request it again.
      /// </summary>
      private void SetupMapIfNeeded()
      {
         if (_googleMap == null || _mapFragment == null)
         {
            _mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.LocationDetailScreenMapFragment);
            _mapFragment.GetMapAsync(this);
         }
      }

      protected override void OnResume()
      {
         base.OnResume();
         SetupMapIfNeeded();
         
         // A new client is built on every resume because OnPause disconnects the previous one;
         // connecting leads to OnConnected or OnConnectionFailed.
         _googleApiClient = new GoogleApiClient.Builder(this).AddApi(LocationServices.API).AddConnectionCallbacks(this)
            .AddOnConnectionFailedListener(this).Build();
         
         _googleApiClient.Connect();
         
         // A location passed in or restored is shown directly; otherwise it is loaded from the
         // service and the controls are filled when the response arrives.
         if(_location == null)
            LoadLocation();
         else
            UpdateViewControls(); 
      }
      #endregion
      
      protected override void OnPause()
      {
         if (_googleApiClient != null)
         {
            // Removing updates needs a connected client, so it is skipped when the connection
            // never completed; Disconnect is called either way.
            if (_googleApiClient.IsConnected)
               LocationServices.FusedLocationApi.RemoveLocationUpdates(_googleApiClient, this);
            _googleApiClient.Disconnect();
         }
         base.OnPause();
      }
      
      #region ViewController Lifecycle
      
      public void ViewDidLoad()
      {
         Title = Lang.Get(LangKey.LOCATION);
         InitializeViewControls();
      }
      #endregion
      
      #region Event Handler
      
      private GoogleApiClient _googleApiClient;

      private int _locationID;
      private LocationDTO _location;
      
      private GoogleMap _googleMap;
      private MapFragment _mapFragment;
      
      private TextView _addressTextView;
      private Button _callButton, _directionsButton;
      private ListView _workingHoursListView;
      private LocationDetailAdapter _locationDetailAdapter;

      /// <summary>
      /// Request codes passed to RequestPermissions and matched in OnRequestPermissionsResult.
      /// </summary>
      private const int LocationRequestCode = 0;
      private const int CallPhoneRequestCode = 1;

      
      #endregion
      
      #region Functions

      private void InitializeViewControls()
      {
         _addressTextView = FindViewById<TextView>(Resource.Id.LocationDetailScreenAddressTextView);
         _callButton = FindViewById<Button>(Resource.Id.LocationDetailScreenCallButton);
         _callButton.Text = Lang.Get(LangKey.CALL);
         _callButton.Click += (c, d) =>
         {
            // The call only proceeds after the user confirms. Below API 23 the permission check is
            // skipped; otherwise a missing CALL_PHONE permission triggers a request, and
            // OnRequestPermissionsResult places the call if it is granted.
            _messageDialog.Confirm(this, Lang.Get(LangKey.CONFIRMATION), Lang.Get(LangKey.CALL_PHONE_CONFIRMATION),
               Lang.Get(LangKey.YES), Lang.Get(LangKey.NO),

               () =>
               {
                  if ((int) Android.OS.Build.VERSION.SdkInt < 23 ||
                      CheckSelfPermission(Android.Manifest.Permission.CallPhone) == Android.Content.PM.Permission.Granted)
                  {
                     // Without a phone number the confirmed action does nothing.
                     if (!String.IsNullOrEmpty(_location.Phone))
                     {
                        var callIntent = new Intent(Intent.ActionCall);
                        callIntent.SetData(Android.Net.Uri.Parse($"tel:{_location.Phone}"));
                        StartActivity(callIntent);  
                     }
                  }
                  else
                  {
                     RequestPermissions(new String[]{Android.Manifest.Permission.CallPhone}, CallPhoneRequestCode);
                  }
               },
               null 
            );
         };
         
         _directionsButton = FindViewById<Button>(Resource.Id.LocationDetailScreenDirectionsButton);
         _directionsButton.Text = Lang.Get(LangKey.DIRECTIONS);
         _directionsButton.Click += (c, d) =>
         {
            _messageDialog.Confirm(this, Lang.Get(LangKey.CONFIRMATION), Lang.Get(LangKey.MAP_CONFIRMATION),
               Lang.Get(LangKey.YES), Lang.Get(LangKey.NO),

               () =>
               {
                  // We use this hack because on some cultures the decimal mark is a comma ','
                  // This makes the lat and lon come before mixed together and messing the URL
                  // The next  `if` is to make sure that whatever we send as the Lat or Lon are valid values
                  
                  if (!String.IsNullOrEmpty(_location.Latitude.ToString()))
                     if (!String.IsNullOrEmpty(_location.Longitude.ToString()))
                     {
                        var intent = new Intent(Intent.ActionView);
                        // Invariant culture keeps the dot as decimal mark, so 46.77 and 23.59 give
                        // q=46.77,23.59 rather than 46,77,23,59; z=12 sets the map zoom.
                        intent.SetData(Android.Net.Uri.Parse(string.Format("http://maps.google.com/maps?q={0},{1}&z=12", Convert.ToString(_location.Latitude, CultureInfo.InvariantCulture), Convert.ToString(_location.Longitude, CultureInfo.InvariantCulture))));
                        StartActivity(intent);
                     }
               },
               null
            );
         };
         
         _workingHoursListView = FindViewById<ListView>(Resource.Id.LocationDetailScreenWorkingHoursListView);
      }
      
      /// <summary>
      /// Shows the waiting dialog that HandleGetLocationCompleted hides; the request uses the
      /// session store's ID with an empty second argument.
      /// </summary>
      public void LoadLocation()
      {
         _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
         _shopService.GetLocation(SessionService.Store.ID, "", HandleGetLocationCompleted);
      }

      public void OnConnected(Bundle connectionHint)
      {
         // The last known position may be null when the device has none yet or location is not
         // allowed; then the camera is left alone.
         Android.Locations.Location lastLocation = null;
         // Either fine or coarse permission is enough to read the last position.
         if ((int) Android.OS.Build.VERSION.SdkInt < 23 || CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted
             || CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted)
            lastLocation = LocationServices.FusedLocationApi.GetLastLocation(_googleApiClient);

         if (lastLocation != null)
         {
            UpdateLocation(new Coordinate(lastLocation.Latitude, lastLocation.Longitude));
         }
         
         // Updates are asked for every 30 seconds at high accuracy, and no faster than every 5
         // seconds.
         LocationRequest locationRequest = LocationRequest.Create();
         locationRequest.SetFastestInterval(5000);
         locationRequest.SetInterval(30000)
            .SetPriority(LocationRequest.PriorityHighAccuracy);
         
         // Unlike the last-position read above, updates are only requested when fine location is
         // granted.
         if ((int) Android.OS.Build.VERSION.SdkInt < 23 || CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
            LocationServices.FusedLocationApi.RequestLocationUpdates(_googleApiClient, locationRequest, this);
      }

      public void OnConnectionSuspended(int cause)
      {
      }

      public void OnConnectionFailed(ConnectionResult result)
      {
      }

      public void OnLocationChanged(Android.Locations.Location location)
      {

      }
      
      /// <summary>
      /// Sets the map type and, if the location is already loaded, places the marker; otherwise
      /// HandleGetLocationCompleted places it when the data arrives.
      /// </summary>
      public void OnMapReady(GoogleMap googleMap)
      {
         this._googleMap = googleMap;
         this._googleMap.MapType = GoogleMap.MapTypeNormal;
         if(_location != null)
            SetLocationMap();
      }
      
      public void OnDisconnected()
      {
      }
      #endregion
      
      #region Events
      
      /// <summary>
      /// Runs on the UI thread because it hides a dialog and touches views. Success needs a
      /// completed request, a response body and ErrorCode 0. A successful response with no location
      /// leaves the screen unchanged, and any other outcome shows the service's error message.
      /// </summary>
      private void HandleGetLocationCompleted (RestResponse<BaseResponse<LocationDTO>> response)
      {
         RunOnUiThread (() => {
            _waitingDialog.Hide ();
            if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) {
               _location = response.Data.Data;

               if (_location != null)
               {
                  if (_googleMap != null)
                     SetLocationMap();
                  UpdateViewControls();
               }
               else
                  return;
            } else {
               _shopService.ShowErrorMessage (this, response.Data);
            }
         });
      }
      
      /// <summary>
      /// Callers only reach this with both _location and _googleMap set. It places a marker titled
      /// with the location's name, turns on the my-location layer when fine location is granted or
      /// requests permission, enables zoom gestures and animates the camera to the store at zoom
      /// 10.
      /// </summary>
      public void SetLocationMap ()
      {
         MarkerOptions markerOptions = new MarkerOptions().SetPosition(new LatLng((double) _location.Latitude, (double) _location.Longitude))
            .SetTitle(_location.Name);
         _googleMap.AddMarker(markerOptions);

         if ((int) Android.OS.Build.VERSION.SdkInt < 23 || CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
         {
            _googleMap.MyLocationEnabled = true;
         }
         else
         {
            // Both permissions are requested together; the answer returns under
            // LocationRequestCode.
            RequestPermissions(new String[] {Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation}, LocationRequestCode);
         }
         
         _googleMap.UiSettings.ZoomGesturesEnabled = true;
         _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng((double) _location.Latitude, (double) _location.Longitude), 10));
         
      }
      
      public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) {
         switch (requestCode)
         {
            // Only the first result is checked, and it belongs to AccessCoarseLocation, the first
            // permission SetLocationMap asks for; when it is granted the my-location layer is
            // turned on.
            case LocationRequestCode:
            {
               // If request is cancelled, the result arrays are empty.
               if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted) {

                  _googleMap.MyLocationEnabled = true;
               } 
               break;
            }
            // Places the call that the confirmed call button could not make before the permission
            // was granted.
            case CallPhoneRequestCode:
            {
               if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted) {
                  var callIntent = new Intent(Intent.ActionCall);
                  callIntent.SetData(Android.Net.Uri.Parse($"tel:{_location.Phone}"));
                  StartActivity(callIntent);  
               } 
               break;
            }
         }
      }
      /// <summary>
      /// Builds up to three lines: Street1, Street2, then city, state and postal code. For example
      /// "12 Main St", "Springfield", "IL" and "62701" give "12 Main St\nSpringfield, IL 62701";
      /// with only a city, "Springfield, " loses its trailing comma and space.
      /// </summary>
      public string GetLocationAddress()
      {
         string address = string.Empty;
         if(!String.IsNullOrEmpty(_location.Street1))
            address += _location.Street1 + "\n";
         if(!String.IsNullOrEmpty(_location.Street2))
            address += _location.Street2 + "\n";
         string addressCity = string.Empty; 
         
         if(!String.IsNullOrEmpty(_location.CityLocality))
            addressCity += _location.CityLocality + ", ";
         if(!String.IsNullOrEmpty(_location.StateProvince))
            addressCity += _location.StateProvince + " ";
         if(!String.IsNullOrEmpty(_location.PostalCode))
            addressCity += _location.PostalCode;
         if(addressCity.EndsWith(", "))
            addressCity = addressCity.Remove(addressCity.Length - 2, 2);
         if(!String.IsNullOrEmpty(addressCity))
            address += addressCity;
         
         return address;
      }

      /// <summary>
      /// A new adapter is built from the current _location on each call, so calling this again
      /// after a reload refreshes the working hours list.
      /// </summary>
      public void UpdateViewControls()
      {
         _addressTextView.Text = GetLocationAddress();
         
         _locationDetailAdapter = new LocationDetailAdapter(this, _location);
         _workingHoursListView.Adapter = _locationDetailAdapter;
         
      }

      /// <summary>
      /// Both this method and SetLocationMap animate the camera to zoom 10, so whichever runs later
      /// decides where the view ends up; with no map yet, nothing moves.
      /// </summary>
      public void UpdateLocation(Coordinate userCoords)
      {
         // If userCoords doesn't exist use the cached coordinates of the store if they exist
         if(userCoords == null)
            userCoords = new Coordinate((double)_location.Latitude, (double)_location.Longitude);
      
         if(_googleMap != null)
            _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(userCoords.Latitude, userCoords.Longitude), 10));
      }
      #endregion
   }
}
