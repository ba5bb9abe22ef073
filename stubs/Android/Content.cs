// Stand-in for the Android platform (see Android.csproj): contexts, intents, bundles, shared
// preferences (kept for the run), local broadcasts, package info and attributes, as the app
// calls them. Activities and services are started by AndroidHost.ActivityManager.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public static implicit operator Object(int value) => new Boxed(value);

        public static implicit operator Object(string value) => new Boxed(value);

        public static explicit operator int(Object value) => (int)((Boxed)value).Value;

        public static explicit operator string(Object value) => (string)((Boxed)value).Value;

        /// <summary>
        /// Does nothing here, whereas in Xamarin it releases the Java peer.
        /// </summary>
        public void Dispose()
        {
        }

        private class Boxed : Object
        {
            public object Value { get; }

            public Boxed(object value)
            {
                Value = value;
            }

            public override string ToString() => Value?.ToString();

            public override bool Equals(object obj) => obj is Boxed other && Equals(Value, other.Value);

            public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public IEnumerable<string> KeySet() => _values.Keys;

        public void PutString(string key, string value) => _values[key] = value;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public void PutInt(string key, int value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;

        public bool GetBoolean(string key, bool defaultValue = false) => _values.TryGetValue(key, out var value) && value is bool b ? b : defaultValue;

        public int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;

        internal object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        internal void Put(string key, object value) => _values[key] = value;
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device runs Android 10.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public interface IBinder
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly System.Uri _uri;
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _uri?.Scheme ?? (_text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null);

        public string Path => _uri?.AbsolutePath ?? _text;

        public override string ToString() => _text;
    }
}

