// Stand-in for the Android platform (see Android.csproj): activities and their lifecycle,
// services, dialogs (kept open on the device screen until a button is tapped), notifications
// (kept in the tray; tapping one sends its intent), pending intents and the attributes the app
// declares. AndroidHost.ActivityManager does the work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidHost;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    /// <summary>
    /// The application object; Context is the app-wide context.
    /// </summary>
    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public partial class Activity : ContextThemeWrapper
    {
        internal int RequestCode = -1;
        internal Activity Caller;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; internal set; }

        public virtual string Title { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            ActivityManager.Finish(this);
        }

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityManager.StartActivity(this, intent, requestCode);
        }

        /// <summary>
        /// Runs the action on the main thread; once the activity is destroyed there is no screen
        /// left for it to act on (timers the app never stops keep calling), and it is dropped.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            // Android's RunOnUiThread has no such check and still runs the action after the
            // activity is destroyed.
            if (IsDestroyed)
            {
                return;
            }
            if (UiLoop.IsMainThread)
            {
                action();
            }
            else
            {
                UiLoop.Post(action);
            }
        }

        /// <summary>
        /// This stub only records the move and returns true, while Android really moves the task to
        /// the back and reports whether it did.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            ActivityManager.Record("app moved to the background");
            return true;
        }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);

        internal void PerformStart() => OnStart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual IBinder OnBind(Intent intent) => null;

        /// <summary>
        /// Empty in this stub, whereas Android stops the service.
        /// </summary>
        public void StopSelf()
        {
        }
    }

    /// <summary>
    /// Each started intent is handled on one worker thread, one at a time.
    /// </summary>
    public abstract class IntentService : Service
    {
        /// <summary>
        /// This single static lock is shared by every IntentService type, so intents of different
        /// services also wait for one another. On Android each service has its own worker thread.
        /// </summary>
        private static readonly object _worker = new object();

        /// <summary>
        /// The name is ignored here. Android names the worker thread with it, while this stub names
        /// the thread after the type.
        /// </summary>
        protected IntentService(string name)
        {
        }

        protected abstract void OnHandleIntent(Intent intent);

        internal void Handle(Intent intent)
        {
            new Thread(() =>
            {
                lock (_worker)
                {
                    OnHandleIntent(intent);
                }
            }) { IsBackground = true, Name = GetType().Name }.Start();
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        protected Context Context { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public Dialog(Context context)
        {
            Context = context;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public virtual void Show()
        {
            IsShowing = true;
            ActivityManager.ShowDialog(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            ActivityManager.DismissDialog(this);
        }

        /// <summary>
        /// How the device screen shows the dialog.
        /// </summary>
        public virtual string Describe() => "dialog";

        /// <summary>
        /// The user taps a button (or an item) of the dialog; false when it has no such one.
        /// </summary>
        public virtual bool Tap(string text) => false;
    }

    public class AlertDialog : Dialog
    {
        internal string DialogTitle;
        internal string Message;
        internal Android.Views.View View;
        internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler, int Which)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>, int)>();
        internal string[] Items;
        internal EventHandler<DialogClickEventArgs> ItemHandler;

        public AlertDialog(Context context) : base(context)
        {
        }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public override string Describe()
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(DialogTitle))
            {
                parts.Add(DialogTitle + ":");
            }
            if (!string.IsNullOrEmpty(Message))
            {
                parts.Add(Message);
            }
            if (Items != null)
            {
                parts.AddRange(Items.Select(i => "{" + i + "}"));
            }
            if (View != null)
            {
                parts.Add("(" + NativeScreens.Describe(View) + ")");
            }
            parts.AddRange(Buttons.Select(b => "[" + b.Text + "]"));
            return string.Join(" ", parts);
        }

        public override bool Tap(string text)
        {
            var button = Buttons.FirstOrDefault(b => b.Text == text);
            if (button.Text != null)
            {
                Dismiss();
                button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
                return true;
            }
            var index = Items == null ? -1 : Array.IndexOf(Items, text);
            if (index >= 0)
            {
                Dismiss();
                ItemHandler?.Invoke(this, new DialogClickEventArgs(index));
                return true;
            }
            return false;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.DialogTitle = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _dialog.SetCancelable(cancelable);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons.Add((text, handler, -1));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons.Add((text, handler, -2));
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items;
                _dialog.ItemHandler = handler;
                return this;
            }

            public Builder SetView(Android.Views.View view)
            {
                _dialog.View = view;
                return this;
            }

            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public bool Indeterminate { get; set; }

        public ProgressDialog(Context context) : base(context)
        {
        }

        public override string Describe() => "(waiting" + (string.IsNullOrEmpty(Message) ? "" : ": " + Message) + ")";
    }

    public enum NotificationImportance
    {
        Default = 3,
        Max = 5
    }

    public enum NotificationVisibility
    {
        Private = 0,
        Public = 1
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x8000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }

        public PendingIntentFlags Flags { get; private set; }

        /// <summary>
        /// The context and request code are ignored, each call makes a new pending intent, and the
        /// stored flags are never acted on. On Android, the request code and flags decide whether
        /// an existing pending intent is reused or updated.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent, Flags = flags };

        /// <summary>
        /// Starts the activity the intent names, as tapping a notification does.
        /// </summary>
        public void Send()
        {
            ActivityManager.StartActivity(Application.Context, Intent, null);
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public string Id { get; }

        /// <summary>
        /// The name and importance are dropped here, while Android's channel keeps both.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }

            public BigTextStyle BigText(string text)
            {
                Text = text;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
            }

            /// <summary>
            /// This setter, and the visibility, style and sound setters, store nothing in this
            /// stub. The built notification carries only the title, text, auto-cancel flag and
            /// content intent.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetVisibility(NotificationVisibility visibility) => this;

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetStyle(Style style) => this;

            public Builder SetSound(Android.Net.Uri sound) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// Returns the same object on every call, so a later setter call changes a notification
            /// already built. Android builds a new one each time.
            /// </summary>
            public Notification Build() => _notification;
        }
    }

    /// <summary>
    /// The notification tray: a notification replaces the one with the same id.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public NotificationChannel GetNotificationChannel(string id) => _channels.TryGetValue(id, out var channel) ? channel : null;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            _channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            ActivityManager.Notify(id, notification);
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }

    public enum AudioContentType
    {
        Sonification = 4
    }

    public enum AudioUsageKind
    {
        Notification = 5
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetContentType(AudioContentType type) => this;

            public Builder SetUsage(AudioUsageKind usage) => this;

            public AudioAttributes Build() => new AudioAttributes();
        }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    /// <summary>
    /// The device has Play services.
    /// </summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always success in this stub, whatever the device, whereas Android checks for Play
        /// services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        /// <summary>
        /// Any code other than success counts as resolvable here and is called SERVICE_MISSING,
        /// while the real class tells the codes apart.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => errorCode != ConnectionResult.Success;

        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
    }
}

