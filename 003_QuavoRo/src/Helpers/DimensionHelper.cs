namespace QuavoRo.Helpers
{
    /// <summary>
    /// Converts density-independent pixels for the screen of this device.
    /// </summary>
    public static class DimensionHelper
    {
        /// <summary>
        /// Rounded to the nearest pixel: 16 dp on a 3x screen are 48 px.
        /// </summary>
        public static int DpToPixel(int dp)
        {
            return (int)(dp * Android.App.Application.Context.Resources.DisplayMetrics.Density + 0.5f);
        }

        public static int GetDeviceWidthPixel()
        {
            return Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;
        }
    }
}
