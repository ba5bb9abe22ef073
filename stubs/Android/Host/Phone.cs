// Stand-in for the Android platform (see Android.csproj): the device API the host program and the
// tests drive the app through, as a user drives a phone: launch an activity of the app, read the
// screen as text, tap, type, pick, press back, scan a code, receive a push, tap a notification,
// and wait until the app is idle. Every action runs on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidHost
{
    public static class Phone
    {
        private static int _eventsShown;
        private static int _essentialsShown;
        private static int _sharedShown;
        private static int _crashesShown;

        /// <summary>
        /// How long an action waits for the app to settle before the screen is read.
        /// </summary>
        public static TimeSpan Patience { get; set; } = TimeSpan.FromSeconds(30);

        static Phone()
        {
            NativeScreens.Install();
        }

        public static void Start()
        {
            UiLoop.Start();
        }

        /// <summary>
        /// A new device with the app freshly installed: no activities, preferences, dialogs,
        /// notifications or recorded events.
        /// </summary>
        public static void Reset()
        {
            Start();
            ActivityManager.Reset();
            UiLoop.Invoke(FormsHost.Reset);
            Xamarin.Essentials.DeviceEvents.Reset();
            Plugin.Share.CrossShare.Current.Shared.Clear();
            lock (UiLoop.Crashes)
            {
                UiLoop.Crashes.Clear();
            }
            _eventsShown = _essentialsShown = _sharedShown = _crashesShown = 0;
        }

        /// <summary>
        /// Starts a launcher activity of the app, with the given string extras, as the system does
        /// for the launcher icon or a notification.
        /// </summary>
        public static void Launch(string activity, IDictionary<string, string> extras = null)
        {
            Start();
            var type = ActivityManager.FindType(activity) ?? throw new ArgumentException("The app has no activity " + activity);
            var intent = new Intent(Application.Context, type).AddFlags(ActivityFlags.NewTask);
            foreach (var extra in extras ?? new Dictionary<string, string>())
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            UiLoop.Invoke(() => ActivityManager.StartActivity(Application.Context, intent, null));
            WaitIdle();
        }

        public static bool WaitIdle() => UiLoop.WaitIdle(Patience);

        /// <summary>
        /// Waits until the screen shows the text, at most the given seconds; the screen in the end.
        /// </summary>
        public static string WaitFor(string text, double seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            string screen;
            while (!(screen = Peek()).Contains(text) && DateTime.UtcNow < end)
            {
                System.Threading.Thread.Sleep(50);
            }
            return Screen();
        }

        private static string Peek() => UiLoop.Invoke(() => Compose(false));

        /// <summary>
        /// The screen as text: the top activity, its dialogs, the notification tray, and what the
        /// app asked of the device since the last look.
        /// </summary>
        public static string Screen() => UiLoop.Invoke(() => Compose(true));

        private static string Compose(bool markSeen)
        {
            var builder = new StringBuilder();
            var top = ActivityManager.Top;
            builder.AppendLine("== " + (top?.GetType().Name ?? "(home screen)") + (top?.Title == null ? "" : " \"" + top.Title + "\""));
            if (top != null && top == FormsHost.Activity && FormsHost.IsShowing)
            {
                builder.Append(FormsHost.Print());
            }
            else if (top != null && NativeScreen != null)
            {
                builder.Append(NativeScreen(top));
            }
            foreach (var dialog in ActivityManager.Dialogs)
            {
                builder.AppendLine("dialog: " + dialog.Describe());
            }
            lock (ActivityManager.Notifications)
            {
                foreach (var notification in ActivityManager.Notifications.Values)
                {
                    builder.AppendLine("notification: " + notification.Title + ": " + notification.Text);
                }
            }
            var events = new List<string>();
            lock (ActivityManager.Events)
            {
                events.AddRange(ActivityManager.Events.Skip(_eventsShown));
                if (markSeen)
                {
                    _eventsShown = ActivityManager.Events.Count;
                }
            }
            lock (Xamarin.Essentials.DeviceEvents.All)
            {
                events.AddRange(Xamarin.Essentials.DeviceEvents.All.Skip(_essentialsShown));
                if (markSeen)
                {
                    _essentialsShown = Xamarin.Essentials.DeviceEvents.All.Count;
                }
            }
            var shared = Plugin.Share.CrossShare.Current.Shared;
            events.AddRange(shared.Skip(_sharedShown).Select(m => "shared: " + (m.Url ?? m.Text)));
            lock (UiLoop.Crashes)
            {
                events.AddRange(UiLoop.Crashes.Skip(_crashesShown).Select(e => "CRASH: " + e));
                if (markSeen)
                {
                    _sharedShown = shared.Count;
                    _crashesShown = UiLoop.Crashes.Count;
                }
            }
            foreach (var line in events)
            {
                builder.AppendLine("event: " + line);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Prints an activity of the native screens (the view part of the platform sets this).
        /// </summary>
        public static Func<Activity, string> NativeScreen { get; set; }

        /// <summary>
        /// Acts on a native activity's views (the view part of the platform sets these).
        /// </summary>
        public static Func<Activity, string, bool> NativeTap { get; set; }

        public static Func<Activity, string, bool> NativeHold { get; set; }

        public static Func<Activity, string, bool> NativeScroll { get; set; }

        public static Func<Activity, string, string, bool> NativeType { get; set; }

        public static Func<Activity, string, string, bool> NativePick { get; set; }

        private static void Act(string what, Func<bool> action)
        {
            if (!UiLoop.Invoke(action))
            {
                throw new InvalidOperationException("Nothing to " + what + " on the screen:\n" + Screen());
            }
            WaitIdle();
        }

        /// <summary>
        /// Taps a dialog's button, a notification's text, or an element of the screen named by
        /// x:Name / id or by its text.
        /// </summary>
        public static void Tap(string target)
        {
            Act("tap as \"" + target + "\"", () =>
            {
                var dialog = ActivityManager.Dialogs.LastOrDefault();
                if (dialog != null)
                {
                    return dialog.Tap(target);
                }
                var top = ActivityManager.Top;
                if (top != null && top == FormsHost.Activity)
                {
                    return FormsHost.Tap(target);
                }
                return top != null && NativeTap != null && NativeTap(top, target);
            });
        }

        public static void Type(string target, string text)
        {
            Act("type into as \"" + target + "\"", () =>
            {
                var top = ActivityManager.Top;
                var forms = top != null && top == FormsHost.Activity && ActivityManager.Dialogs.Count == 0;
                return top != null && (forms ? FormsHost.Type(target, text) : top != FormsHost.Activity && NativeType != null && NativeType(top, target, text));
            });
        }

        /// <summary>
        /// Picks an item of a picker, a number, or a date (yyyy-MM-dd) in an open date dialog.
        /// </summary>
        public static void Pick(string target, string value)
        {
            Act("pick \"" + value + "\" in \"" + target + "\"", () =>
            {
                var top = ActivityManager.Top;
                var forms = top != null && top == FormsHost.Activity && ActivityManager.Dialogs.Count == 0;
                return top != null && (forms ? FormsHost.Pick(target, value) : NativePick != null && NativePick(top, target, value));
            });
        }

        /// <summary>
        /// Holds a finger on a list row of a native screen (a long click).
        /// </summary>
        public static void Hold(string target)
        {
            Act("hold as \"" + target + "\"", () => ActivityManager.Dialogs.Count == 0 && ActivityManager.Top != null && NativeHold != null && NativeHold(ActivityManager.Top, target));
        }

        public static void Back()
        {
            UiLoop.Invoke(ActivityManager.Back);
            WaitIdle();
        }

        /// <summary>
        /// Scrolls a list of the screen to its end.
        /// </summary>
        public static void Scroll(string target = null)
        {
            Act("scroll", () => ActivityManager.Dialogs.Count == 0 && ActivityManager.Top != null
                && (ActivityManager.Top == FormsHost.Activity ? FormsHost.Scroll(target) : NativeScroll != null && NativeScroll(ActivityManager.Top, target)));
        }

        /// <summary>
        /// Holds a barcode (EAN-13 unless given) in front of the camera of the scanner on screen.
        /// </summary>
        public static void Scan(string code, ZXing.BarcodeFormat format = ZXing.BarcodeFormat.EAN_13)
        {
            Act("scan with", () => FormsHost.Scan(code, format) || (NativeScan != null && NativeScan(code)));
        }

        /// <summary>
        /// Scans with a native scanner (the binding part of the platform sets this).
        /// </summary>
        public static Func<string, bool> NativeScan { get; set; }

        /// <summary>
        /// A push message arrives: the app's GCM listener service receives its data.
        /// </summary>
        public static void Push(IDictionary<string, string> data, string from = "gcm")
        {
            var service = ActivityManager.FindType("CustomGcmListenerService") ?? throw new InvalidOperationException("The app has no push listener.");
            var bundle = new Bundle();
            foreach (var entry in data)
            {
                bundle.PutString(entry.Key, entry.Value);
            }
            UiLoop.Invoke(() =>
            {
                var listener = (Android.Gms.Gcm.GcmListenerService)Activator.CreateInstance(service, true);
                listener.OnCreate();
                listener.OnMessageReceived(from, bundle);
            });
            WaitIdle();
        }

        public static void TapNotification(string text)
        {
            Act("tap in the notification tray as \"" + text + "\"", () => ActivityManager.TapNotification(text));
        }
    }
}
