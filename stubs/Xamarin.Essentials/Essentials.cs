// Stand-in for Xamarin.Essentials 1.8.1, whose netstandard build throws
// NotImplementedInReferenceAssemblyException for the device APIs: the members the app calls, as a
// phone would answer them. What the app asks of the device (opened URLs, dialled numbers,
// permission prompts) is written to DeviceEvents.All, so the device screen can show it. The
// device's position is a fixed setting: QUAVORO_DEVICE_LOCATION="latitude,longitude".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// What the app asked of the device, in order, and how the user answers permission prompts.
    /// </summary>
    public static class DeviceEvents
    {
        public static List<string> All { get; } = new List<string>();

        public static PermissionStatus PermissionAnswer { get; set; } = PermissionStatus.Granted;

        /// <summary>
        /// Where the device is: the setting QUAVORO_DEVICE_LOCATION ("latitude,longitude").
        /// </summary>
        public static Location Position()
        {
            var setting = Environment.GetEnvironmentVariable("QUAVORO_DEVICE_LOCATION") ?? "41.0370,28.9850";
            var parts = setting.Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A new device: no events, no permission asked yet.
        /// </summary>
        public static void Reset()
        {
            lock (All)
            {
                All.Clear();
            }
            PermissionAnswer = PermissionStatus.Granted;
            Permissions.Reset();
        }

        internal static void Record(string text)
        {
            lock (All)
            {
                All.Add(text);
            }
        }
    }

    public enum DevicePlatform
    {
        Unknown,
        Android,
        iOS
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android in this stub, whereas the real DeviceInfo reports the platform the app is
        /// running on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static string VersionString => "10";
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// A 1080 x 1920 pixel screen at density 3, i.e. 360 x 640 device-independent units.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3);
    }

    public static class Browser
    {
        /// <summary>
        /// Only records the address in DeviceEvents.All, where the real Browser opens it in a
        /// browser.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            DeviceEvents.Record("browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            DeviceEvents.Record("opened: " + uri);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns true for any absolute URI and only records it, while the real TryOpenAsync
        /// returns false when no app on the device can open the URI.
        /// </summary>
        public static Task<bool> TryOpenAsync(string uri)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out var parsed))
            {
                return Task.FromResult(false);
            }
            DeviceEvents.Record("opened: " + parsed);
            return Task.FromResult(true);
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            DeviceEvents.Record("dialled: " + number);
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public static class Permissions
    {
        private static readonly Dictionary<Type, PermissionStatus> _statuses = new Dictionary<Type, PermissionStatus>();

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (_statuses)
            {
                return Task.FromResult(_statuses.TryGetValue(typeof(TPermission), out var status) ? status : PermissionStatus.Unknown);
            }
        }

        /// <summary>
        /// Shows the prompt once; the user's answer (DeviceEvents.PermissionAnswer) is kept.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            // No prompt is shown: the first request takes DeviceEvents.PermissionAnswer, and that
            // status is kept for later requests unless it is Unknown. The real RequestAsync asks
            // the user through the system dialog.
            lock (_statuses)
            {
                if (!_statuses.TryGetValue(typeof(TPermission), out var status) || status == PermissionStatus.Unknown)
                {
                    status = DeviceEvents.PermissionAnswer;
                    _statuses[typeof(TPermission)] = status;
                    DeviceEvents.Record("permission " + typeof(TPermission).Name + ": " + status);
                }
                return Task.FromResult(status);
            }
        }

        internal static void Reset()
        {
            lock (_statuses)
            {
                _statuses.Clear();
            }
        }

        internal static PermissionStatus StatusOf<TPermission>()
        {
            lock (_statuses)
            {
                return _statuses.TryGetValue(typeof(TPermission), out var status) ? status : PermissionStatus.Unknown;
            }
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(CurrentLocation());
        }

        /// <summary>
        /// The accuracy and timeout in the request are ignored, and the fixed position comes back
        /// at once.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return Task.FromResult(CurrentLocation());
        }

        private static Location CurrentLocation()
        {
            if (Permissions.StatusOf<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
            {
                throw new PermissionException("LocationWhenInUse permission was not granted");
            }
            return DeviceEvents.Position();
        }
    }
}
