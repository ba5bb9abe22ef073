/*
 * Drives a two-step address picker: a chosen country opens a state/province page, and a chosen
 * state/province opens a city/town page. Each page is resolved from the Unity container with the
 * parent IDs passed as parameter overrides. Each page reports its pick back through an event
 * handled here. Picks are kept in _country, _stateProvince and _cityTown and shown in the labels.
 */
using QuavoRo.DTO;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    public partial class UpdateAddressPage : ContentPage
    {
        void Select_Country()
        {
            // Without a country there is no ID to filter provinces by, so the user is warned and
            // no page opens.
            if (_country == null)
            {
                _messageDialog.Show(
                    Lang.Get(LangKey.WARNING),
                    string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_COUNTRY)),
                    Lang.Get(LangKey.OK));

                return;
            }

            // The override name must match a constructor parameter of StateProvincePage for the
            // container to apply it.
            var overrides  = new Unity.Resolution.ResolverOverride[] {
            new Unity.Resolution.ParameterOverride("countryID", _country.ID) };

            var page = Container.Resolve<StateProvincePage>(overrides);
            page.StateProvinceSelected += StateProvinceSelected;

            this.Navigation.PushAsync(page);
        }

        private void StateProvinceSelected(object sender, StateProvinceDTO stateProvince)
        {
            _stateProvince = stateProvince;
            StateProvinceLabel.Text = _stateProvince.Name;
            StateProvinceLabel.TextColor = Color.FromHex("7F8A92");

            // A new province invalidates any earlier city, so the city is cleared and its label
            // goes back to its prompt text and placeholder colour.
            _cityTown = null;
            CityTownLabel.Text = Lang.Get(LangKey.ADDRESS_CITY_TOWN);
            CityTownLabel.TextColor = Color.FromHex("CCCCCC");
        }

        void Select_StateProvince()
        {
            if (_stateProvince == null)
            {
                _messageDialog.Show(
                    Lang.Get(LangKey.WARNING),
                    string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.ADDRESS_STATE_PROVINCE)),
                    Lang.Get(LangKey.OK));

                return;
            }

            // Both IDs are passed so the city list is scoped to this country and province.
            var overrides  = new Unity.Resolution.ResolverOverride[] {
            new Unity.Resolution.ParameterOverride("countryID", _country.ID),
            new Unity.Resolution.ParameterOverride("stateProvinceID", _stateProvince.ID) };

            var page = Container.Resolve<CityTownPage>(overrides);
            page.CityTownSelected += CityTownSelected;

            this.Navigation.PushAsync(page);
        }

        private void CityTownSelected(object sender, CityTownDTO cityTown)
        {
            _cityTown = cityTown;
            CityTownLabel.Text = _cityTown.Name;
            CityTownLabel.TextColor = Color.FromHex("7F8A92");
        }
    }
}
