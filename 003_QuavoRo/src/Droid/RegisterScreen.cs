/*
 * Collects a new customer's details, checks them and sends a registration to the shop service for
 * the current store. OnCreate resolves the services, then builds the views through ViewDidLoad and
 * InitializeViewControls, which set localized hints and wire the gender spinner, birth-date picker
 * and register button. The spinner and picker keep their choices in the nullable _gender and
 * _birthDate fields. The register button runs FieldsAreValid first, and only then shows a waiting
 * dialog and sends the request. By the customer status in the reply, the callback either signs the
 * user in and finishes with result 100, or finishes with Result.Ok after an activation notice.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Text;
using Android.Content.PM;
using Android.Graphics;

using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.DTO;
using QuavoRo.Network;
using CustomerStatus = QuavoRo.DTO.CustomerStatus;

namespace QuavoRo.Droid
{
    [Activity]
	public class RegisterScreen : BaseScreen
	{
		#region Fields
		IWaitingDialog  _waitingDialog = null;
		IMessageDialog _messageDialog = null;
		private ShopService _shopService;
		private IUserService _userService;
		private IStoreService _storeService;
		EditText _firstNameEditText;
		EditText _lastNameEditText;
		EditText _emailEditText;
		EditText _passwordEditText;
		TextView _genderTextView;
		Spinner _genderSpinner;

		EditText _phoneEditText;
		TextView _birthDateTitleTextView;
		TextView _birthDateTextView;
		LinearLayout _birthDateButton;

		CheckBox _licenseAgreementCheckBox;
		CheckBox _marketingCheckBox;

		Button _registerButton;
		/// <summary>
		/// Null until the user confirms a date in the picker; it is sent as is, so a missing birth
		/// date reaches the service as null.
		/// </summary>
		DateTime? _birthDate;
		/// <summary>
		/// Null while the spinner is on its first entry; otherwise 2 or 1, as set by the
		/// ItemSelected handler below.
		/// </summary>
		int? _gender = null;
		#endregion

		#region iOS Events
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_shopService = Container.Resolve<ShopService>();
			_userService = Container.Resolve<IUserService>();
			this._waitingDialog = Container.Resolve<IWaitingDialog>();
			_messageDialog = Container.Resolve<IMessageDialog>();

			_storeService = Container.Resolve<IStoreService> ();

			this.SetContentView(Resource.Layout.register_screen);
			this.ViewDidLoad();
		}

		public void ViewDidLoad()
		{			
			this.Title = Lang.Get (LangKey.REGISTER);
			this.InitializeViewControls ();
		
		}
		#endregion

		#region Methods
		private void InitializeViewControls() {

			_firstNameEditText = FindViewById<EditText> (Resource.Id.RegisterScreenFirstNameEditText);
			_firstNameEditText.Hint = Lang.Get (LangKey.FIRST_NAME);

			_lastNameEditText = FindViewById<EditText> (Resource.Id.RegisterScreenLastNameEditText);
			_lastNameEditText.Hint = Lang.Get (LangKey.LAST_NAME);

			_emailEditText = FindViewById<EditText> (Resource.Id.RegisterScreenEmailEditText);
			_emailEditText.Hint = Lang.Get (LangKey.EMAIL);

			_passwordEditText = FindViewById<EditText> (Resource.Id.RegisterScreenPasswordEditText);
			_passwordEditText.Hint = Lang.Get (LangKey.PASSWORD);

            _phoneEditText = FindViewById<EditText>(Resource.Id.RegisterScreenPhoneEditText);
            // The store setting decides whether a phone number is mandatory; FieldsAreValid checks
            // the same flag, so the hint and the validation stay in step.
            if(!SessionService.Store.Settings.RegisterMobileRequired)
                _phoneEditText.Hint = string.Format("{0} ({1})", Lang.Get(LangKey.PHONE), Lang.Get(LangKey.OPTIONAL));
            else
                _phoneEditText.Hint = Lang.Get(LangKey.PHONE);

            _birthDateTitleTextView = FindViewById<TextView>(Resource.Id.RegisterScreenBirthDateTitleTextView);
            _birthDateTitleTextView.Text = Lang.Get(LangKey.BIRTH_DATE);;

            _birthDateTextView = FindViewById<TextView>(Resource.Id.RegisterScreenBirthDate);
			// Before any date is picked, the value slot shows a select-optional prompt;
			// BirthDateSelected replaces it with the chosen date.
			_birthDateTextView.Text = string.Format("{0} ({1})", Lang.Get(LangKey.SELECT), Lang.Get(LangKey.OPTIONAL));

            _genderTextView = FindViewById<TextView>(Resource.Id.RegisterScreenGenderTitleTextView);
            _genderTextView.Text = Lang.Get (LangKey.GENDER);

			_genderSpinner = FindViewById<Spinner> (Resource.Id.RegisterScreenGenderSpinner);
			// Spinner position 0 is the "select (optional)" entry and clears the gender back to
			// null; position 1 (female) sends 2 and position 2 (male) sends 1, in the adapter order
			// below, so reordering the adapter list changes the values sent.
			_genderSpinner.ItemSelected += (sender, e) => {
				switch (e.Position) {
					case 0:
						_gender = null;
						break;
					case 1:
						_gender = 2;
						break;
					case 2:
						_gender = 1;
						break;
				}
			};
			var genderAdapter = new ArrayAdapter (this, Resource.Drawable.spinner_item, new string[] {
				string.Format("{0} ({1})", Lang.Get(LangKey.SELECT), Lang.Get(LangKey.OPTIONAL)),
				Lang.Get(LangKey.FEMALE),
				Lang.Get(LangKey.MALE),
			});
			genderAdapter.SetDropDownViewResource (Resource.Drawable.spinner_item);
			_genderSpinner.Adapter = genderAdapter;

			_birthDateButton = FindViewById<LinearLayout> (Resource.Id.RegisterScreenBirthDateButton);
			_birthDateButton.Click += (sender, e) => {
                if (_birthDate.HasValue) {
                    // DatePickerDialog counts months from 0, so a stored birth date in March
                    // (Month 3) reopens the picker at month index 2; without a date it starts at 1
                    // January 1970.
                    var datePicker = new DatePickerDialog(this, BirthDateSelected, _birthDate.Value.Year, _birthDate.Value.Month - 1, _birthDate.Value.Day);
                    datePicker.Show();

                } else {
                    var datePicker = new DatePickerDialog(this, BirthDateSelected, 1970, 0, 1);
                    datePicker.Show();
                }
			};

			_licenseAgreementCheckBox = FindViewById<CheckBox> (Resource.Id.RegisterScreenLicenseAgreementCheckBox);
            _licenseAgreementCheckBox.Text = Lang.Get(LangKey.I_ACCEPT_TERMS);

            _marketingCheckBox = FindViewById<CheckBox> (Resource.Id.RegisterScreenMarketingCheckBox);
            _marketingCheckBox.Text = Lang.Get(LangKey.I_WANT_PROMOTIONS);

			_registerButton = FindViewById<Button> (Resource.Id.RegisterScreenRegisterButton);
			// The colour comes from the store's theme, so the button follows the current store's
			// branding.
			_registerButton.SetBackgroundColor (ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
			_registerButton.Text = Lang.Get(LangKey.REGISTER_ACTION).ToUpper();
			_registerButton.Click += (c, d) => Register();
		}

		void BirthDateSelected (object sender, DatePickerDialog.DateSetEventArgs e) {
			// Storing the picked day lets the next click reopen the picker on that date instead of
			// the 1970 default.
			_birthDate = e.Date;
			_birthDateTextView.Text = e.Date.ToShortDateString();
			_birthDateTitleTextView.Text = Lang.Get (LangKey.BIRTH_DATE);
		}

		#endregion

		#region Register
		private void Register() {
			// Nothing is sent and no waiting dialog appears unless every check passes;
			// FieldsAreValid itself shows the warning for the first failure.
			if (FieldsAreValid ()) {
				_waitingDialog.Show (this, Lang.Get (LangKey.PROCESSING));
				// The phone text is sent even when it is empty and optional, birth date and gender
				// go as nullable values, and the marketing box's checked state is sent as a flag.
				_shopService.Register(_storeService.StoreID, QuavoRo.DTO.DeviceType.Android, _userService.DeviceToken, _firstNameEditText.Text, _lastNameEditText.Text, _emailEditText.Text, _passwordEditText.Text, _phoneEditText.Text, _birthDate, _gender, _marketingCheckBox.Checked, HandleRegisterCompleted);
			}
		}

		/// <summary>
		/// Checks run in form order and return at the first failure, so only one warning shows at a
		/// time: a blank first name plus a bad email shows just the first-name message. Blank means
		/// null, empty or whitespace only.
		/// </summary>
		protected bool FieldsAreValid() {

			if (string.IsNullOrWhiteSpace(_firstNameEditText.Text)) {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get (LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get (LangKey.FIRST_NAME)), Lang.Get (LangKey.OK));
				return false;
			}

			if (string.IsNullOrWhiteSpace(_lastNameEditText.Text)) {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.LAST_NAME)), Lang.Get(LangKey.OK));
				return false;
			}

			if (string.IsNullOrWhiteSpace(_emailEditText.Text)) {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.EMAIL)), Lang.Get(LangKey.OK));
				return false;
			}

			// This is reached only once the email is non-blank, so the format check never sees
			// empty text.
			if (!ValidationHelper.IsValidEmail(_emailEditText.Text)) {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.EMAIL_IS_NOT_VALID), Lang.Get(LangKey.OK));
				return false;
			}

			if (string.IsNullOrWhiteSpace(_passwordEditText.Text)) {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.PASSWORD)), Lang.Get(LangKey.OK));
				return false;
			}

            if (SessionService.Store.Settings.RegisterMobileRequired && string.IsNullOrWhiteSpace(_phoneEditText.Text)) {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.PHONE)), Lang.Get(LangKey.OK));
				return false;
			}

			// The terms checkbox is checked last, so it is reported only after all text fields
			// pass.
			if (!_licenseAgreementCheckBox.Checked) {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.ERROR_ACCEPT_TERMS), Lang.Get(LangKey.OK));
				return false;
			}

			return true;
		}

		private void HandleRegisterCompleted(RestResponse<RegisterResponse> response) {
			RunOnUiThread (() => {
				_waitingDialog.Hide ();
				// Success needs a completed transport, a non-null body and error code 0; any other
				// case goes to ShowErrorMessage with the body as received, which may be null.
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0) {

					// The integer status is cast to CustomerStatus; a value that matches neither
					// case leaves the screen open with no message, and the waiting dialog already
					// hidden.
					switch ((CustomerStatus)response.Data.CustomerStatus) {
						// An active account is signed in right away by storing the session token
						// and customer before the confirmation is shown; result 100 closes the
						// account landing screen, as a login does.
						case CustomerStatus.Active:
							_userService.SessionToken = response.Data.SessionToken;
							_userService.Customer = response.Data.Customer;
                            _messageDialog.Show(this, Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_ACTIVATED), Lang.Get(LangKey.OK), () => {
								this.SetResult((Result)100);
								this.Finish();
							});
							break;
						// A pending account gets no session and returns Result.Ok, so the account
						// landing screen stays open.
						case CustomerStatus.ActivationRequired:
                            _messageDialog.Show(this, Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_ACTIVATION_REQUIRED), Lang.Get(LangKey.OK), () => {
								this.SetResult(Result.Ok);
								this.Finish();
							});
							break;
					}

				} else {
					_shopService.ShowErrorMessage(this, response.Data);
				}
			});
        }
		#endregion

        #region Helpers
		/// <summary>
		/// When a child activity ends with result 100, this screen also finishes with 100 and
		/// passes the same intent data up, so the whole chain closes together.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
			base.OnActivityResult(requestCode, resultCode, data);

			if ((int)resultCode == 100) {
				SetResult((Result)100, data);
				this.Finish ();
			}
		}
		#endregion

	}
}
