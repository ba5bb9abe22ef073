/*
 * Makes the Android token upload reachable from shared code through the Xamarin.Forms dependency
 * service, by handing the call to the splash activity's static instance.
 */
using QuavoRo.Services;

[assembly: Xamarin.Forms.Dependency(typeof(QuavoRo.Droid.PushNotificationSubscribeService))]

namespace QuavoRo.Droid
{
    public class PushNotificationSubscribeService : IPushNotificationSubscribeService
    {
        public void SendTokenToServer()
        {
            // This needs SplashActivity.OnCreate to have run already, since Instance is only set
            // there.
            SplashActivity.Instance.SendTokenToServer();
        }
    }
}
