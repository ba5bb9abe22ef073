/*
 * Shows the signed-in customer's profile for editing, sends changes back, and can delete the
 * account. The constructor sets up labels, pickers and theme colours and hides the content. Each
 * time the page appears, OnAppearing fetches the profile, and only a successful reply reveals the
 * form and fills it. The service callbacks move to the main thread before they hide the waiting
 * dialog or touch controls. Gender and birth date are kept in fields that follow the pickers and
 * are sent on update. Delete asks for confirmation, clears the session and customer, and then
 * replaces the app's main page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.DTO;
using QuavoRo.Network;
using System.Threading;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.Services;

namespace QuavoRo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UpdateAccountPage : ContentPage
	{
		private IWaitingDialog _waitingDialog;
		private IMessageDialog _messageDialog;
		private IUserService _userService;
		private ISessionService _sessionService;
		private IStoreService _storeService;
		private ShopService _shopService;
		/// <summary>
		/// Gender code sent on update: null when unset, 1 or 2 for the picker entries, or any other
		/// value the stored profile held.
		/// </summary>
		private int? _gender;
		/// <summary>
		/// Index 0 is the "Select (optional)" entry and indexes 1 and 2 map to gender codes 1 and
		/// 2, so this order must match both gender switches.
		/// </summary>
		private string[] genderPickerSources;
		/// <summary>
		/// Stays null until the profile has a birth date or the user picks one, so an untouched
		/// picker sends no date.
		/// </summary>
		private DateTime? birthDate;

		public UpdateAccountPage(
			IWaitingDialog waitingDialog,
			IMessageDialog messageDialog,
			IUserService userService,
			ISessionService sessionService,
			ShopService shopService,
			IStoreService storeService)
		{
			_waitingDialog = waitingDialog;
			_messageDialog = messageDialog;
			_userService = userService;
			_sessionService = sessionService;
			_shopService = shopService;
			_storeService = storeService;

			// ViewLoad uses the XAML controls and Content, so it must run after
			// InitializeComponent.
			InitializeComponent();

			ViewLoad();
		}

		public void ViewLoad()
		{
			Title = Lang.Get(LangKey.UPDATE_ACCOUNT_INFORMATION).ToUpper(Thread.CurrentThread.CurrentCulture);
			NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
			BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
			// Stays hidden until HandleGetAccountInfoCompleted gets a successful profile; after a
			// failed load the form is never shown.
			Content.IsVisible = false;

			InitializeViewControls();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, so coming back to this page reloads the profile and
			// overwrites any unsaved edits.
			LoadProfile();
		}

		public void LoadProfile()
		{
			_waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));

			_shopService.GetProfile(_storeService.StoreID, HandleGetAccountInfoCompleted);
		}

		private void HandleGetAccountInfoCompleted(RestResponse<BaseResponse<CustomerDTO>> response)
		{
			// Dialogs and control values are changed on the main thread because this callback
			// comes from the service.
			Device.BeginInvokeOnMainThread(() =>
			{
				_waitingDialog.Hide();

				// Success needs a completed request, a parsed body and ErrorCode 0; otherwise
				// ShowErrorMessage receives response.Data, which can be null here.
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					_userService.Customer = response.Data.Data;
					Content.IsVisible = true;
					DisplayFields();
				}
				else
				{
					_shopService.ShowErrorMessage(response.Data);
				}
			});
		}

		public void DisplayFields()
		{
			// Names are shown upper-cased in the current culture, so an unchanged form sends them
			// back upper-cased.
			FirstNameEntry.Text = _userService.Customer.FirstName.ToUpper(Thread.CurrentThread.CurrentCulture);
			LastNameEntry.Text = _userService.Customer.LastName.ToUpper(Thread.CurrentThread.CurrentCulture);
			PhoneEntry.Text = _userService.Customer.Phone;
			EmailEntry.Text = _userService.Customer.Email;
			InfoCheckBox.IsChecked = _userService.Customer.IsMarketingAllowed;
			SelectedGender(_userService.Customer.Gender);
			// The placeholder marks the phone as optional only when the store does not require a
			// mobile number.
			if (!_sessionService.Store.Settings.RegisterMobileRequired)
			{
				PhoneEntry.Placeholder = string.Format("{0} ({1})", Lang.Get(LangKey.PHONE), Lang.Get(LangKey.OPTIONAL));
			}
			else if (string.IsNullOrWhiteSpace(_userService.Customer.Phone))
			{
				PhoneEntry.Placeholder = Lang.Get(LangKey.PHONE);
			}
			else
			{
				PhoneEntry.Text = _userService.Customer.Phone;
			}
			SelectedBirthDate(_userService.Customer.BirthDate);
		}

		public void InitializeViewControls()
		{
			// Gender

			GenderTitleLabel.Text = Lang.Get(LangKey.GENDER);

			genderPickerSources = new string[] {
				string.Format("{0} ({1})", Lang.Get(LangKey.SELECT), Lang.Get(LangKey.OPTIONAL)),
				Lang.Get(LangKey.MALE),
				Lang.Get(LangKey.FEMALE)
			};

			GenderPicker.ItemsSource = genderPickerSources;

			// These handlers also fire when DisplayFields sets SelectedIndex or Date in code,
			// which keeps the cached fields in step with the pickers.
			GenderPicker.SelectedIndexChanged += GenderPicker_SelectedIndexChanged;

			// Phone

			PhoneEntry.Placeholder = Lang.Get(LangKey.PHONE);

			// Birth Date

			BirthDateTitle.Text = Lang.Get(LangKey.BIRTH_DATE);

			BirthDatePicker.DateSelected += BirthDatePicker_DateSelected;

			// Promotions

			InfoCheckBox.Color = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
			InfoTitleLabel.Text = Lang.Get(LangKey.I_WANT_PROMOTIONS);

			// Form's buttons

			UpdateFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
			UpdateLabel.Text = Lang.Get(LangKey.UPDATE_ACTION);
		}

		// Button's Action

		public void OnUpdateLayoutTabbed(object sender, EventArgs e)
		{
			UpdateAccountInfo();
		}

		public void UpdateAccountInfo()
		{
			// When a required field is missing, nothing is sent; FieldsAreValid has already shown
			// the warning.
			if (FieldsAreValid())
			{
				_waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));

				// Gender and birth date come from the cached fields rather than from reading the
				// pickers here.
				_shopService.UpdateProfile(_storeService.StoreID, FirstNameEntry.Text, LastNameEntry.Text, PhoneEntry.Text, birthDate, _gender, InfoCheckBox.IsChecked, HandleUpdateAccountInfoCompleted);
			}
		}

		/// <summary>
		/// Checks the first name, then the last name, then the phone only if the store requires it,
		/// and warns about the first missing one only. Whitespace-only text counts as missing.
		/// </summary>
		protected bool FieldsAreValid()
		{
			if (string.IsNullOrWhiteSpace(FirstNameEntry.Text))
			{
				_messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.FIRST_NAME)), Lang.Get(LangKey.OK));
				return false;
			}
			if (string.IsNullOrWhiteSpace(LastNameEntry.Text))
			{
				_messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.LAST_NAME)), Lang.Get(LangKey.OK));
				return false;
			}
			if (_sessionService.Store.Settings.RegisterMobileRequired && string.IsNullOrWhiteSpace(PhoneEntry.Text))
			{
				_messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.PHONE)), Lang.Get(LangKey.OK));
				return false;
			}

			return true;
		}

		private void HandleUpdateAccountInfoCompleted(RestResponse<BaseResponse<CustomerDTO>> response)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				_waitingDialog.Hide();

				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					// The customer returned by the server replaces the cached one, so later reads
					// see the saved values.
					_userService.Customer = response.Data.Data;
					_messageDialog.Show(Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ACCOUNT_UPDATED), Lang.Get(LangKey.OK), () => { });
				}
				else
				{
					_shopService.ShowErrorMessage(response.Data);
				}
			});
		}

		// Gender

		private void GenderPicker_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Maps a picker index to a gender code; for example, index 2 sets _gender to 2.
			switch (GenderPicker.SelectedIndex)
			{
				case 0:
					_gender = null;
					break;
				case 1:
					_gender = 1;
					break;
				case 2:
					_gender = 2;
					break;
			}

			SelectedGenderPickerTitle.Text = genderPickerSources[GenderPicker.SelectedIndex];
		}

		public void OnGenderPickerTabbed(object sender, EventArgs e)
		{
			// Focusing the picker opens its chooser, so tapping the surrounding layout acts like
			// tapping the picker.
			GenderPicker.Focus();
		}

		private void SelectedGender(int? selectedGender)
		{
			if (selectedGender == null)
			{
				_gender = null;
				GenderPicker.SelectedIndex = 0;
			}

			else
			{
				// A stored gender other than null, 1 or 2 shows the "Select (optional)" entry and
				// is sent back unchanged.
				switch (selectedGender)
				{
					case 1:
						_gender = 1;
						GenderPicker.SelectedIndex = 1;
						break;
					case 2:
						_gender = 2;
						GenderPicker.SelectedIndex = 2;
						break;
					default:
						GenderPicker.SelectedIndex = 0;
						_gender = selectedGender;
						break;
				}
			}
			SelectedGenderPickerTitle.Text = genderPickerSources[GenderPicker.SelectedIndex];
		}

		// Delete

		public void OnDeleteTabbed(object sender, EventArgs e)
		{
			_messageDialog.Confirm(Lang.Get(LangKey.CONFIRMATION),
				Lang.Get(LangKey.DELETE_CONFIRMATION),
				Lang.Get(LangKey.YES),
				Lang.Get(LangKey.NO),
				() =>
				{
					_waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
					// Delete uses the session's store ID and the customer's email, not the StoreID
					// used by load and update.
					_shopService.DeleteAccount(_sessionService.Store.ID, _userService.Customer.Email, HandleDeleteCompleted);
				});
		}

		private void HandleDeleteCompleted(RestResponse<BaseResponse<Boolean>> response)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				_waitingDialog.Hide();

				// A failed delete shows the error and keeps the customer signed in.
				if (response.ResponseStatus != RestResponseStatus.Completed || response.Data == null || response.Data.ErrorCode != 0)
				{
					_shopService.ShowErrorMessage(response.Data);
					return;
				}

				// Tokens and the customer are cleared before the next page is chosen, so the
				// SessionToken check below reads the value cleared here.
				_userService.SessionToken = string.Empty;
				_userService.CartToken = string.Empty;
				_userService.Customer = null;
				// The cart text is reset through the cart service after the cart token is dropped.
				Container.Resolve<CartService>().UpdateCartText(null);
				if (_sessionService.Store.Settings.IsDealerActive)
				{
					// Marks the home page widgets for refresh, but only when the dealer setting is
					// active.
					_sessionService.RefreshHomePageWidgets = true;
				}

				if (_sessionService.Store.Settings.IsMembershipRequired && string.IsNullOrWhiteSpace(_userService.SessionToken))
				{
					// Replacing MainPage drops this page and its navigation stack.
					Application.Current.MainPage = new SplashPage();
				}
				else
				{
					Application.Current.MainPage = new MainDetailPage();
				}
			});
		}

		// Birth date

		private void BirthDatePicker_DateSelected(object sender, DateChangedEventArgs e)
		{
			// Day/month/year without zero padding; for example, 5 March 1990 shows as 5/3/1990.
			SelectedBirthDatePickerTitle.Text = string.Format("{0}/{1}/{2}", BirthDatePicker.Date.Day, BirthDatePicker.Date.Month, BirthDatePicker.Date.Year);
			// The date the user confirmed in the picker becomes the value sent on update.
			birthDate = BirthDatePicker.Date;
		}

		public void SelectedBirthDate(DateTime? selectedDate)
		{
			if (selectedDate != null)
			{
				BirthDatePicker.Date = selectedDate.Value;
				SelectedBirthDatePickerTitle.Text = string.Format("{0}/{1}/{2}", BirthDatePicker.Date.Day, BirthDatePicker.Date.Month, BirthDatePicker.Date.Year);
				birthDate = BirthDatePicker.Date;
			}
			else
			{
				// With no stored date, birthDate keeps any earlier value, so it stays null unless
				// a date was set before.
				SelectedBirthDatePickerTitle.Text = string.Format("{0} ({1})", Lang.Get(LangKey.SELECT), Lang.Get(LangKey.OPTIONAL));
			}
		}

		public void OnBirthDatePickerTabbed(object sender, EventArgs e)
		{
			BirthDatePicker.Focus();
		}
	}
}
