/*
 * Fills a list cell's name, description and cost labels from a shipping method whenever its
 * binding context changes, hiding the cost when none is given; the constructor's
 * InitializeComponent call must run first so the labels exist.
 */
#pragma warning disable 1591

namespace QuavoRo {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ShippingItemViewCell : global::Xamarin.Forms.ViewCell {

        public ShippingItemViewCell() {
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            if ((this.BindingContext != null)) {
                // The direct cast requires the binding context to be a ShippingMethodDTO.
                QuavoRo.DTO.ShippingMethodDTO model = ((QuavoRo.DTO.ShippingMethodDTO)(this.BindingContext));
                this.ShippingNameLabel.Text = model.Name;
                this.ShippingDescriptionLabel.Text = model.Description;
                if ((model.Cost == null)) {
                    this.ShippingCostLabel.IsVisible = false;
                }
                else {
                    this.ShippingCostLabel.IsVisible = true;
                    // A zero cost shows the localized free text, while any other value, such as 5,
                    // is formatted through CurrencyHelper.
                    if ((model.Cost == 0)) {
                        this.ShippingCostLabel.Text = QuavoRo.UI.Lang.Get(QuavoRo.UI.LangKey.SHIPPING_FREE);
                    }
                    else {
                        this.ShippingCostLabel.Text = QuavoRo.Helpers.CurrencyHelper.GetFormatted(model.Cost.Value);
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591
