/*
 * Registers the device for push messages in the background. It fetches a token, passing the
 * store's AndroidPushToken as the authorized entity. It then sends the token to the shop backend
 * and subscribes it to each topic. The token and app version code are saved in the user service
 * only when the backend call completes with ErrorCode 0. Any exception inside the try clears the
 * saved token.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Gms.Gcm;
using Android.Gms.Iid;

using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.Network;

namespace QuavoRo.Droid
{
    [Service(Exported = false)]
    public class RegistrationIntentService : IntentService
    {
        /// <summary>
        /// Each name is subscribed as "/topics/" plus the name.
        /// </summary>
        static readonly string[] Topics = new string[] { "global" };

        private ISessionService _sessionService;
        private IUserService _userService;
        private ShopService _shopService;
        private string _deviceTokenString;

        public RegistrationIntentService()
            : base("RegistrationIntentService")
        {
            // Dependencies are resolved once, when the service instance is constructed.
            _sessionService = Container.Resolve<ISessionService>();
            _userService = Container.Resolve<IUserService>();
            _shopService = Container.Resolve<ShopService>();
        }

        /// <summary>
        /// Returns the integer version code of this installed package, saved alongside a confirmed
        /// token.
        /// </summary>
        protected int GetAppVersion(Context context)
        {
            PackageInfo packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionCode;
        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                lock (this)
                {
                    var instanceID = InstanceID.GetInstance(this);
                    var token = instanceID.GetToken(_sessionService.Store.AndroidPushToken, GoogleCloudMessaging.InstanceIdScope, null);

                    SendRegistrationToAppServer(token);

                    SubscribeToTopics(token, Topics);
                }
            }
            catch
            {
                // Clears the token after a failure in the token fetch, the registration request or
                // the topic subscriptions, and swallows the exception.
                _userService.DeviceToken = string.Empty;
                return;
            }
        }

        private void SendRegistrationToAppServer(string token)
        {
            // Kept in a field so the completion callback can store the same token it sent.
            _deviceTokenString = token;

            _shopService.SubscribePushNotification(_sessionService.Store.ID, DeviceType.Android, token, this.HandleSubscribePushNotificationCompleted);
        }

        private void HandleSubscribePushNotificationCompleted(RestResponse<BaseResponse> response)
        {
            // Requires both a completed transport and a zero error code; otherwise nothing is
            // stored.
            if (
                response.ResponseStatus == RestResponseStatus.Completed &&
                response.Data.ErrorCode == 0)
            {
                _userService.DeviceToken = _deviceTokenString;
                _userService.DeviceTokenAppVersion = GetAppVersion(this);
            }
        }

        void SubscribeToTopics(string token, string[] topics)
        {
            for (int i = 0; i < topics.Length; i++)
            {
                var topic = topics[i];
                // A pub-sub instance is fetched on each pass of the loop.
                var pubSub = GcmPubSub.GetInstance(this);
                pubSub.Subscribe(token, "/topics/" + topic, null);
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
        }
    }
}
