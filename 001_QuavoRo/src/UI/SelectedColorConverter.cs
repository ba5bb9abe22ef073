/*
 * Maps a bound selection flag to a hex color string: black when selected, white otherwise.
 */
using System;
using System.Globalization;
using QuavoRo.DTO;
using Xamarin.Forms;

namespace QuavoRo.UI
{
    public class SelectedColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast means a null or non-bool value throws instead of choosing a color.
            var isSelected = (bool)value;
            if (isSelected)
            {
                return "#000000";
            }

            return "#FFFFFF";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
