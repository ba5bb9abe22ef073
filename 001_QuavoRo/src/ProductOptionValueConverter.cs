/*
 * Joins a cart line's variant options into one label, in the order the list holds them; converting
 * back throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuavoRo.DTO;
using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// A variant's options as the cart writes them, e.g. "Red / XL".
    /// </summary>
    public class ProductOptionValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var options = value as IEnumerable<ProductVariantOptionDTO>;
            // Anything that is not a sequence of options, null included, gives empty text, as does
            // an empty list; a null OptionValue joins as an empty piece.
            return options == null ? string.Empty : string.Join(" / ", options.Select(x => x.OptionValue));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
