/*
 * Turns a hex color string without a '#' into an Android Color, so "777777" is parsed as
 * "#777777".
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace QuavoRo.Droid
{
    public static class ColorHelper
    {
        public static Android.Graphics.Color ConvertToColor(this string color)
        {
            return Android.Graphics.Color.ParseColor(string.Format("#{0}", color));
        }
    }
}
