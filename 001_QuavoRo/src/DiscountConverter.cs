/*
 * Turns a listed product's old and new price into the rounded percentage off that the tiles show;
 * converting back throws.
 */
using System;
using System.Globalization;
using QuavoRo.DTO;
using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// A listed product's discount as the product tiles write it, e.g. "%20".
    /// </summary>
    public class DiscountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var product = value as ProductListDTO;
            // No product, no old price or an old price of zero gives empty text, and the zero
            // check keeps the division below from dividing by zero.
            if (product == null || !product.OldPrice.HasValue || product.OldPrice.Value == 0)
            {
                return string.Empty;
            }
            // OldPrice 125 and Price 100 give 25 / 125 * 100 = 20, so "%20"; a half such as 12.5
            // rounds away from zero to 13.
            return string.Format("%{0}", Math.Round(decimal.Divide(product.OldPrice.Value - product.Price, product.OldPrice.Value) * 100, 0, MidpointRounding.AwayFromZero));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
