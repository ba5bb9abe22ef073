namespace QuavoRo.DTO
{
    /// <summary>
    /// Saved address of the customer; Name is the title the customer gave it.
    /// </summary>
    public class CustomerAddressDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        public string Street1 { get; set; }

        public string Street2 { get; set; }

        public string Phone { get; set; }

        public string CountryID { get; set; }

        public string CountryName { get; set; }

        public string StateProvinceID { get; set; }

        public string StateProvinceName { get; set; }

        public string CityTownID { get; set; }

        public string CityTownName { get; set; }

        public string VatOffice { get; set; }

        public string VatNumber { get; set; }

        /// <summary>
        /// Set by the app for the address picked in a list.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
