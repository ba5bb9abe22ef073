using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// Custom Picker Class
    /// <p>
    /// Inherits from Xamarin.Forms.Picker class.
    /// </p>
    /// </summary>
    public class CustomPicker : Picker
    {
        /// <summary>
        /// Adds no behavior; it acts exactly as the base Picker.
        /// </summary>
        public CustomPicker()
        {

        }
    }
}
