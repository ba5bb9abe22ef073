/*
 * Constructs the page, loading its XAML-declared layout and named controls.
 */
using QuavoRo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            InitializeComponent();
        }
    }
}
