/*
 * Supplies the store's pages to a list view as MoreCell rows and turns a row click into a page
 * selection. GetView inflates a fresh more_cell view for every row. GetItem returns null, so
 * RowButtonClick handing the row's PageDTO to OnTableRowSelected is how a page leaves the adapter.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class MoreAdapter : BaseAdapter
    {
        private Activity _activity;
        private List<PageDTO> _pages;

        public MoreAdapter(Activity activity, List<PageDTO> pages)
            : base(activity)
        {
            _activity = activity;
            _pages = pages;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var page = _pages[position];
            var cell = new MoreCell(_activity.LayoutInflater.Inflate(Resource.Layout.more_cell, parent, false));
            cell.UpdateData(page);
            return cell.View;
        }

        public override int Count
        {
            get { return _pages.Count; }
        }

        /// <summary>
        /// The position must be a valid index into the page list; the base handling runs before the
        /// selection is reported.
        /// </summary>
        public override void RowButtonClick(int position)
        {
            base.RowButtonClick(position);

            var page = _pages[position];
            OnTableRowSelected(position, page);
        }
    }
}
