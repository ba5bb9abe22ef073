using Android.Content;
using Android.Support.V7.Widget;

namespace QuavoRo.Droid
{
    /// <summary>
    /// The divider drawn between the items of a recycler view, across a horizontal or down a
    /// vertical list.
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int HORIZONTAL_LIST = LinearLayoutManager.Horizontal;

        public int Orientation { get; private set; }

        public DividerItemDecoration(Context context, int orientation)
        {
            Orientation = orientation;
        }
    }
}
