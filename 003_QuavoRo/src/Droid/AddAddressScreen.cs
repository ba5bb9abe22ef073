/*
 * Collects a new customer address and sends it to the shop service. Title, names, phone and
 * streets are typed in, while country, state or province and city are each picked in a list screen
 * started for a result. OnActivityResult turns the returned JSON into the matching field and
 * relabels the three buttons. The state button needs a country and the city button a state, so the
 * picks go in that order. Save checks the fields, then keeps a waiting dialog up until the
 * service's callback; on success its message's OK closes the screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.Droid.Screens.Address;

namespace QuavoRo.Droid
{
	/// <summary>
	/// A new address of the customer. Country, state or province and city are chosen in their
	/// list screens, which return their choice with the result codes of ActivityResultCode; a new
	/// country clears the state and city, a new state the city.
	/// </summary>
	[Activity]
	public class AddAddressScreen : BaseScreen
	{
		IWaitingDialog _waitingDialog;
		IMessageDialog _messageDialog;
		IJsonHelper _jsonHelper;
		private ShopService _shopService;

		/// <summary>
		/// The chosen region, null until picked; these set the button labels and FieldsAreValid
		/// requires all three.
		/// </summary>
		private CountryDTO _country;
		private StateProvinceDTO _stateProvince;
		private CityTownDTO _cityTown;

		private EditText _titleEditText;
		private EditText _firstNameEditText;
		private EditText _lastNameEditText;
		private EditText _phoneEditText;
		private EditText _street1EditText;
		private EditText _street2EditText;
		private Button _countryButton;
		private Button _stateProvinceButton;
		private Button _cityTownButton;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_waitingDialog = Container.Resolve<IWaitingDialog>();
			_messageDialog = Container.Resolve<IMessageDialog>();
			_jsonHelper = Container.Resolve<IJsonHelper>();
			_shopService = Container.Resolve<ShopService>();

			// The layout must be set before InitializeViewControls, whose FindViewById calls look
			// the views up in it.
			SetContentView(Resource.Layout.add_address_screen);
			Title = Lang.Get(LangKey.ADD_NEW_ADDRESS);
			InitializeViewControls();
		}

		private void InitializeViewControls()
		{
			_titleEditText = FindViewById<EditText>(Resource.Id.AddAddressScreenTitleEditText);
			_titleEditText.Hint = Lang.Get(LangKey.ADDRESS_TITLE);
			_firstNameEditText = FindViewById<EditText>(Resource.Id.AddAddressScreenFirstNameEditText);
			_firstNameEditText.Hint = Lang.Get(LangKey.FIRST_NAME);
			_lastNameEditText = FindViewById<EditText>(Resource.Id.AddAddressScreenLastNameEditText);
			_lastNameEditText.Hint = Lang.Get(LangKey.LAST_NAME);
			_phoneEditText = FindViewById<EditText>(Resource.Id.AddAddressScreenPhoneEditText);
			_phoneEditText.Hint = Lang.Get(LangKey.ADDRESS_PHONE);
			_street1EditText = FindViewById<EditText>(Resource.Id.AddAddressScreenStreet1EditText);
			_street1EditText.Hint = Lang.Get(LangKey.ADDRESS_STREET1);
			_street2EditText = FindViewById<EditText>(Resource.Id.AddAddressScreenStreet2EditText);
			_street2EditText.Hint = Lang.Get(LangKey.ADDRESS_STREET2);

			_countryButton = FindViewById<Button>(Resource.Id.AddAddressScreenCountryButton);
			_countryButton.Click += (sender, e) =>
			{
				StartActivityForResult(new Intent(this, typeof(CountryListScreen)), (int)ActivityResultCode.Country);
			};
			_stateProvinceButton = FindViewById<Button>(Resource.Id.AddAddressScreenStateProvinceButton);
			_stateProvinceButton.Click += (sender, e) =>
			{
				// A tap before a country is chosen does nothing, since the state list needs the
				// country's ID.
				if (_country == null)
					return;
				var intent = new Intent(this, typeof(StateProvinceListScreen));
				intent.PutExtra("countryID", _country.ID);
				StartActivityForResult(intent, (int)ActivityResultCode.StateProvince);
			};
			_cityTownButton = FindViewById<Button>(Resource.Id.AddAddressScreenCityTownButton);
			_cityTownButton.Click += (sender, e) =>
			{
				// A state can only be picked after a country, and a new country clears it, so
				// _country is set whenever this passes.
				if (_stateProvince == null)
					return;
				var intent = new Intent(this, typeof(CityTownListScreen));
				intent.PutExtra("countryID", _country.ID);
				intent.PutExtra("stateProvinceID", _stateProvince.ID);
				StartActivityForResult(intent, (int)ActivityResultCode.CityTown);
			};
			// Run at once so the buttons show their placeholder labels while nothing is chosen.
			UpdateRegionButtons();

			var saveButton = FindViewById<Button>(Resource.Id.AddAddressScreenSaveButton);
			saveButton.Text = Lang.Get(LangKey.SAVE);
			saveButton.Click += (sender, e) => AddAddress();
		}

		private void UpdateRegionButtons()
		{
			_countryButton.Text = _country != null ? _country.Name : Lang.Get(LangKey.ADDRESS_COUNTRY);
			_stateProvinceButton.Text = _stateProvince != null ? _stateProvince.Name : Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
			_cityTownButton.Text = _cityTown != null ? _cityTown.Name : Lang.Get(LangKey.ADDRESS_CITY_TOWN);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// The pick is told apart by the result code; any other code changes no field but the
			// buttons are still relabelled.
			switch ((ActivityResultCode)resultCode)
			{
				case ActivityResultCode.Country:
					_country = _jsonHelper.DeserializeObject<CountryDTO>(data.GetStringExtra(CountryListScreen.CountryExtraName));
					// A new country voids the state and city picked under the old one.
					_stateProvince = null;
					_cityTown = null;
					break;
				case ActivityResultCode.StateProvince:
					_stateProvince = _jsonHelper.DeserializeObject<StateProvinceDTO>(data.GetStringExtra(StateProvinceListScreen.StateProvinceExtraName));
					_cityTown = null;
					break;
				case ActivityResultCode.CityTown:
					_cityTown = _jsonHelper.DeserializeObject<CityTownDTO>(data.GetStringExtra(CityTownListScreen.CityTownExtraName));
					break;
			}
			UpdateRegionButtons();
		}

		private void AddAddress()
		{
			if (!FieldsAreValid())
				return;

			_waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
			// The region IDs are read without null checks because FieldsAreValid has just required
			// all three; the store ID comes from the session.
			_shopService.AddAddress(SessionService.Store.ID, _titleEditText.Text, _firstNameEditText.Text, _lastNameEditText.Text, null, _street1EditText.Text, _street2EditText.Text, _phoneEditText.Text, _country.ID, _stateProvince.ID, null, _cityTown.ID, null, null, null, HandleAddAddressCompleted);
		}

		/// <summary>
		/// The first missing field is named in a warning.
		/// </summary>
		private bool FieldsAreValid()
		{
			// Checks run in form order and stop at the first gap: with both title and country
			// missing, only the title is named. The phone is tested with IsNullOrEmpty, so unlike
			// the other text fields, spaces alone pass.
			LangKey? missing = null;
			if (string.IsNullOrWhiteSpace(_titleEditText.Text))
				missing = LangKey.ADDRESS_TITLE;
			else if (string.IsNullOrWhiteSpace(_firstNameEditText.Text))
				missing = LangKey.FIRST_NAME;
			else if (string.IsNullOrWhiteSpace(_lastNameEditText.Text))
				missing = LangKey.LAST_NAME;
			else if (string.IsNullOrWhiteSpace(_street1EditText.Text))
				missing = LangKey.ADDRESS_STREET1;
			else if (_country == null)
				missing = LangKey.ADDRESS_COUNTRY;
			else if (_stateProvince == null)
				missing = LangKey.ADDRESS_STATE_PROVINCE;
			else if (_cityTown == null)
				missing = LangKey.ADDRESS_CITY_TOWN;
			else if (string.IsNullOrEmpty(_phoneEditText.Text))
				missing = LangKey.ADDRESS_PHONE;

			if (missing.HasValue)
			{
				// The field's own label, the same text used as its hint, fills
				// FIELD_IS_REQUIRED_FORMAT.
				_messageDialog.Show(this, Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(missing.Value)), Lang.Get(LangKey.OK));
				return false;
			}
			return true;
		}

		private void HandleAddAddressCompleted(RestResponse<BaseResponse> response)
		{
			// The response is handled on the UI thread, where the dialogs and Finish run.
			RunOnUiThread(() =>
			{
				_waitingDialog.Hide();
				// Success needs a completed request, a body and ErrorCode 0; anything else goes to
				// ShowErrorMessage with the body, which may be null.
				if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
				{
					_messageDialog.Show(this, Lang.Get(LangKey.INFORMATION), Lang.Get(LangKey.ADD_NEW_ADDRESS_COMPLETED), Lang.Get(LangKey.OK), () =>
					{
						Finish();
					});
				}
				else
				{
					_shopService.ShowErrorMessage(this, response.Data);
				}
			});
		}
	}
}
