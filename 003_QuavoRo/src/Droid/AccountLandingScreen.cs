/*
 * Shows the screen that offers registration or login. It is styled from the store theme and shows
 * either a store-preview logo or the bundled one. Register and login each start a child screen for
 * a result; when that child returns result code 100, this screen closes unless the returned intent
 * asks to keep it. When the store requires membership and there is no session token, the up button
 * is hidden. Back presses are ignored whenever membership is required, so the user cannot leave by
 * going back.
 */
using System;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    [Activity(LaunchMode=Android.Content.PM.LaunchMode.SingleTop)]
    public class AccountLandingScreen : BaseScreen
    {
        private IUserService _userService;

        // Subviews
        private LinearLayout _headerLinearLayout;
        private ImageView _logoImageView;
        private Button _registerButton;
        private TextView _existingAccountTextView;
        private Button _loginButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _userService = Container.Resolve<IUserService>();

            // With membership required and no session token yet, the home/up affordance is turned
            // off, so the action bar offers no way out of this screen.
            if(SessionService.Store.Settings.IsMembershipRequired && string.IsNullOrEmpty(_userService.SessionToken))
            {
                ActionBar.SetDisplayHomeAsUpEnabled(false);
                ActionBar.SetHomeButtonEnabled(false);
            }

            SetContentView(Resource.Layout.account_landing_screen);

            ViewDidLoad();
        }

        public void ViewDidLoad()
        {
            Title = Lang.Get(LangKey.LOGIN);
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            _headerLinearLayout = FindViewById<LinearLayout>(Resource.Id.AccountLandingScreenHeaderLinearLayout);
            _headerLinearLayout.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.MenuBackgroundColor));

            _logoImageView = FindViewById<ImageView>(Resource.Id.AccountLandingLogoImageView);

            var storePreviewService = Container.Resolve<StorePreviewService>();
            // In store-preview mode the logo arrives as a Base64 string. It is decoded, turned
            // into a bitmap and resized to 180 by 100 dp, converted to pixels, before display.
            if (storePreviewService.IsEnabled)
            {
                var imageBytes = System.Convert.FromBase64String(storePreviewService.StorePreview.Logo);
                var bitmap = ImageHelper.ResizeBitmap(BitmapFactory.DecodeByteArray(imageBytes, 0, 
                    imageBytes.Length), DimensionHelper.DpToPixel(180), DimensionHelper.DpToPixel(100));

                _logoImageView.SetImageBitmap(bitmap);
            } else
            {
                _logoImageView.SetImageResource(DrawableHelper.GetDrawableId(this, "logo"));    
            }

            _registerButton = FindViewById<Button>(Resource.Id.AccountLandingRegisterButton);
            _registerButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _registerButton.Text = Lang.Get(LangKey.REGISTER_ACTION).ToUpper();
            _registerButton.Click += (sender, e) =>
            {
                var intent = new Intent(this, typeof(RegisterScreen));
                StartActivityForResult(intent, 100);
            };

            _existingAccountTextView = FindViewById<TextView>(Resource.Id.AccountLandingExistingAccountTextView);
            _existingAccountTextView.Text = Lang.Get(LangKey.REGISTERED_ACCOUNT_HINT);

            _loginButton = FindViewById<Button>(Resource.Id.AccountLandingLoginButton);
            _loginButton.Text = Lang.Get(LangKey.LOGIN_ACTION).ToUpper();
            _loginButton.Click += (sender, e) =>
            {
                var intent = new Intent(this, typeof(LoginScreen));
                StartActivityForResult(intent, 100);
            };
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The test is on the result code the child returned, not on the request code; both
            // children are started with request code 100. A null intent also closes this screen;
            // only an intent with ExcludeLandingScreen set to true keeps it open.
            if ((int)resultCode == 100)
            {
                if (data == null || (data != null && !data.GetBooleanExtra("ExcludeLandingScreen", false)))
                {
                    Finish();
                }
            }
        }

        public override void OnBackPressed()
        {
            // Without the base call the back press is swallowed, so when membership is required
            // this screen cannot be dismissed with back.
            if(!SessionService.Store.Settings.IsMembershipRequired)
            {                
                base.OnBackPressed();
            }
        }
    }
}
