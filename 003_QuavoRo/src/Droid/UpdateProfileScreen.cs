/*
 * Lets the signed-in customer edit name, phone, gender, birth date and marketing consent, and send
 * the changes to the shop. OnCreate builds the controls with the form hidden, then fetches the
 * profile. HandleGetProfileCompleted stores the profile in IUserService.Customer, and
 * DisplayFields copies it into the controls. Spinner and date-picker handlers keep the chosen
 * gender and birth date in _gender and _birthDate. UpdateProfile sends these with the text fields
 * once FieldsAreValid passes. A successful update replaces the stored customer and closes the
 * screen after the user acknowledges the message.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using QuavoRo.Services;
using QuavoRo.UI.Dialogs;
using QuavoRo.DTO;
using QuavoRo.Network;
using Android.OS;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    [Activity]
    public class UpdateProfileScreen : BaseScreen
    {
        #region Fields

        /// <summary>
        /// These hold the values sent on update; both start null and are filled from the loaded
        /// profile or from the user's picks.
        /// </summary>
        DateTime? _birthDate;
        /// <summary>
        /// Gender codes: 1 is shown as the male entry, 2 as the female entry, and null as not
        /// selected.
        /// </summary>
        int? _gender;

        #endregion

        #region Dialogs

        IWaitingDialog _waitingDialog;
        IMessageDialog _messageDialog;

        #endregion

        #region Services

        ShopService _shopService;
        IUserService _userService;
        IStoreService _storeService;

        #endregion

        #region Controls

        LinearLayout _mainLinearLayout;
        EditText _firstNameEditText;
        EditText _lastNameEditText;
        EditText _phoneEditText;
        TextView _genderTextView;
        Spinner _genderSpinner;
        LinearLayout _birthDateButton;
        TextView _birthDateTitleTextView;
        TextView _birthDateTextView;
        CheckBox _marketingCheckBox;
        Button _updateButton;

        #endregion

        #region Lifecycle methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _shopService = Container.Resolve<ShopService>();
            _userService = Container.Resolve<IUserService>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _messageDialog = Container.Resolve<IMessageDialog>();
            _storeService = Container.Resolve<IStoreService>();

            SetContentView(Resource.Layout.update_profile_screen);

            // Controls must exist before LoadProfile, because its completion handler writes into
            // them.
            ViewDidLoad();
            LoadProfile();
        }

        #endregion

        #region Private methods

        public void ViewDidLoad()
        {
            Title = Lang.Get(LangKey.UPDATE_ACCOUNT_INFORMATION);
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            _mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.UpdateProfileScreenMainLinearLayout);
            // Gone until the profile loads, so the placeholder texts set below are not shown as
            // data; the form stays hidden if loading fails.
            _mainLinearLayout.Visibility = ViewStates.Gone;

            _firstNameEditText = FindViewById<EditText>(Resource.Id.UpdateProfileScreenFirstNameEditText);
            // These label texts stay in the fields only until DisplayFields overwrites them with
            // the profile values.
            _firstNameEditText.Text = Lang.Get(LangKey.FIRST_NAME);

            _lastNameEditText = FindViewById<EditText>(Resource.Id.UpdateProfileScreenLastNameEditText);
            _lastNameEditText.Text = Lang.Get(LangKey.LAST_NAME);
            _birthDateTitleTextView = FindViewById<TextView>(Resource.Id.UpdateProfileScreenBirthDateTitle);
            _birthDateTitleTextView.Text = Lang.Get(LangKey.BIRTH_DATE);

            _phoneEditText = FindViewById<EditText>(Resource.Id.UpdateProfileScreenPhoneEditText);
            _phoneEditText.Text = Lang.Get(LangKey.PHONE);

            _birthDateTextView = FindViewById<TextView>(Resource.Id.UpdateProfileScreenBirthDate);
            _birthDateTextView.Text = Lang.Get(LangKey.SELECT);
            _genderTextView = FindViewById<TextView>(Resource.Id.UpdateProfileScreenGenderTitle);
            _genderTextView.Text = Lang.Get(LangKey.GENDER);

            _genderSpinner = FindViewById<Spinner>(Resource.Id.UpdateProfileScreenGenderSpinner);
            _genderSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
            {
                // Maps spinner positions to gender codes: 0 (Select) gives null, 1 (Female) gives
                // 2, 2 (Male) gives 1. DisplayFields applies the inverse mapping.
                switch (e.Position)
                {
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
            ArrayAdapter<string> dataAdapter = new ArrayAdapter<string>(this, Resource.Drawable.spinner_item,
                new string[] { Lang.Get(LangKey.SELECT), Lang.Get(LangKey.FEMALE), Lang.Get(LangKey.MALE) });
            dataAdapter.SetDropDownViewResource(Resource.Drawable.spinner_item);
            _genderSpinner.Adapter = dataAdapter;

            _birthDateButton = FindViewById<LinearLayout>(Resource.Id.UpdateProfileScreenBirthDateButton);
            _birthDateButton.Click += (object sender, EventArgs e) =>
            {
                DatePickerDialog dialog;
                // DatePickerDialog months are zero-based, hence Month - 1; with no date set, the
                // dialog opens on January 1, sixteen years before the current year.
                if (_birthDate.HasValue)
                {
                    dialog = new DatePickerDialog(this, BirthDateSelected, _birthDate.Value.Year, _birthDate.Value.Month - 1, _birthDate.Value.Day);
                }
                else
                {
                    dialog = new DatePickerDialog(this, BirthDateSelected, DateTime.Now.Year - 16, 0, 1);
                }
                dialog.Show();
            };

            _marketingCheckBox = FindViewById<CheckBox>(Resource.Id.UpdateProfileScreenMarketingCheckBox);
            _marketingCheckBox.Text = Lang.Get(LangKey.I_WANT_PROMOTIONS);

            _updateButton = FindViewById<Button>(Resource.Id.UpdateProfileScreenUpdateButton);
            _updateButton.SetBackgroundColor(SessionService.Store.Theme.PrimaryColor.ConvertToColor());
            _updateButton.Text = Lang.Get(LangKey.UPDATE_ACTION).ToUpper();
            _updateButton.Click += (object c, EventArgs d) =>
            {
                UpdateProfile();
            };
        }

        private void BirthDateSelected(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Stores the picked date for the next update and shows it in the current culture's
            // short date format.
            _birthDate = e.Date;
            _birthDateTextView.Text = e.Date.ToShortDateString();
            _birthDateTitleTextView.Text = Lang.Get(LangKey.BIRTH_DATE);
        }

        private void LoadProfile()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
			// IStoreService.StoreID identifies the store for both the load and the update.
			_shopService.GetProfile(_storeService.StoreID, HandleGetProfileCompleted);
        }

        private void DisplayFields()
        {
            _firstNameEditText.Text = _userService.Customer.FirstName;
            _lastNameEditText.Text = _userService.Customer.LastName;

            _phoneEditText.Text = _userService.Customer.Phone;

            _gender = _userService.Customer.Gender;
            // Code 1 selects Male (position 2), any other value selects Female (position 1), and
            // null selects Select (position 0). SetSelection may raise ItemSelected, which for
            // codes 1 and 2 writes back the same _gender value.
            if (_userService.Customer.Gender.HasValue)
            {
                if (_userService.Customer.Gender.Value == 1)
                {
                    _genderSpinner.SetSelection(2);
                }
                else
                {
                    _genderSpinner.SetSelection(1);
                }
            }
            else
            {
                _genderSpinner.SetSelection(0);
            }

            _birthDate = _userService.Customer.BirthDate;
            if (_userService.Customer.BirthDate.HasValue)
            {
                _birthDateTextView.Text = _userService.Customer.BirthDate.Value.ToShortDateString();
                _birthDateTitleTextView.Text = Lang.Get(LangKey.BIRTH_DATE);
            }
            else
            {
                // Without a stored birth date the field is blanked instead of keeping the Select
                // prompt.
                _birthDateTextView.Text = "";
                _birthDateTitleTextView.Text = Lang.Get(LangKey.BIRTH_DATE);
            }

            _marketingCheckBox.Checked = _userService.Customer.IsMarketingAllowed;
        }

        private void UpdateProfile()
        {
            // When validation fails, nothing is sent and no waiting dialog appears; FieldsAreValid
            // has already shown the warning.
            if (FieldsAreValid())
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
				_shopService.UpdateProfile(_storeService.StoreID, _firstNameEditText.Text, _lastNameEditText.Text, _phoneEditText.Text, _birthDate, _gender,
                    _marketingCheckBox.Checked, HandleUpdateProfileCompleted);
            }
        }

        /// <summary>
        /// Checks first name, last name, then phone, in that order, and warns only about the first
        /// blank one; with both names empty, only the first name is reported. Whitespace-only text
        /// counts as blank. Gender, birth date and marketing consent are optional.
        /// </summary>
        protected bool FieldsAreValid()
        {
            if (string.IsNullOrWhiteSpace(_firstNameEditText.Text))
            {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.FIRST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }

            if (string.IsNullOrWhiteSpace(_lastNameEditText.Text))
            {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.LAST_NAME)), Lang.Get(LangKey.OK));
                return false;
            }

            if (string.IsNullOrWhiteSpace(_phoneEditText.Text))
            {
                _messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.PHONE)), Lang.Get(LangKey.OK));
                return false;
            }

            return true;
        }

        #endregion

        #region Events

        private void HandleGetProfileCompleted(RestResponse<BaseResponse<CustomerDTO>> response)
        {
            RunOnUiThread(() =>
                {
                    _waitingDialog.Hide();

                    // Success needs a completed status, a non-null body and ErrorCode 0. On
                    // failure the form stays hidden and ShopService reports the error.
                    if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                    {
                        _userService.Customer = response.Data.Data;
                        _mainLinearLayout.Visibility = ViewStates.Visible;
                        DisplayFields();
                    }
                    else
                    {
                        _shopService.ShowErrorMessage(this, response.Data);
                    }
                });
        }

        private void HandleUpdateProfileCompleted(RestResponse<BaseResponse<CustomerDTO>> response)
        {
            RunOnUiThread(() =>
                {
                    _waitingDialog.Hide();

                    // On success the stored customer is replaced with the server's copy before the
                    // message is shown. The screen finishes only from the dialog's OK callback, so
                    // a screen underneath such as AccountSummaryScreen reloads the profile in
                    // OnResume when it comes back into view.
                    if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                    {
                        _userService.Customer = response.Data.Data;
                        _messageDialog.Show(this, Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_UPDATED), Lang.Get(LangKey.OK), 
                            () =>
                            {
                                Finish();
                            });
                    }
                    else
                    {
                        // The form stays open with the user's edits so the update can be retried.
                        _shopService.ShowErrorMessage(this, response.Data);
                    }
                });
        }

        #endregion
    }
}
