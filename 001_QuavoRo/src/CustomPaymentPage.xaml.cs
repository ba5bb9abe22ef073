using QuavoRo.DTO;
using QuavoRo.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    /// <summary>
    /// Custom Payment Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPaymentPage : ContentPage
    {
        // Checkout result DTO property
        public static readonly BindableProperty CheckoutResultProperty =
            BindableProperty.Create("CheckoutResult",
                typeof(CheckoutResultDTO),
                typeof(CustomPaymentPage),
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Checkout result DTO property
        /// </summary>
        public CheckoutResultDTO CheckoutResult
        {
            get
            {
                // Null until a value is set, since the property declares no default.
                return (CheckoutResultDTO)GetValue(CheckoutResultProperty);
            }
            set
            {
                SetValue(CheckoutResultProperty, value);
            }
        }

        /// <summary>
        /// Custom payment page constructor
        /// </summary>
        /// <param name="checkoutResultDTO">CheckoutResultDTO to LOAD</param>
        public CustomPaymentPage(CheckoutResultDTO checkoutResultDTO)
        {
            // Init
            InitializeComponent();
            // The title comes from the translation table, not from the checkout result, so a null
            // result is accepted here without an exception.
            Title = Lang.Get(LangKey.PAYMENT);
            // The back button shows only when this page is pushed onto a NavigationPage.
            NavigationPage.SetHasBackButton(this, true);

            // Setting checkout result to load
            CheckoutResult = checkoutResultDTO;
        }
    }
}
