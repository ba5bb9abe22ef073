/*
 * Supplies list rows for products: Count and GetView read the list given to the constructor, and
 * each row is a ProductCell filled from one ProductListDTO. A row button click passes the position
 * and its product to OnTableRowSelected.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.App;
using Android.Support.V7.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class ProductListAdapter : BaseAdapter
    {
        private Android.App.Activity _activity;
        /// <summary>
        /// Held by reference; Count and GetView index it directly, so a position past its end
        /// throws.
        /// </summary>
        private List<ProductListDTO> _products;
        public ProductListAdapter(Android.App.Activity activity, List<ProductListDTO> products)
            : base(activity)
        {
            _activity = activity;
            _products = products;
        }

        #region implementation
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
        public override long GetItemId(int position)
        {
            // Ids are positions, so an item's id shifts if the list is reordered.
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _products[position];
            // A new product_list_cell view is inflated on every call rather than reusing
            // convertView.
            var view = new ProductCell(_activity.LayoutInflater.Inflate(Resource.Layout.product_list_cell, parent, false));
            view.UpdateData(item);

            return view.View;
        }
        public override int Count
        {
            get
            {
                return _products.Count;
            }
        }
        #endregion
        public override void RowButtonClick(int position)
        {
            // The base call precedes forwarding the selected product and its position.
            base.RowButtonClick(position);
            var c = _products[position];
            OnTableRowSelected(position, c);
        }
    }
}
