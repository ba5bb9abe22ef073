// Stand-in for Google Play services (see Android.csproj), as a device that has them: the API
// client connects, the fused location provider gives the device's fixed position once the user
// allowed location (QUAVORO_DEVICE_LOCATION="latitude,longitude", else 41.0370,28.9850) and
// refuses it, as Play services do, before that; a map records its markers and camera for the
// device screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Maps.Model;
using Android.OS;
using AndroidHost;

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        private readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IsConnected = true;
            UiLoop.Post(() =>
            {
                if (IsConnected)
                {
                    _callbacks.ForEach(c => c.OnConnected(null));
                }
            });
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly GoogleApiClient _client = new GoogleApiClient();

            public Builder(Context context)
            {
            }

            public Builder AddApi(Api api) => this;

            public Builder AddConnectionCallbacks(IConnectionCallbacks listener)
            {
                _client._callbacks.Add(listener);
                return this;
            }

            /// <summary>
            /// The listener is dropped, since connecting never fails here.
            /// </summary>
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) => this;

            public GoogleApiClient Build() => _client;
        }
    }
}

namespace Android.Gms.Location
{
    public interface ILocationListener
    {
        void OnLocationChanged(Android.Locations.Location location);
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;

        public static LocationRequest Create() => new LocationRequest();

        /// <summary>
        /// Interval, fastest interval and priority are ignored; updates do not follow this schedule
        /// as they do with Play services.
        /// </summary>
        public LocationRequest SetInterval(long millis) => this;

        public LocationRequest SetFastestInterval(long millis) => this;

        public LocationRequest SetPriority(int priority) => this;
    }

    public interface IFusedLocationProviderApi
    {
        Android.Locations.Location GetLastLocation(GoogleApiClient client);

        void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);

        void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
    }

    public static class LocationServices
    {
        public static Api API { get; } = new Api();

        public static IFusedLocationProviderApi FusedLocationApi { get; } = new FusedLocationProvider();

        private class FusedLocationProvider : IFusedLocationProviderApi
        {
            /// <summary>
            /// The device's position; refused before the user allowed location.
            /// </summary>
            public Android.Locations.Location GetLastLocation(GoogleApiClient client)
            {
                if (ActivityManager.CheckPermission(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted)
                {
                    throw new Java.Lang.SecurityException("Client must have ACCESS_FINE_LOCATION permission to request location.");
                }
                // This is never null here, whereas Play services give null when no fix is known
                // yet.
                var position = Xamarin.Essentials.DeviceEvents.Position();
                return new Android.Locations.Location(position.Latitude, position.Longitude);
            }

            /// <summary>
            /// One update, the device's position, while the client stays connected.
            /// </summary>
            public void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
            {
                var location = GetLastLocation(client);
                UiLoop.Post(() =>
                {
                    if (client.IsConnected)
                    {
                        listener.OnLocationChanged(location);
                    }
                });
            }

            /// <summary>
            /// Nothing is removed, so an update already posted is still delivered while the client
            /// stays connected; Play services stop delivering after removal.
            /// </summary>
            public void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
            {
            }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        public Marker(MarkerOptions options)
        {
            Options = options;
        }

        public MarkerOptions Options { get; }
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class CameraUpdate : Java.Lang.Object
    {
        public CameraUpdate(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }

        public float Zoom { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom);
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomGesturesEnabled { get; set; }
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        public List<Marker> Markers { get; } = new List<Marker>();

        public CameraUpdate Camera { get; private set; }

        public int MapType { get; set; }

        /// <summary>
        /// Setting this needs no location permission here; Google Maps throws a SecurityException
        /// without it.
        /// </summary>
        public bool MyLocationEnabled { get; set; }

        public UiSettings UiSettings { get; } = new UiSettings();

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            Markers.Add(marker);
            return marker;
        }

        public void AnimateCamera(CameraUpdate update)
        {
            // The camera jumps to the update at once, without the animation Google Maps runs.
            Camera = update;
        }

        public override string ToString() => "map: " + string.Join(", ", Markers.ConvertAll(m => m.Options.Title + " @" + m.Options.Position))
            + (Camera == null ? "" : "; camera " + Camera.Target + " zoom " + Camera.Zoom) + (MyLocationEnabled ? "; my location shown" : "");
    }

    /// <summary>
    /// The map of a layout's &lt;fragment&gt;; ready once the activity has run its callbacks.
    /// </summary>
    public class MapFragment : Fragment
    {
        public GoogleMap Map { get; } = new GoogleMap();

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            UiLoop.Post(() => callback.OnMapReady(Map));
        }
    }
}
