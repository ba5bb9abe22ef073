using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// Puts the bound value into the format string given as the parameter, e.g. "{0} pcs".
    /// </summary>
    public class FormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter is string format ? string.Format(culture, format, value) : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
