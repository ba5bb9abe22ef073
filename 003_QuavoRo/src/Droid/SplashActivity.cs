/*
 * Launcher splash screen that passes any push payload on to the main activity and can start token
 * registration when Google Play services is usable. OnCreate stores the activity in a static
 * property, which the dependency-service wrapper uses to reach SendTokenToServer. OnResume then
 * starts MainActivity, copying the "pushNotification" extra across.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using AndroidX.AppCompat.App;

namespace QuavoRo.Droid
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/splashscreen", MainLauncher = true, NoHistory = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTask, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate and never cleared in this class, so it holds the most recently created
        /// splash activity.
        /// </summary>
        public static SplashActivity Instance { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Instance = this;

            // When the task is only being brought back to the front, the splash finishes inside
            // OnCreate, so OnResume does not start a second MainActivity.
            if ((this.Intent.Flags & ActivityFlags.BroughtToFront) != 0)
            {
                this.Finish();
                return;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            var mainActivityIntent = new Intent(this, typeof(MainActivity));
            // A missing extra gives null, and that null is passed on to MainActivity unchanged.
            var pushData = this.Intent.GetStringExtra("pushNotification");
            mainActivityIntent.PutExtra("pushNotification", pushData);
            StartActivity(mainActivityIntent);
        }

        public void SendTokenToServer()
        {
            if (IsPlayServicesAvailable())
            {
                var intent = new Intent(this, typeof(RegistrationIntentService));
                StartService(intent);
            }
        }

        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Any result other than success returns false. Only an error the user cannot resolve
            // also finishes the activity.
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    string errString = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                }
                else
                {
                    string errString = "Sorry, this device is not supported";
                    Finish();
                }
                return false;
            }
            return true;
        }
    }
}
