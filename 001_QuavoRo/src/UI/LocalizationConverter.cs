/*
 * Supplies localized text to Xamarin.Forms bindings by passing the bound LangKey to Lang.Get.
 */
using System;
using System.Globalization;
using QuavoRo.DTO;
using Xamarin.Forms;

namespace QuavoRo.UI
{
    public class LocalizationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A bound value that is not a LangKey fails this cast with an exception.
            LangKey langKey = (LangKey)value;
            return Lang.Get(langKey);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
