/*
 * Shows the signed-in customer's name and email, with links to profile editing, the address list
 * and logout. OnCreate resolves services from Container and wires the controls. Every OnResume
 * fetches the profile again through ShopService.GetProfile, so returning from UpdateProfileScreen
 * shows fresh data. The fetched customer is stored in IUserService.Customer, which DisplayFields
 * reads and logout clears. The content layout stays invisible until a successful response arrives.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuavoRo.Services;
using QuavoRo.DTO;
using Android.Content;
using QuavoRo.UI.Dialogs;
using QuavoRo.Network;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    [Activity]
    public class AccountSummaryScreen : BaseScreen
    {
        #region Dialogs

        IMessageDialog _messageDialog;
        IWaitingDialog _waitingDialog;

        #endregion

        #region Services

        INotificationService _notificationService;
        ShopService _shopService;
        IUserService _userService;

        #endregion

        #region Controls

        LinearLayout _mainLinearLayout;
        TextView _fullNameTextView;
        TextView _emailTextView;
        Button _updateProfileButton;
        Button _addressButton;
        Button _logoutButton;

        #endregion

        #region Lifecycle methods

        /// <summary>
        /// Services must be resolved and the layout set before InitializeViewControls runs, because
        /// it looks up views and its logout handler uses _messageDialog.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _shopService = Container.Resolve<ShopService>();
            _userService = Container.Resolve<IUserService>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _messageDialog = Container.Resolve<IMessageDialog>();
            _notificationService = Container.Resolve<INotificationService>();

            SetContentView(Resource.Layout.account_summary_screen);

            Title = Lang.Get (LangKey.MY_ACCOUNT_INFORMATION);
            InitializeViewControls();
        }

        /// <summary>
        /// Runs on first show and on each return to this screen, so the profile is fetched again
        /// every time, for example after a successful update closes UpdateProfileScreen.
        /// </summary>
        protected override void OnResume()
        {
            LoadProfile();
            base.OnResume();
        }

        #endregion

        #region Private methods

        private void InitializeViewControls()
        {
            _mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.AccountSummaryScreenMainLinearLayout);
            // Invisible keeps the space but hides the content until HandleGetProfileCompleted
            // confirms a valid profile, so empty fields are not shown.
            _mainLinearLayout.Visibility = ViewStates.Invisible;

            _fullNameTextView = FindViewById<TextView>(Resource.Id.AccountSummaryScreenFullNameTextView);
            _emailTextView = FindViewById<TextView>(Resource.Id.AccountSummaryScreenEmailTextView);

            _updateProfileButton = FindViewById<Button>(Resource.Id.AccountSummaryScreenUpdateProfileButton);
            _updateProfileButton.Text = Lang.Get(LangKey.UPDATE_ACCOUNT_INFORMATION).ToUpper ();
            _updateProfileButton.Click += (object c, EventArgs d) =>
            {
				Intent data = new Intent(this, typeof(UpdateProfileScreen));
                StartActivity(data);
            };

            _addressButton = FindViewById<Button>(Resource.Id.AccountSummaryScreenAddressButton);
            _addressButton.Text = Lang.Get(LangKey.MY_ADDRESSES).ToUpper ();
            _addressButton.Click += (object c, EventArgs d) =>
            {
				Intent data = new Intent(this, typeof(AddressListScreen));
                data.PutExtra("selectForCheckout", false);
                StartActivity(data);
            };

            _logoutButton = FindViewById<Button>(Resource.Id.AccountSummaryScreenLogoutButton);
            _logoutButton.Text = Lang.Get(LangKey.LOGOUT_ACTION).ToUpper ();
            _logoutButton.Click += (object c, EventArgs d) =>
            {
                // The session is cleared only inside the callback handed to
                // _messageDialog.Confirm, not directly on click.
                _messageDialog.Confirm(this, Lang.Get(LangKey.CONFIRMATION), Lang.Get(LangKey.LOGOUT_CONFIRMATION),
                    Lang.Get(LangKey.YES), Lang.Get(LangKey.NO), () =>
                {
                    // Clearing the tokens and the customer signs the user out locally;
                    // MenuAdapter's account row checks Customer against null to choose between its
                    // account and login labels.
                    _userService.SessionToken = string.Empty;
                    _userService.CartToken = string.Empty;
                    _userService.Customer = null;

                    var cartService = Container.Resolve<CartService>();
                    cartService.UpdateCartText(null);

                    if (SessionService.Store.Settings.IsDealerActive)
                    {
                        SessionService.RefreshHomePageWidgets = true;
                    }

                    // When the store requires membership and no session token remains,
                    // AccountLandingScreen is started before this screen finishes, so the user
                    // lands there after logout.
                    if (SessionService.Store.Settings.IsMembershipRequired && string.IsNullOrWhiteSpace(_userService.SessionToken))
                    {
                        Intent data = new Intent(this, typeof(AccountLandingScreen));
                        StartActivity(data);
                    }

                    Finish();
                });
            };

        }

        private void LoadProfile()
        {
            // HandleGetProfileCompleted hides the waiting dialog on both success and failure.
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
			_shopService.GetProfile(SessionService.Store.ID, HandleGetProfileCompleted);
        }

        #endregion

        #region Events

        private void HandleGetProfileCompleted(RestResponse<BaseResponse<CustomerDTO>> response)
        {
            // View and dialog work is posted to the UI thread, whatever thread the network
            // callback arrives on.
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs all three: a completed transport status, a parsed body and
                // ErrorCode 0. Anything else hides the content and passes response.Data, which may
                // be null, to ShopService.ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _mainLinearLayout.Visibility = ViewStates.Visible;
                    // The customer is stored first because DisplayFields reads from
                    // _userService.Customer, not from the response.
                    _userService.Customer = response.Data.Data;
                    DisplayFields();
                }
                else
                {
                    _mainLinearLayout.Visibility = ViewStates.Invisible;
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        private void DisplayFields()
        {
            _fullNameTextView.Text = string.Format("{0} {1}", _userService.Customer.FirstName, _userService.Customer.LastName);
            _emailTextView.Text = _userService.Customer.Email;
        }

        #endregion
    }
}
