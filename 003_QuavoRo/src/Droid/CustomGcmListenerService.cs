/*
 * Turns incoming GCM push messages into system notifications that reopen the app at its splash
 * screen. OnMessageReceived reads the link type, object id, message text, name, child flag and
 * sound flag from the message bundle and passes them to SendNotification. SendNotification packs a
 * product or category target into a PushNotificationDTO, stores it as JSON in an intent extra and
 * wraps the intent in a one-shot PendingIntent. BuildNotification then posts a big-text
 * notification; on API 26 and above it first calls CreateNotificationChannel so the shared
 * "default" channel exists before the builder uses it.
 */
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Media;
using Android.OS;
using Newtonsoft.Json;
using System;
using QuavoRo.DTO;
using QuavoRo.Shared.DTO;

namespace QuavoRo.Droid
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class CustomGcmListenerService : GcmListenerService
    {
        // Default notification sound, applied only on the pre-26 path and only when withSound is
        // "true".
        private Android.Net.Uri uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
        // Channel id used both when creating the channel and when building API 26+ notifications;
        // a different value would create a new channel on the next call, because the lookup for
        // the new id would come back null.
        public static string PRIMARY_CHANNEL = "default";
        public override void OnMessageReceived(string from, Bundle data)
        {
            // The link type arrives as a numeric string and is cast straight to the enum;
            // int.Parse throws if the key is missing or not a number, and then no notification is
            // shown.
            var id = int.Parse(data.GetString("PushNotificationLinkType"));
            var selectedNotificationLinkType = (QuavoRo.DTO.PushNotificationLinkType)id;
            var objectID = data.GetString("ObjectID");
            var message = data.GetString("message");
            // These flags stay strings: HasChild is copied to the DTO as received, and WithSound
            // is later compared to the literal "true".
            var hasChild = data.GetString("HasChild");
            var name = data.GetString("Name");
            var withSound = data.GetString("WithSound");
            SendNotification(selectedNotificationLinkType, message, objectID, hasChild, name, withSound);
        }

        void SendNotification(PushNotificationLinkType selectedNotificationLinkType, string message, string objectID, string hasChild, string name, string withSound)
        {
            PushNotificationDTO pushNotification = new PushNotificationDTO();
            Intent intent = new Intent(this, typeof(SplashScreen));
            // ClearTop brings an existing SplashScreen in the task to the front and closes the
            // activities above it, instead of stacking another copy.
            intent.AddFlags(ActivityFlags.ClearTop);
            if (selectedNotificationLinkType == PushNotificationLinkType.Product)
            {
                pushNotification.PushNotificationLinkType = PushNotificationLinkType.Product;
                pushNotification.ProductID = objectID;
            }
            else if (selectedNotificationLinkType == PushNotificationLinkType.Category)
            {
                pushNotification.PushNotificationLinkType = PushNotificationLinkType.Category;
                pushNotification.HasChild = hasChild;
                pushNotification.CategoryID = objectID;
                pushNotification.CategoryName = name;
            }
            else
            {
                pushNotification.PushNotificationLinkType = PushNotificationLinkType.OnlyMessage;
            }
            // Plain messages carry no target, so the DTO is dropped and JsonConvert writes the
            // extra as the JSON text "null".
            if (pushNotification.PushNotificationLinkType == PushNotificationLinkType.OnlyMessage)
            {
                pushNotification = null;
            }
            intent.PutExtra("pushNotification", JsonConvert.SerializeObject(pushNotification));
            // Request code 0 with UpdateCurrent makes every notification share one PendingIntent,
            // so its extras are replaced by the latest message; OneShot lets it fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            BuildNotification(this, message, pendingIntent, withSound);
        }

        public void BuildNotification(Context context, string message, PendingIntent pendingIntent, string withSound)
        {
            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            var style = new Notification.BigTextStyle();
            style.BigText(message);
            // API 26 (Android 8.0) requires a channel, and there sound comes from channel
            // settings, so withSound is applied only in the older branch below.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                notificationManager = CreateNotificationChannel(context, notificationManager, withSound);
                var notification = new Notification.Builder(context, PRIMARY_CHANNEL)
                .SetSmallIcon(DrawableHelper.GetMipmapId(this, "iconpush"))
                .SetContentTitle(GetString(ApplicationInfo.LabelRes))
                .SetContentText(message)
                .SetVisibility(NotificationVisibility.Public)
                .SetAutoCancel(true)
                .SetStyle(style)
                .SetContentIntent(pendingIntent);
                // The fixed id 1 makes each new notification on this path replace the previous one
                // rather than add another.
                notificationManager.Notify(1, notification.Build());
            }
            else {
                var notification = new Notification.Builder(context)
               .SetSmallIcon(DrawableHelper.GetMipmapId(this, "iconpush"))
               .SetContentTitle(GetString(ApplicationInfo.LabelRes))
               .SetContentText(message)
               .SetVisibility(NotificationVisibility.Public)
               .SetAutoCancel(true)
               .SetStyle(style)
               .SetContentIntent(pendingIntent);
                if (withSound == "true")
                {
                    notification.SetSound(uri);
                }
                // Id 0 is used on older devices; as above, a later message overwrites the
                // notification already shown.
                notificationManager.Notify(0, notification.Build());
            }
        }
        public NotificationManager CreateNotificationChannel(Context context, NotificationManager notificationManager, string withSound)
        {
            var audioAttributes = new AudioAttributes.Builder()
                .SetContentType(AudioContentType.Sonification)
                .SetUsage(AudioUsageKind.Notification)
                .Build();
            // The channel is created only on the first call; later calls find it and return the
            // same manager unchanged. Max importance lets these notifications appear as heads-up
            // alerts.
            if (notificationManager.GetNotificationChannel(PRIMARY_CHANNEL) == null)
            {
                var channel = new NotificationChannel(PRIMARY_CHANNEL, "Default", NotificationImportance.Max);
                notificationManager.CreateNotificationChannel(channel);
                return notificationManager;
            }
            else {
                return notificationManager;
            }
        }
    }
}
