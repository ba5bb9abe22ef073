/*
 * Launcher activity that loads the store configuration from the server and decides where the app
 * goes next. OnCreate initializes the container, sets the thread culture from the store language
 * and, when store preview is enabled, shows a preview splash image. Every OnResume calls
 * LoadStore, whose callback expires an old cart token, handles a required or optional app update,
 * or offers a retry on failure. NavigateToHome saves the store and customer to the session, starts
 * push registration when possible and opens HomeScreen, forwarding the launch intent's push
 * payload. It also opens AccountLandingScreen when membership is required and no session token
 * exists.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using System.Globalization;
using System.Threading;

namespace QuavoRo.Droid
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack once another activity is shown.
    /// </summary>
    [Activity(Theme="@style/Theme.Splash", MainLauncher = true, AlwaysRetainTaskState = true, NoHistory = true)]
    public class SplashScreen : BaseScreen
    {
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private ShopService _shopService;
        private IStoreService _storeService;
        private IUserService _userService;
        private StorePreviewService _storePreviewService;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // BaseScreen skips container setup for this screen, so it is initialized here before
            // any Resolve call.
            Container.Initialize();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _messageDialog = Container.Resolve<IMessageDialog>();
            _storeService = Container.Resolve<IStoreService>();
            _userService = Container.Resolve<IUserService>();
            _shopService = Container.Resolve<ShopService>();
            _storePreviewService = Container.Resolve<StorePreviewService>();

            Thread.CurrentThread.CurrentCulture = new CultureInfo(_storeService.LanguageCode);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(_storeService.LanguageCode);

            // Window features have to be requested before SetContentView, which comes at the end
            // of OnCreate.
            RequestWindowFeature(WindowFeatures.NoTitle);
            if (_storePreviewService.IsEnabled)
            {
                // The preview splash is a base64 string decoded into image bytes and set as the
                // window background.
                byte[] backgroundBytes = Convert.FromBase64String(_storePreviewService.StorePreview.Splash);
                BitmapDrawable bitmapDrawable = new BitmapDrawable(BitmapFactory.DecodeByteArray(backgroundBytes, 0, backgroundBytes.Length));
                Window.SetBackgroundDrawable(bitmapDrawable);
            }

            SetContentView(Resource.Layout.splash_screen);
        }

        private string GetGooglePlayStoreUrl()
        {
            string package = this.ApplicationInfo.PackageName;
            // Builds a market-scheme Play Store link from the package name.
            return "market://details?id=" + package;
        }

        protected override void OnResume()
        {
            // Loading on every resume means that coming back after leaving for an update download
            // runs the check again.
            LoadStore();

            base.OnResume();
        }

        public void LoadStore()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            _shopService.GetStore(_storeService.StoreID, DeviceType.Android, Helpers.DeviceHelper.GetUniqueId(this), PackageManager.GetPackageInfo(this.PackageName, 0).VersionName, HandleGetStoreCompleted);
        }

        private void HandleGetStoreCompleted(RestResponse<StoreResponse> response)
        {
            RunOnUiThread(() =>
            { 
                _waitingDialog.Hide();
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    DateTime lastCreateDateTime = _userService.CartTokenCreatedDate;
                    DateTime now = DateTime.UtcNow;

                    // A cart token more than six hours old is dropped together with the badge
                    // text: created at 08:00 UTC and checked at 15:00, 08:00 is earlier than
                    // 09:00, so the cart is reset.
                    if (lastCreateDateTime < now.AddHours(-6))
                    {
                        Container.Resolve<CartService>().UpdateCartText(null);
                        _userService.CartToken = string.Empty;
                    }

                    if (response.Data.Update != null && response.Data.Update.IsAvailable)
                    {
                        // A required update offers only OK, which opens the download, so it gives
                        // no path to HomeScreen; an optional one lets the user continue with No.
                        if (response.Data.Update.IsRequired)
                        {
                            _messageDialog.Show(this, Lang.Get(LangKey.NEW_VERSION), Lang.Get(LangKey.NEW_VERSION_DOWNLOAD_REQUIRED), Lang.Get(LangKey.OK), () =>
                            {
                                DownloadNewVersion(response.Data.Update.Url);
                            });
                        }
                        else
                        {
                            _messageDialog.Confirm(this, Lang.Get(LangKey.NEW_VERSION), Lang.Get(LangKey.NEW_VERSION_DOWNLOAD_CONFIRMATION), Lang.Get(LangKey.YES), Lang.Get(LangKey.NO), () =>
                            {
                                DownloadNewVersion(response.Data.Update.Url);
                            }, () =>
                            {
                                NavigateToHome(response.Data);
                            });
                        }
                    }
                    else
                    {
                        NavigateToHome(response.Data);
                    }

                }
                else
                {
                    // Any failure, including a non-zero ErrorCode, shows a retry dialog that calls
                    // LoadStore again.
                    _messageDialog.Show(this, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.CONNECTION_ERROR), Lang.Get(LangKey.TRY_AGAIN), () =>
                    {
                        LoadStore();
                    });
                }
            });
        }

        private void NavigateToHome(StoreResponse data)
        {
            SessionService.Store = data.Store;

            if (data.Customer != null)
            {
                _userService.Customer = data.Customer;
            }
            else
            {
                // Without a customer in the response the stored session token is cleared, so the
                // membership check below sees an empty token.
                _userService.SessionToken = string.Empty;
            }

            // Push registration is started only when Play services report success and the store
            // has an Android push token.
            if (IsPlayServicesAvailable() && !string.IsNullOrEmpty(data.Store.AndroidPushToken))
            {
                var intent = new Intent(this, typeof(RegistrationIntentService));
                StartService(intent);
            }

            var homeIntent = new Intent(this, typeof(HomeScreen));
            // The push payload from the launch intent is passed on so HomeScreen can open the
            // linked page.
            homeIntent.PutExtra("pushNotification", Intent.GetStringExtra("pushNotification"));
            StartActivity(homeIntent);

            // Started after HomeScreen so the account screen sits on top of it.
            if (SessionService.Store.Settings.IsMembershipRequired && string.IsNullOrWhiteSpace(_userService.SessionToken))
            {
                var mainIntent = new Intent(this, typeof(AccountLandingScreen));
                StartActivity(mainIntent);
            }
        }

        void DownloadNewVersion(string url)
        {
            // Marks the session as updating before handing the URL to whichever app handles
            // ACTION_VIEW.
            SessionService.IsUpdating = true;
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Android.Content.Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Any result other than Success, such as missing or outdated services, counts as
            // unavailable.
            if (resultCode != ConnectionResult.Success)
                return false;
            else
                return true;
        }
    }
}
