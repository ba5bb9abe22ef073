using QuavoRo.DTO;

namespace QuavoRo
{
    public delegate void CountrySelectedHandler(object sender, CountryDTO country);

    public delegate void StateProvinceSelectedHandler(object sender, StateProvinceDTO stateProvince);

    public delegate void CityTownSelectedHandler(object sender, CityTownDTO cityTown);

    /// <summary>
    /// The filter handlers carry the chosen filters as a JSON list of FilterDTO.
    /// </summary>
    public delegate void FilterSelectedEventHander(object sender, string filterList);

    public delegate void PriceFilterAppliedEventHandler(object sender, string filterList);

    public delegate void FilterValueListSelectedEventHandler(object sender, string filterList);
}
