/*
 * Shows the screen that follows a successful checkout, with a localized success message and an OK
 * button tinted with the store's primary color. Both the OK button and the back key run
 * NavigateToHome, which starts HomeScreen with ClearTop.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Square.Picasso;

namespace QuavoRo.Droid
{
    [Activity ()]            
    public class CheckoutCompletedScreen : BaseScreen
    {
        private ImageView _checkImageView;
        private TextView _successTextView;
        private LinearLayout _infoLinearLayout;
        private Button _okButton;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.checkout_completed_screen);

            ViewDidLoad();
        }

        public void ViewDidLoad ()
        {
            this.Title = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.ORDER);

            InitializeViewControls ();
        }

        private void InitializeViewControls ()
        {
            _checkImageView = this.FindViewById<ImageView> (Resource.Id.CheckoutCompletedScreenCheckImageView);

            _successTextView = this.FindViewById<TextView> (Resource.Id.CheckoutCompletedScreenSuccessTextView);
            _successTextView.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.ORDER_SENT).ToUpper();

            _infoLinearLayout = this.FindViewById<LinearLayout> (Resource.Id.CheckoutCompletedScreenInfoLinearLayout);
            _okButton = this.FindViewById<Button> (Resource.Id.CheckoutCompletedScreenOkButton);
            _okButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _okButton.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.OK).ToUpper();
            // Tapping OK does the same as the back key, so both exits from this screen lead home.
            _okButton.Click += (object sender, EventArgs e) => 
            {
                this.NavigateToHome();
            };
        }

        /// <summary>
        /// Back is overridden so it goes home instead of returning to the checkout screen that
        /// opened this one.
        /// </summary>
        public override void OnBackPressed ()
        {
            this.NavigateToHome();
        }

        private void NavigateToHome ()
        {
            var intent = new Intent (this, typeof(HomeScreen));
            // ClearTop finishes any activities above an existing HomeScreen in the back stack, so
            // the checkout screens are removed instead of left under it.
            intent.AddFlags (ActivityFlags.ClearTop);

            this.StartActivity (intent);
        }
    }
}
