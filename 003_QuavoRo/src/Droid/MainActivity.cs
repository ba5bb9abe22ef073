using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Magnet.Mobile.Droid;
using Plugin.Badge.Abstractions;
using QuavoRo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Hosts the Forms app; SplashActivity starts it with the push notification the app was opened
    /// from, if any.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
            AppContainer.Initialize();
            LoadApplication(new App(Intent.GetStringExtra("pushNotification")));
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(new CartUpdatedReceiver(), new IntentFilter(DataNotificationService.CartUpdatedNotification));
        }

        /// <summary>
        /// Each cart count the cart service publishes goes on the cart tab's badge, as
        /// MainTabbedPage sets it at start: no badge for "0".
        /// </summary>
        class CartUpdatedReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                var count = intent.GetStringExtra(DataNotificationService.CartUpdatedMessage);
                var cartPage = (MainTabbedPage.Instance?.Children[2] as Xamarin.Forms.NavigationPage)?.RootPage;
                if (cartPage != null)
                {
                    TabBadge.SetBadgeText(cartPage, count == "0" ? null : count);
                    TabBadge.SetBadgeColor(cartPage, Color.FromHex("#ff0000"));
                }
            }
        }
    }
}
