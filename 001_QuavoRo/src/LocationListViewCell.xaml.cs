using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.DTO;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationListViewCell : StackLayout
    {
        private LocationDTO location;

        public LocationListViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();


            // A null context leaves both labels showing their previous text. Any other context
            // must be a LocationDTO, or the cast throws.
            if (BindingContext != null)
            {
                location = (LocationDTO)BindingContext;

                // if there is state then add it to the address label
                if (!string.IsNullOrEmpty(location.StateProvince))
                {
                    // Address label - name of the location and the state it is in
                    AddressNameLabel.Text = string.Format("{0}  {1}", location.Name, location.StateProvince);
                }
                else
                {
                    // Address label - name and the city it is in
                    AddressNameLabel.Text = string.Format("{0}  {1}", location.Name, location.CityLocality);
                }


                // Street1 + street2 of the location
                AddessDetailLabel.Text = string.Format("{0}  {1}", location.Street1, location.Street2);
            }

        }

        /// <summary>
        /// Sends the location to the LocationListPage for it to handle.
        /// </summary>
        public void OnLocationTapped(object sender, EventArgs e)
        {
            // The "location" key and sender type must match the list page's subscription. The
            // location sent is the last one bound, or null if nothing has been bound yet.
            MessagingCenter.Send<LocationListViewCell, LocationDTO>(this, "location", location);
        }
    }
}
