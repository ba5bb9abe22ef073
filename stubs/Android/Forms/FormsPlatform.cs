// Stand-in for the Android host part of Xamarin.Forms (Xamarin.Forms.Platform.Android, not served):
// Forms.Init gives Xamarin.Forms its platform services (main thread, timers, device info, system
// resources) and FormsAppCompatActivity.LoadApplication shows the app's pages through
// AndroidHost.FormsHost. Nothing is drawn: the device host prints the pages as text.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity the Forms app runs in.</summary>
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // Every run reports a phone here, whereas Xamarin.Forms on a device picks Tablet when
            // the screen is wide enough.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            IsInitialized = true;
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// These sizes are fixed, whereas Xamarin.Forms reads them from the device's display
            /// metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient _http = new HttpClient();

            public bool IsInvokeRequired => !UiLoop.IsMainThread;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);

            public Ticker CreateTicker() => new LoopTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Medium: return 16;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// The cancellation token is ignored, unlike Xamarin.Forms, which passes it to the
            /// request.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri);

            public IIsolatedStorageFile GetUserStoreForApplication() => AppStorage.Instance;

            /// <summary>
            /// The URI is only recorded; Xamarin.Forms starts a view activity for it.
            /// </summary>
            public void OpenUriAction(Uri uri) => ActivityManager.Record("opened: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                UiLoop.Post(() =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                }, interval);
            }

            public void QuitApplication() => ActivityManager.Record("app quit");

            /// <summary>
            /// This always gives a zero size; Xamarin.Forms measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }

        /// <summary>
        /// The app's private storage (image cache, properties), in memory for the run.
        /// </summary>
        private class AppStorage : IIsolatedStorageFile
        {
            public static readonly AppStorage Instance = new AppStorage();
            private readonly System.Collections.Generic.HashSet<string> _directories = new System.Collections.Generic.HashSet<string>();
            private readonly System.Collections.Generic.Dictionary<string, (byte[] Data, DateTimeOffset Written)> _files = new System.Collections.Generic.Dictionary<string, (byte[], DateTimeOffset)>();

            public Task CreateDirectoryAsync(string path)
            {
                lock (this) _directories.Add(path);
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                lock (this) return Task.FromResult(_directories.Contains(path));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                lock (this) return Task.FromResult(_files.ContainsKey(path));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                lock (this) return Task.FromResult(_files.TryGetValue(path, out var file) ? file.Written : DateTimeOffset.MinValue);
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);

            /// <summary>
            /// Mode and share are ignored, unlike isolated storage: any access but Read gives a new
            /// empty stream whose bytes replace the file when it is disposed, so Open on a missing
            /// file does not throw and Append drops the old contents.
            /// </summary>
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                lock (this)
                {
                    if (access == FileAccess.Read)
                    {
                        return Task.FromResult<Stream>(_files.TryGetValue(path, out var file) ? new MemoryStream(file.Data) : throw new FileNotFoundException(path));
                    }
                    return Task.FromResult<Stream>(new WrittenStream(data => { lock (this) _files[path] = (data, DateTimeOffset.UtcNow); }));
                }
            }

            private class WrittenStream : MemoryStream
            {
                private readonly Action<byte[]> _closed;

                public WrittenStream(Action<byte[]> closed)
                {
                    _closed = closed;
                }

                protected override void Dispose(bool disposing)
                {
                    _closed(ToArray());
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Animation frames, 60 a second on the main thread while an animation runs.
        /// </summary>
        private class LoopTicker : Ticker
        {
            private bool _enabled;

            protected override void EnableTimer()
            {
                _enabled = true;
                Tick();
            }

            protected override void DisableTimer()
            {
                _enabled = false;
            }

            private void Tick()
            {
                UiLoop.Post(() =>
                {
                    if (_enabled)
                    {
                        SendSignals();
                        Tick();
                    }
                }, TimeSpan.FromMilliseconds(16));
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        protected void LoadApplication(Application application)
        {
            FormsHost.Load(this, application);
            application.SendStart();
        }

        public override void OnBackPressed()
        {
            if (!FormsHost.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }
}
