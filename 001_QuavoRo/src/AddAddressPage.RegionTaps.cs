/*
 * Handles taps on the state/province and city/town fields of the address form, each opening a
 * picker page for the next level down. If the level above is not chosen yet, a tap shows a
 * required-field warning and returns without navigating. Each picker is resolved from the
 * container with the parent IDs, and its selection event writes the choice into the shared fields
 * and labels, so state must be picked before city.
 */
using QuavoRo.DTO;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LangKey = QuavoRo.UI.LangKey;

namespace QuavoRo
{
    public partial class AddAddressPage : ContentPage
    {
        private void CountryTap()
        {
            if (_country == null)
            {
                _messageDialog.Show(
                    Lang.Get(LangKey.WARNING),
                    string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT),
                        Lang.Get(LangKey.ADDRESS_COUNTRY)),
                    Lang.Get(LangKey.OK)
                );
                return;
            }

            // The country ID is passed as the "countryID" constructor argument, so the page is
            // built for the current country.
            var stateProvincePage =
                Container.Resolve<StateProvincePage>(new ParameterOverride("countryID", _country.ID));

            stateProvincePage.StateProvinceSelected += (sender, stateProvince) =>
            {
                _stateProvince = stateProvince;
                StateProvinceLabel.Text = _stateProvince.Name;
                StateProvinceLabel.TextColor = Color.FromHex("7F8A92");

                // A new state makes any earlier city stale, so the city is cleared and its label
                // is reset to the prompt text.
                _cityTown = null;

                CityTownLabel.Text = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
                CityTownLabel.TextColor = Color.FromHex("CCCCCC");
            };

            Navigation.PushAsync(stateProvincePage);
        }

        private void StateProvinceTap()
        {
            if (_stateProvince == null)
            {
                _messageDialog.Show(
                    Lang.Get(LangKey.WARNING),
                    string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT),
                        Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)),
                    Lang.Get(LangKey.OK)
                );
                return;
            }

            // In the code shown, _stateProvince is only set by the picker opened after a country
            // is chosen, so _country is expected to be set here.
            var cityTownPage = Container.Resolve<CityTownPage>(
                new ParameterOverride("countryID", _country.ID),
                new ParameterOverride("stateProvinceID", _stateProvince.ID)
            );

            cityTownPage.CityTownSelected += (sender, cityTown) =>
            {
                _cityTown = cityTown;
                CityTownLabel.Text = _cityTown.Name;
                CityTownLabel.TextColor = Color.FromHex("7F8A92");
            };

            Navigation.PushAsync(cityTownPage);
        }
    }
}
