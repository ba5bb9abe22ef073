using System.Collections.Generic;

namespace QuavoRo.DTO
{
    /// <summary>
    /// A store location with its address, position and opening hours per weekday.
    /// </summary>
    public class LocationDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Street1 { get; set; }

        public string Street2 { get; set; }

        public string CityLocality { get; set; }

        public string StateProvince { get; set; }

        public string PostalCode { get; set; }

        public string Phone { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public List<LocationHourDTO> Hours { get; set; }
    }
}
