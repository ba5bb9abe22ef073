/*
 * Shows either picker layouts or free-text entry layouts for the state/province and city/town
 * fields, chosen by the selected country's ID. It then clears both text entries and sets their
 * placeholders from localized strings.
 */
using QuavoRo.UI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuavoRo
{
    public partial class UpdateAddressPage : ContentPage
    {
        public void ChangeAddressSelectTypes(DTO.CountryDTO country)
        {
            // IDs are compared as strings, and any ID other than the three listed falls to
            // default, which gives the same all-picker arrangement as "1".
            switch (country.ID)
            {
                case ("1"):
                    // Select States
                    // Select Cities

                    StateProvinceLayout.IsVisible = true;
                    CityTownLayout.IsVisible = true;

                    StateProvinceEntryLayout.IsVisible = false;
                    CityTownEntryLayout.IsVisible = false;

                    break;
                // Here both fields become free-text entries and both pickers are hidden.
                case ("137"):
                    // Input States
                    // Input Cities

                    StateProvinceLayout.IsVisible = false;
                    CityTownLayout.IsVisible = false;

                    StateProvinceEntryLayout.IsVisible = true;
                    CityTownEntryLayout.IsVisible = true;
                    break;

                // This is the mixed case, where the state is picked and the city is typed.
                case ("170"):
                    // Select States
                    // Input Cities

                    StateProvinceLayout.IsVisible = true;
                    CityTownLayout.IsVisible = false;

                    StateProvinceEntryLayout.IsVisible = false;
                    CityTownEntryLayout.IsVisible = true;

                    break;

                default:
                    StateProvinceLayout.IsVisible = true;
                    CityTownLayout.IsVisible = true;

                    StateProvinceEntryLayout.IsVisible = false;
                    CityTownEntryLayout.IsVisible = false;

                    break;
            }

            // This runs for every country, so text typed while an earlier country was selected
            // never carries over, even when the entry layouts stay visible.
            StateProvinceEntry.Text = "";
            CityTownEntry.Text = "";
            StateProvinceEntry.Placeholder = Lang.Get(LangKey.ADDRESS_STATE_PROVINCE);
            CityTownEntry.Placeholder = Lang.Get(LangKey.ADDRESS_CITY_TOWN);

        }
    }
}
