// Stand-in for the Android platform (see Android.csproj): the activity manager. It creates
// activities from intents and runs their lifecycle on the main thread (back stack, NoHistory,
// ClearTop, results), starts services, keeps the open dialogs and the notification tray, and
// records what the app asks of the system (opened URLs, calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidHost
{
    /// <summary>
    /// Plays the Android system for the app on the main thread, keeping activities, dialogs,
    /// notifications and recorded requests in static collections that Reset empties. StartActivity
    /// pauses the top activity, creates and resumes the new one, then stops the old one. Finish
    /// posts the removal, hands any result to the caller and resumes the new top.
    /// </summary>
    public static class ActivityManager
    {
        public static string PackageName { get; set; } = "com.quavoro.app";

        public static string AppLabel { get; set; } = "QuavoRo";

        /// <summary>The back stack, the top activity last.</summary>
        public static List<Activity> Stack { get; } = new List<Activity>();

        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        public static SortedDictionary<int, Notification> Notifications { get; } = new SortedDictionary<int, Notification>();

        /// <summary>What the app asked of the system, in order.</summary>
        public static List<string> Events { get; } = new List<string>();

        public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();

        /// <summary>The file chooser an activity opened for a result, while it is open.</summary>
        public static (Activity Caller, int RequestCode, string Type)? Chooser { get; set; }

        private static readonly Dictionary<string, object> _systemServices = new Dictionary<string, object>();

        public static Activity Top => Stack.LastOrDefault(a => !a.IsFinishing);

        public static void Record(string text)
        {
            lock (Events)
            {
                Events.Add(text);
            }
        }

        /// <summary>
        /// Forgets everything the device holds, as a fresh install on a new device.
        /// </summary>
        public static void Reset()
        {
            UiLoop.Invoke(() =>
            {
                foreach (var activity in Stack.ToList())
                {
                    activity.IsFinishing = true;
                    activity.PerformDestroy();
                }
                Stack.Clear();
                Dialogs.Clear();
                Notifications.Clear();
                Events.Clear();
                GrantedPermissions.Clear();
                Chooser = null;
                _systemServices.Clear();
                SharedPreferences.ClearAll();
            });
        }

        public static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null);
                    }
                })
                .FirstOrDefault(t => t.Name == name || t.FullName == name);
        }

        private static ActivityAttribute Attributes(Type type) => type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();

        public static void StartActivity(Context from, Intent intent, int? requestCode)
        {
            if (!UiLoop.IsMainThread)
            {
                UiLoop.Post(() => StartActivity(from, intent, requestCode));
                return;
            }
            if (intent.Component == null && intent.Action == Intent.ActionGetContent && from is Activity caller && requestCode.HasValue)
            {
                // The system's file chooser waits for the user's pick.
                Chooser = (caller, requestCode.Value, intent.Type);
                return;
            }
            if (intent.Component == null)
            {
                // An implicit intent: the system opens the browser, the dialer or a chooser.
                Record((intent.Action == Intent.ActionCall ? "called: " : intent.Action == Intent.ActionView ? "opened: " : intent.Action + ": ") + (intent.Data?.ToString() ?? intent.Type));
                return;
            }
            var attributes = Attributes(intent.Component);
            if ((intent.Flags & ActivityFlags.ClearTop) != 0 || attributes.LaunchMode == LaunchMode.SingleTask)
            {
                var existing = Stack.LastOrDefault(a => a.GetType() == intent.Component && !a.IsFinishing);
                if (existing != null)
                {
                    foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList())
                    {
                        Destroy(above);
                    }
                    if (attributes.LaunchMode == LaunchMode.SingleTop || attributes.LaunchMode == LaunchMode.SingleTask)
                    {
                        // A reused activity gets the new intent set on it and only a resume here,
                        // with no OnNewIntent call, unlike Android, which calls onNewIntent and
                        // leaves getIntent returning the first intent.
                        existing.Intent = intent;
                        existing.PerformResume();
                        return;
                    }
                    Destroy(existing);
                }
            }
            var previous = Top;
            if (attributes.LaunchMode == LaunchMode.SingleTop && previous != null && previous.GetType() == intent.Component)
            {
                previous.Intent = intent;
                return;
            }
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component, true);
            activity.Intent = intent;
            activity.Title = attributes.Label ?? AppLabel;
            if (requestCode.HasValue)
            {
                activity.RequestCode = requestCode.Value;
                activity.Caller = from as Activity;
            }
            Stack.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.PerformResume();
                activity.PerformCreateOptionsMenu();
            }
            if (previous != null && !previous.IsFinishing)
            {
                previous.PerformSaveInstanceState();
                previous.PerformStop();
                if (Attributes(previous.GetType()).NoHistory)
                {
                    Destroy(previous);
                }
            }
        }

        /// <summary>
        /// Finishing takes effect after the current callback returns, as on Android.
        /// </summary>
        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
            {
                return;
            }
            activity.IsFinishing = true;
            UiLoop.Post(() =>
            {
                var wasTop = Stack.LastOrDefault() == activity;
                if (wasTop)
                {
                    activity.PerformPause();
                }
                // The finishing activity is stopped and destroyed before the one below it starts
                // and resumes, unlike Android, which resumes the revealed activity first and stops
                // and destroys the finished one afterwards.
                Destroy(activity);
                if (activity.Caller != null && Stack.Contains(activity.Caller))
                {
                    activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                }
                if (wasTop && Top != null)
                {
                    Top.PerformStart();
                    Top.PerformResume();
                }
                if (Stack.Count == 0)
                {
                    Record("app closed");
                }
            });
        }

        private static void Destroy(Activity activity)
        {
            activity.IsFinishing = true;
            if (Stack.Remove(activity))
            {
                activity.PerformStop();
                activity.PerformDestroy();
            }
        }

        /// <summary>
        /// The system's back key: an open dialog that can be cancelled closes, else the top
        /// activity handles it.
        /// </summary>
        public static void Back()
        {
            if (Chooser is var (caller, requestCode, _))
            {
                Chooser = null;
                caller.PerformActivityResult(requestCode, Result.Canceled, null);
                return;
            }
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Dismiss();
                }
                return;
            }
            Top?.OnBackPressed();
        }

        public static ComponentName StartService(Context from, Intent intent)
        {
            // Each call builds a new service and runs OnCreate and the intent handling at once on
            // the calling thread, unlike Android, which keeps one instance per running service and
            // runs an IntentService's work on a worker thread.
            var service = (Service)Activator.CreateInstance(intent.Component, true);
            service.OnCreate();
            (service as IntentService)?.Handle(intent);
            return new ComponentName(intent.Component);
        }

        /// <summary>
        /// The system services: the layout inflater (one for each asking context), the input
        /// method manager and the notification manager.
        /// </summary>
        public static object GetSystemService(Context context, string name)
        {
            if (name == Context.LayoutInflaterService)
            {
                return Android.Views.LayoutInflater.From(context);
            }
            lock (_systemServices)
            {
                if (!_systemServices.TryGetValue(name, out var service))
                {
                    service = name == Context.NotificationService ? new NotificationManager() : name == Context.InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
                    _systemServices[name] = service;
                }
                return service;
            }
        }

        /// <summary>
        /// Only permissions added to GrantedPermissions count as granted, unlike Android, which
        /// grants normal manifest permissions at install.
        /// </summary>
        public static Permission CheckPermission(string permission) => GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

        public static void ShowDialog(Dialog dialog)
        {
            if (!Dialogs.Contains(dialog))
            {
                Dialogs.Add(dialog);
            }
        }

        public static void DismissDialog(Dialog dialog)
        {
            Dialogs.Remove(dialog);
        }

        public static void Notify(int id, Notification notification)
        {
            lock (Notifications)
            {
                Notifications[id] = notification;
            }
        }

        /// <summary>
        /// The user taps a notification in the tray; false when there is none with that text.
        /// </summary>
        public static bool TapNotification(string text)
        {
            var entry = Notifications.FirstOrDefault(n => (n.Value.Text ?? "").Contains(text) || (n.Value.Title ?? "").Contains(text));
            if (entry.Value == null)
            {
                return false;
            }
            if (entry.Value.AutoCancel)
            {
                Notifications.Remove(entry.Key);
            }
            entry.Value.ContentIntent?.Send();
            return true;
        }
    }

    /// <summary>
    /// Resource ids of the app (the generated Resource class) by type and name.
    /// </summary>
    public static class ResourceTable
    {
        private static Dictionary<(string Type, string Name), int> _ids;
        private static Dictionary<int, string> _names;

        /// <summary>
        /// The id of a resource of the app, named "name" with its type given, or "type/name";
        /// 0 for none.
        /// </summary>
        public static int Find(string name, string type, string package)
        {
            Load();
            if (type == null && name.Contains('/'))
            {
                type = name.Substring(0, name.IndexOf('/'));
                name = name.Substring(name.IndexOf('/') + 1);
            }
            // Any lookup in the android package gives 0 here, unlike Android, which finds the
            // framework's own resources.
            return package != "android" && _ids.TryGetValue((type, name), out var id) ? id : 0;
        }

        public static Assembly AppAssembly { get; private set; }

        public static string NameOf(int id)
        {
            Load();
            return _names.TryGetValue(id, out var name) ? name : null;
        }

        private static void Load()
        {
            if (_ids != null)
            {
                return;
            }
            var ids = new Dictionary<(string, string), int>();
            var names = new Dictionary<int, string>();
            var resource = ActivityManager.FindType("QuavoRo.Droid.Resource") ?? ActivityManager.FindType("QuavoRo.Resource");
            foreach (var nested in resource?.GetNestedTypes() ?? new Type[0])
            {
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetValue(null);
                    ids[(nested.Name.ToLowerInvariant(), field.Name)] = id;
                    names[id] = field.Name;
                }
            }
            AppAssembly = resource?.Assembly;
            _ids = ids;
            _names = names;
        }
    }
}
