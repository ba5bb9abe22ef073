/*
 * Restarts registration when Google Play services reports a refreshed instance ID token, by
 * starting RegistrationIntentService.
 */
using Android.App;
using Android.Content;
using Android.Gms.Iid;
using Android.OS;

namespace QuavoRo.Droid
{
	[Service(Exported = false), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
	class CustomInstanceIDListenerService : InstanceIDListenerService
	{
		public override void OnTokenRefresh()
		{
			var intent = new Intent(this, typeof(RegistrationIntentService));
			StartService(intent);
		}
	}
}
