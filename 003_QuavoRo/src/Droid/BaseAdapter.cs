using Android.App;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Base of the list adapters. A tapped row reaches the adapter through RowButtonClick; the
    /// adapter tells its screen through TableRowSelected, or TableRowButtonClicked for a button
    /// inside a row.
    /// </summary>
    public abstract class BaseAdapter : Android.Widget.BaseAdapter
    {
        public event TableRowSelectedHandler TableRowSelected;
        public event TableRowButtonClickedHandler TableRowButtonClicked;

        protected BaseAdapter(Activity activity)
        {
        }

        public virtual void RowButtonClick(int position)
        {
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnTableRowSelected(int rowIndex, object data)
        {
            if (TableRowSelected != null)
                TableRowSelected(this, rowIndex, data);
        }

        public void OnTableRowButtonClicked(int tag, object data)
        {
            if (TableRowButtonClicked != null)
                TableRowButtonClicked(this, tag, data);
        }
    }
}