namespace Android.Content
{
    using Android.App;
    using Android.Content.PM;
    using Android.Content.Res;
    using Android.OS;

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        BroughtToFront = 0x400000,
        SingleTop = 0x20000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public abstract class Context : Java.Lang.Object
    {
        public static string LayoutInflaterService = "layout_inflater";
        public static string NotificationService = "notification";
        public static string InputMethodService = "input_method";

        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => ActivityManager.PackageName;

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        public virtual Resources Resources => Resources.System;

        public virtual Resources.Theme Theme { get; } = new Resources.Theme();

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// The mode is ignored here.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual void StartActivity(Intent intent) => ActivityManager.StartActivity(this, intent, null);

        public virtual ComponentName StartService(Intent intent) => ActivityManager.StartService(this, intent);

        public virtual object GetSystemService(string name) => ActivityManager.GetSystemService(this, name);

        public virtual string GetString(int resId) => Resources.GetString(resId);

        public virtual Permission CheckSelfPermission(string permission) => ActivityManager.CheckPermission(permission);

        protected virtual void AttachBaseContext(Context @base)
        {
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class ComponentName : Java.Lang.Object
    {
        public Type Type { get; }

        public ComponentName(Type type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// Content URIs the device hands out for files a user picks (content://device/files/N).
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        private static readonly List<string> _files = new List<string>();

        public static Android.Net.Uri Share(string path)
        {
            lock (_files)
            {
                _files.Add(path);
                return Android.Net.Uri.Parse("content://device/files/" + (_files.Count - 1));
            }
        }

        public static string FileOf(Android.Net.Uri uri)
        {
            if (uri.Scheme != "content")
            {
                return uri.Path;
            }
            lock (_files)
            {
                return _files[int.Parse(uri.Path.Substring(uri.Path.LastIndexOf('/') + 1))];
            }
        }

        /// <summary>
        /// Ignores the projection, selection and sort order, and always returns one row with only
        /// the display-name column, which holds the file name. Android asks the content provider
        /// behind the URI instead.
        /// </summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var rows = new List<string[]> { new[] { System.IO.Path.GetFileName(FileOf(uri)) } };
            return new Android.Database.RowCursor(new[] { Android.Provider.MediaStore.Images.ImageColumns.DisplayName }, rows);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public static string ActionView = "android.intent.action.VIEW";
        public static string ActionCall = "android.intent.action.CALL";
        public static string ActionGetContent = "android.intent.action.GET_CONTENT";

        private Bundle _extras = new Bundle();

        public Type Component { get; private set; }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// Always a bundle here, and the live one. Android returns null for an intent without
        /// extras and a copy otherwise.
        /// </summary>
        public Bundle Extras => _extras;

        public Intent()
        {
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// Returns the target itself and drops the title, while Android wraps the target in a new
        /// chooser intent.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            _extras.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras.PutInt(name, value);
            return this;
        }

        public string GetStringExtra(string name) => _extras.GetString(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetBoolean(name, defaultValue);

        public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();
    }

    /// <summary>
    /// Preferences files, kept in memory for the run of the device.
    /// </summary>
    public class SharedPreferences : ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> _files = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static SharedPreferences Get(string name)
        {
            lock (_files)
            {
                if (!_files.TryGetValue(name, out var file))
                {
                    _files[name] = file = new SharedPreferences();
                }
                return file;
            }
        }

        /// <summary>
        /// Forgets every preference, as a fresh install of the app would have none.
        /// </summary>
        public static void ClearAll()
        {
            lock (_files)
            {
                _files.Clear();
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public string GetString(string key, string defValue)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var value) ? value : defValue;
            }
        }

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly List<(string Key, string Value, bool Remove)> _changes = new List<(string, string, bool)>();

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes.Add((key, value, false));
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes.Add((key, null, true));
                return this;
            }

            public bool Commit()
            {
                lock (_owner._values)
                {
                    foreach (var change in _changes)
                    {
                        if (change.Remove)
                        {
                            _owner._values.Remove(change.Key);
                        }
                        else
                        {
                            _owner._values[change.Key] = change.Value;
                        }
                    }
                }
                // Always true here. On Android, commit writes to storage and returns false when
                // that fails.
                return true;
            }
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        public string Action { get; }

        public IntentFilter(string action)
        {
            Action = action;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        /// <summary>
        /// The actions are ignored in this stub.
        /// </summary>
        public IntentFilterAttribute(string[] actions)
        {
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public int Which { get; }

        public DialogClickEventArgs(int which)
        {
            Which = which;
        }
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; set; } = 1;

        public string VersionName { get; set; } = "1.0";
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public int LabelRes => Android.Content.Res.Resources.AppLabel;

        public string PackageName => AndroidHost.ActivityManager.PackageName;
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Any package name gives a fresh info with version code 1 and name 1.0. Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo();
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: strings, and ids of the generated Resource class the host registers.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        public const int AppLabel = 0x7f0f0001;

        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class Theme : Java.Lang.Object
        {
        }

        /// <summary>
        /// Any id other than the label comes back as its number in text, whereas Android throws
        /// Resources.NotFoundException for an unknown id.
        /// </summary>
        public string GetString(int resId) => resId == AppLabel ? AndroidHost.ActivityManager.AppLabel : resId.ToString();

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>
        /// A bitmap drawable of the app's image resource (Resources/drawable/name.png).
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme)
        {
            var name = AndroidHost.ResourceTable.NameOf(id);
            var assembly = AndroidHost.ResourceTable.AppAssembly;
            // The theme is unused, and a missing image makes First throw InvalidOperationException
            // where Android throws Resources.NotFoundException.
            var file = assembly.GetManifestResourceNames().First(r => r.Replace('\\', '/').EndsWith("drawable/" + name + ".png"));
            using (var stream = new System.IO.MemoryStream())
            {
                assembly.GetManifestResourceStream(file).CopyTo(stream);
                var bytes = stream.ToArray();
                return new Android.Graphics.Drawables.BitmapDrawable(Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// The id of a resource by name and type ("id", "drawable", "mipmap", "layout"); 0 when
        /// there is none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => AndroidHost.ResourceTable.Find(name, defType, defPackage);
    }
}

namespace Android.Support.V4.Content
{
    using Android.Content;

    /// <summary>
    /// Broadcasts inside the app: each goes to the receivers registered for its action, on the main
    /// thread.
    /// </summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        private static readonly LocalBroadcastManager _instance = new LocalBroadcastManager();
        private readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public static LocalBroadcastManager GetInstance(Context context) => _instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
            {
                _receivers.Add((receiver, filter));
            }
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                _receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        public bool SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (_receivers)
            {
                // Matches on the action alone, while Android's filter match also checks type, data
                // and categories.
                targets = _receivers.Where(r => r.Filter.Action == intent.Action).Select(r => r.Receiver).Distinct().ToList();
            }
            foreach (var receiver in targets)
            {
                UiLoop.Post(() => receiver.OnReceive(Android.App.Application.Context, intent));
            }
            return targets.Count > 0;
        }
    }
}
