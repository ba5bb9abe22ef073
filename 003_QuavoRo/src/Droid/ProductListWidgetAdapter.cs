/*
 * Feeds a product list into a RecyclerView. Rows are inflated from product_list_widget_cell and
 * bound by position. Each row's view holder is registered as its click listener and receives the
 * adapter. Selections are exposed through the base class's ViewItemSelected event, which
 * OnViewItemSelected raises.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using QuavoRo.DTO;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    public class ProductListWidgetAdapter : BaseRecyclerViewAdapter
    {
        private List<ProductListDTO> _productList;

        public ProductListWidgetAdapter(List<ProductListDTO> productList)
        {
            _productList = productList;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.product_list_widget_cell, parent, false);
            var vh = new ProductListHorizontalViewHolder(this, itemView);
            itemView.SetOnClickListener(vh);
            return vh;

        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            // Position indexes the list directly; ItemCount limits RecyclerView to positions 0
            // through Count - 1.
            var product = _productList[position];
            ((ProductListHorizontalViewHolder)holder).UpdateData(position, product);

        }
        public override int ItemCount
        {
            get { return _productList.Count; }

        }
    }

    public abstract class BaseRecyclerViewAdapter : RecyclerView.Adapter
    {
        // Event handlers for views
        public event ViewItemSelectedHandler ViewItemSelected;


        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        public void OnViewItemSelected(int position, object data)
        {
            if (ViewItemSelected != null)
                ViewItemSelected(this, position, data);
        }

    } 
}
