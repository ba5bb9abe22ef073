/*
 * Shows a store's locations as a list and as markers on a Google map. OnResume sets up the map
 * fragment, connects a Google API client for location and loads the locations through ShopService;
 * OnPause stops updates and disconnects. The user's position, from the last known location or the
 * first update, sorts the list by distance. _lastUserCoords keeps a position that arrives before
 * the locations, so the list can use it when the server response comes in. Tapping a row opens
 * LocationDetailScreen with the location as JSON.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.Api;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using System.Collections.Generic;
using Android.Locations;
using QuavoRo.Helpers;
using Android.Gms.Common.Apis;
using Android.Gms.Maps;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Gms.Maps.Model;
using QuavoRo.UI.Dialogs;
using System.Linq;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Zeigt die Standorte an.
    /// </summary>
    [Activity]
    public class LocationListScreen : BaseScreen, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, ILocationListener, IOnMapReadyCallback
    {
        //Services
        private IWaitingDialog                  _waitingDialog;
        private IJsonHelper                     _jsonHelper;
        private ShopService                     _shopService;
        /// <summary>
        /// Stays null until the server response succeeds; the null checks below use this to tell
        /// whether locations have loaded.
        /// </summary>
        private List<LocationDTO>               _locations;

        //Views
        private LocationAdapter                 locationAdapter;
        private GoogleApiClient                 _googleApiClient;
        private GoogleMap                       _googleMap;
        private MapFragment                     _mapFragment;
        private ListView                        _locationListView;

		/// <summary>
		/// Request code passed to RequestPermissions and matched again in
		/// OnRequestPermissionsResult.
		/// </summary>
		private const int LocationRequestCode = 0;

        /// <summary>
        /// Wird aufgerufen wenn der Screen zum ersten mal geladen wird.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

			//Dependency Injection.
			_waitingDialog = Container.Resolve<IWaitingDialog>();
			_jsonHelper =  Container.Resolve<IJsonHelper>();
			_shopService = Container.Resolve<ShopService>();
            
            SetContentView(Resource.Layout.location_list_screen);
            ViewDidLoad();
        }

        private void SetupMapIfNeeded()
        {
            // GetMapAsync reports back through OnMapReady; once that has stored the map, later
            // resumes skip the lookup.
            if (_googleMap == null)
            { 
                _mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.LocationListScreenMapFragment);
                _mapFragment.GetMapAsync(this);
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn der Screen geöffnet wird.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            SetupMapIfNeeded();

			// A new client is built on every resume and disconnected in OnPause, so location
			// callbacks only arrive while the screen is in the foreground.
			_googleApiClient = new GoogleApiClient.Builder(this)
				.AddApi(LocationServices.API)
				.AddConnectionCallbacks(this)
				.AddOnConnectionFailedListener(this)
				.Build();
			_googleApiClient.Connect();

            // The list is fetched only while no locations are loaded; after a successful load,
            // later resumes keep them.
            if (_locations == null)
                LoadList();
        }

        protected override void OnPause()
        {
            if (_googleApiClient != null)
            {
                // Updates are removed only while the client is connected; the client is then
                // disconnected in either case.
                if (_googleApiClient.IsConnected)
                    LocationServices.FusedLocationApi.RemoveLocationUpdates(_googleApiClient, this);
                _googleApiClient.Disconnect();
            }
            base.OnPause();
        }

        public void ViewDidLoad()
        {
			Title = Lang.Get(LangKey.LOCATIONS);

			InitializeViewControls();
        }

        private void InitializeViewControls()
        {
			_locationListView =
			FindViewById<ListView>(Resource.Id.LocationListScreenLocationListView);
			_locationListView.ItemClick += (sender, e) =>
			{
				locationAdapter.RowButtonClick(e.Position);
			};
			_locationListView.Adapter =             locationAdapter;
        }

        private void LoadList()
        {
            //Warten Dialog anzeigen.
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            //Orte holen.
            _shopService.GetLocations(SessionService.Store.ID, HandleGetLocationsCompleted);
        }

		public void OnConnected(Bundle connectionHint)
		{
			// The last known location can be null, for example when no fix exists yet or location
			// is not allowed. The list is then built when the first update or the server response
			// arrives.
			Location lastLocation = null;
			// Below API 23, location permissions are granted at install, so the check stops before
			// CheckSelfPermission, which exists only from API 23. Either fine or coarse permission
			// allows reading the last location.
			if ((int)Build.VERSION.SdkInt < 23 || CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted
				|| CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted)
				lastLocation = LocationServices.FusedLocationApi.GetLastLocation(_googleApiClient);
			if (lastLocation != null)
				UpdateLocationList(new Coordinate(lastLocation.Latitude, lastLocation.Longitude));

			// Asks for high-accuracy updates about every 30 seconds and at most every 5 seconds.
			// They are requested only with fine location permission.
			LocationRequest request = LocationRequest.Create();
			request.SetFastestInterval(5000);
			request.SetInterval(30000).SetPriority(LocationRequest.PriorityHighAccuracy);
            if ((int)Build.VERSION.SdkInt < 23 || CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
				LocationServices.FusedLocationApi.RequestLocationUpdates(_googleApiClient, request, this);
		}

		public void OnConnectionFailed(ConnectionResult result)
		{
		}

		public void OnConnectionSuspended(int cause)
		{
		}

		/// <summary>
		/// Only the first update is used: the flag stays set, so later positions neither re-sort
		/// the list nor move the camera.
		/// </summary>
		public void OnLocationChanged(Location location)
		{
			if (!_isUserLocationUpdated)
			{
				_isUserLocationUpdated = true;
				UpdateLocationList(new Coordinate(location.Latitude, location.Longitude));
			}
		}

		/// <summary>
		/// Markers, zoom and the location layer are set here only if the locations have already
		/// arrived. Otherwise SetMapLocations does this when the response comes in, so whichever of
		/// the two runs second adds the markers.
		/// </summary>
		public void OnMapReady(GoogleMap googleMap)
		{
			_googleMap = googleMap;
			_googleMap.MapType = GoogleMap.MapTypeNormal;
			if (_locations != null)
			{
				foreach (var item in _locations)
				{
					var marker = new MarkerOptions().SetPosition(new LatLng(item.Latitude, item.Longitude)).SetTitle(item.Name);
					_googleMap.AddMarker(marker);
				}
				if (_locations.Count > 0)
				_googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(_locations[0].Latitude,
					_locations[0].Longitude), 10));
				_googleMap.UiSettings.ZoomGesturesEnabled = true;
                // Without fine permission on API 23 and later, both location permissions are
                // requested, and the answer arrives in OnRequestPermissionsResult.
                if ((int)Build.VERSION.SdkInt < 23 || CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
					_googleMap.MyLocationEnabled = true;
				else
					RequestPermissions(new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation }, LocationRequestCode);
			}
		}

		public void OnDisconnected()
		{
		}

        /// <summary>
        /// Moves the camera to the given position at zoom 10 and rebuilds the list with distances
        /// from that position. With no position and a non-empty list, the first location is used as
        /// the reference point. If the locations have not loaded yet, the position is only kept in
        /// _lastUserCoords.
        /// </summary>
        public void UpdateLocationList(Coordinate userCoords)
		{
            if (userCoords == null && _locations.Count > 0)
                userCoords = new Coordinate(_locations[0].Latitude, _locations[0].Longitude);

            if (_googleMap != null && userCoords != null)
			    _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(userCoords.Latitude,
				    userCoords.Longitude), 10));
			if (_locations != null)
				{

				// The adapter is rebuilt on each call and attached to the ListView again, with row
				// selections routed to HandleTableRowSelected.
				locationAdapter = new LocationAdapter(this, GetLocationDistanceList(userCoords));
				locationAdapter.TableRowSelected      += HandleTableRowSelected;
				_locationListView.Adapter = locationAdapter;
				}
			else
				_lastUserCoords = userCoords;
		}

		private Coordinate _lastUserCoords;
		private bool _isUserLocationUpdated;

		/// <summary>
		/// Pairs every location with its distance in kilometres from userCoords and records
		/// userCoords as the last position. Without coordinates, each distance is null and the list
		/// is sorted by name. Otherwise it is sorted by ascending distance, so a location at the
		/// user's own position, with distance 0, comes first.
		/// </summary>
		private List<Tuple<LocationDTO, double?>> GetLocationDistanceList(Coordinate userCoords)
		{
			_lastUserCoords = userCoords;
			var temp = new List<Tuple<LocationDTO, double?>>();
			foreach (var location in _locations)
			{
				Tuple<LocationDTO, double?> tuple;
                if (userCoords != null)
				{
					var distance = MapHelper.Distance(new Coordinate(userCoords.Latitude,
						userCoords.Longitude),
						new Coordinate(location.Latitude, location.Longitude), UnitsOfLength.Kilometer);
					tuple = new Tuple<LocationDTO, double?>(location, distance);
				}
                else
                {
					tuple = new Tuple<LocationDTO, double?>(location, null);
                }
				temp.Add(tuple);
			}
			if (userCoords == null)
                return temp.OrderBy(x => x.Item1.Name).ToList();
            else
                return temp.OrderBy(x => x.Item2).ToList();
		}

        /// <summary>
        /// All work is posted to the UI thread so the dialog, map and list can be touched there.
        /// Success needs a completed request, a non-null body and ErrorCode 0. Anything else shows
        /// the service's error message and leaves _locations null, so the list is requested again
        /// on the next resume.
        /// </summary>
        private void HandleGetLocationsCompleted(RestResponse<BaseResponse<List<LocationDTO>>> response)
        {
            RunOnUiThread(new Action(() =>
            {
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed
                && response.Data != null
                && response.Data.ErrorCode == 0)
                {
                    _locations = response.Data.Data;
                    SetMapLocations();
                    // Uses a position that arrived before the response if there is one; otherwise
                    // the first location is the reference.
                    UpdateLocationList(_lastUserCoords);
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            }));
        }

        /// <summary>
        /// Repeats the marker, camera and permission steps of OnMapReady, for the case where the
        /// map was ready before the locations arrived.
        /// </summary>
        private void SetMapLocations()
        {
            if (_locations != null && _googleMap != null)
            {
                foreach (var item in _locations)
                {
                    var marker = new MarkerOptions().SetPosition(new LatLng(item.Latitude, item.Longitude)).SetTitle(item.Name);
                    _googleMap.AddMarker(marker);
                }
                if (_locations.Count > 0)
                _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(_locations[0].Latitude,
                    _locations[0].Longitude), 10));
                _googleMap.UiSettings.ZoomGesturesEnabled = true;
                if ((int)Build.VERSION.SdkInt < 23 || CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
                    _googleMap.MyLocationEnabled = true;
                else
                    RequestPermissions(new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation }, LocationRequestCode);
            }
		}

        private void HandleTableRowSelected(object sender, int rowIndex, object data)
        {
            // Row data is the location and distance pair built by GetLocationDistanceList. Only
            // the location is serialized into the "location" extra for LocationDetailScreen.
            var location = ((Tuple<LocationDTO, double?>)data).Item1;
            var intent = new Intent(this, typeof(LocationDetailScreen));
            intent.PutExtra("location", _jsonHelper.SerializeObject(location));
            StartActivity(intent);
        }

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			// Only the first result is checked, which belongs to AccessCoarseLocation, the first
			// permission in the request array.
			if (requestCode == LocationRequestCode && grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
			{
				_googleMap.MyLocationEnabled = true;
			}
		}
    }
}
