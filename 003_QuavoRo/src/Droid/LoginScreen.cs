/*
 * Collects an email and password, checks them locally, and signs the customer in to the current
 * store through ShopService. For an active account, the session token and customer are stored in
 * IUserService and the screen finishes with result code 100. An account that needs activation gets
 * a notice first and then finishes with the same code. A lost-password link, shown only if the
 * store settings give a URL, opens PageScreen with that URL.
 */
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Network;
using Newtonsoft.Json;

namespace QuavoRo.Droid
{
	[Activity]
	public class LoginScreen : BaseScreen
	{
		private IWaitingDialog _waitingDialog;
		private IMessageDialog _messageDialog;
		private ShopService _shopService;
		private IUserService _userService;
		private INotificationService _notificationService;

		private EditText _emailEditText;
		private EditText _passwordEditText;
		private Button _loginButton;
		private TextView _lostPasswordTextView;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_shopService = Container.Resolve<ShopService>();
			_userService = Container.Resolve<IUserService>();
			_waitingDialog = Container.Resolve<IWaitingDialog>();
			_messageDialog = Container.Resolve<IMessageDialog>();
			_notificationService = Container.Resolve<INotificationService>();

			SetContentView(Resource.Layout.login_screen);
			ViewDidLoad();
		}

		public void ViewDidLoad()
		{
			Title = Lang.Get(LangKey.LOGIN);

			InitializeViewControls();
		}

		private void InitializeViewControls()
		{
			_emailEditText = base.FindViewById<EditText>(Resource.Id.LoginScreenEmailTextView);
			_emailEditText.Hint = Lang.Get(LangKey.EMAIL);

			_passwordEditText = base.FindViewById<EditText>(Resource.Id.LoginScreenPasswordEditText);
			_passwordEditText.Hint = Lang.Get(LangKey.PASSWORD);

			_loginButton = base.FindViewById<Button>(Resource.Id.LoginScreenLoginButton);
			_loginButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
			_loginButton.Text = Lang.Get(LangKey.LOGIN_ACTION).ToUpper();
			_loginButton.Click += (object sender, System.EventArgs e) => Login();

			_lostPasswordTextView = base.FindViewById<TextView>(Resource.Id.LoginScreenLostPasswordTextView);
			// The link is hidden when the store has no lost-password URL, whether it is null or
			// empty.
			if (string.IsNullOrEmpty(SessionService.Store.Settings.LostMyPasswordUrl))
				_lostPasswordTextView.Visibility = ViewStates.Gone;
			else
			{
				_lostPasswordTextView.Visibility = ViewStates.Visible;
				_lostPasswordTextView.Text = Lang.Get(LangKey.LOST_MY_PASSWORD);
				_lostPasswordTextView.Click += (object sender, System.EventArgs e) => 
				{
					PageDTO page = new PageDTO
					{
						Title = Lang.Get(LangKey.LOST_MY_PASSWORD),
						PageType = PageType.Url,
						Url = SessionService.Store.Settings.LostMyPasswordUrl
					};
					var intent = new Intent(this, typeof(PageScreen));
					// PageScreen receives the page as a JSON string extra.
					intent.PutExtra("page", JsonConvert.SerializeObject(page));
					StartActivity(intent);
				};
			}
		}

		private void Login()
		{
			// On failure, validation shows its own warning, so no request is sent and no waiting
			// dialog opens.
			if (FieldsAreValid())
			{
				_waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
				_shopService.Login(SessionService.Store.ID, _emailEditText.Text, _passwordEditText.Text, HandleLoginCompleted);
			}
		}

		#region Handle Responses

		/// <summary>
		/// Checks run in order and stop at the first failure, so only one warning shows: empty
		/// email, then an email rejected by ValidationHelper, then empty password. Whitespace-only
		/// input counts as empty.
		/// </summary>
		protected bool FieldsAreValid()
		{
			if (string.IsNullOrWhiteSpace(_emailEditText.Text))
			{
				_messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.EMAIL)), Lang.Get(LangKey.OK));
				return false;
			}

			if (!ValidationHelper.IsValidEmail(_emailEditText.Text))
			{
				_messageDialog.Show(this, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.EMAIL_IS_NOT_VALID), Lang.Get(LangKey.OK));
				return false;
			}

			if (string.IsNullOrWhiteSpace(_passwordEditText.Text))
			{
				_messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.PASSWORD)), Lang.Get(LangKey.OK));
				return false;
			}

			return true;
		}

		private void HandleLoginCompleted(RestResponse<LoginResponse> response)
		{
			RunOnUiThread(() =>
			{
				_waitingDialog.Hide();
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					// Only Active and ActivationRequired are handled; any other status just closes
					// the waiting dialog and leaves the screen open with no message.
					switch (response.Data.CustomerStatus)
					{
						case CustomerStatus.Active:
							_userService.SessionToken = response.Data.SessionToken;
							_userService.Customer = response.Data.Customer;

							// When dealer mode is active, the home page widgets are flagged for
							// refresh after login.
							if (SessionService.Store.Settings.IsDealerActive)
								SessionService.RefreshHomePageWidgets = true;
								
							// Callers check for code 100 to detect a finished login;
							// OnActivityResult here checks for the same value.
							SetResult((Result)100);
							Finish();
							break;
						case CustomerStatus.ActivationRequired:
							// This branch stores no session token; the screen finishes only in the
							// dialog's callback.
							_messageDialog.Show(this, Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_ACTIVATION_REQUIRED), Lang.Get(LangKey.OK), () =>
							{
								SetResult((Result)100);
								Finish();
							});
							break;
					}
				}
				else
					_shopService.ShowErrorMessage(this, response.Data);
			});
		}
		#endregion

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// A child screen returning 100 is passed up with its data and this screen closes too,
			// chaining the completed flow back to the caller; other codes are ignored.
			if (resultCode == (Result)100)
			{
				SetResult((Result)100, data);
				Finish();
			}
		}
	}
}
