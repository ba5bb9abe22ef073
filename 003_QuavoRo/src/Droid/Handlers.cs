/*
 * Delegate signatures for events raised by scans, table rows and view items. Each passes the
 * sender, an integer tag, row index or position, and an untyped payload.
 */
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Content.Res;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.App;

namespace QuavoRo.Droid
{
    public delegate void ScanCompletedHandler(object sender, string text);
    public delegate void TableRowButtonClickedHandler(object sender, int tag, object data);
    public delegate void TableRowDeletedHandler(object sender, int rowIndex, object data);
    /// <summary>
    /// The city/town screen's HandleTableRowSelected has this shape and casts data to CityTownDTO.
    /// </summary>
    public delegate void TableRowSelectedHandler(object sender, int rowIndex, object data);
    public delegate void ViewItemSelectedHandler(object sender, int position, object data);
}