namespace Android.Gms.Iid
{
    /// <summary>
    /// The device's push registration: a token per sender ID, the same for the run.
    /// </summary>
    public class InstanceID : Java.Lang.Object
    {
        private static readonly string _id = Guid.NewGuid().ToString("N");

        public static InstanceID GetInstance(Context context) => new InstanceID();

        /// <summary>
        /// No network call is made: the token is the sender joined to one id made per run, and the
        /// scope and options are ignored.
        /// </summary>
        public string GetToken(string authorizedEntity, string scope, Bundle options)
        {
            if (string.IsNullOrEmpty(authorizedEntity))
            {
                throw new System.IO.IOException("INVALID_SENDER");
            }
            return authorizedEntity + ":" + _id;
        }
    }

    public class InstanceIDListenerService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Android.Gms.Gcm
{
    public static class GoogleCloudMessaging
    {
        public const string InstanceIdScope = "GCM";
    }

    public class GcmPubSub : Java.Lang.Object
    {
        public static List<string> Topics { get; } = new List<string>();

        public static GcmPubSub GetInstance(Context context) => new GcmPubSub();

        /// <summary>
        /// Only records the topic. The token and extras are ignored, and no request goes to a
        /// server.
        /// </summary>
        public void Subscribe(string registrationToken, string topic, Bundle extras)
        {
            lock (Topics)
            {
                Topics.Add(topic);
            }
        }
    }

    public class GcmListenerService : Android.App.Service
    {
        public virtual void OnMessageReceived(string from, Bundle data)
        {
        }
    }
}
