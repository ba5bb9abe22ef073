using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// Entry that the platform draws without its own underline.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
