using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// An old price (decimal?) is shown only when there is one.
    /// </summary>
    public class OldPriceIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is decimal oldPrice && oldPrice > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
