using System;
using System.Globalization;
using QuavoRo.UI;
using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// An out-of-stock flag (bool) reads as the sold-out label, in stock as no text.
    /// </summary>
    public class OutOfStockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isOutOfStock && isOutOfStock ? Lang.Get(LangKey.SOLD_OUT) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
