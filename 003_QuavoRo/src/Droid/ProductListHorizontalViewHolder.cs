/*
 * A recycler view holder for one product of a horizontal list. The constructor finds the image,
 * name and price views and keeps the adapter. UpdateData fills the views and stores the position
 * and product, and OnClick hands those stored values to the adapter's OnViewItemSelected.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A product of a horizontal product list: image, name and price. A tap on it is reported
    /// through the adapter's ViewItemSelected.
    /// </summary>
    public class ProductListHorizontalViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private BaseRecyclerViewAdapter _adapter;
        private ImageView _mainImageView;
        private TextView _nameTextView;
        private TextView _priceTextView;
        /// <summary>
        /// Set by each UpdateData, so a reused holder reports the item it shows now, not one bound
        /// earlier.
        /// </summary>
        private int _position;
        private ProductListDTO _product;

        public ProductListHorizontalViewHolder(BaseRecyclerViewAdapter adapter, View itemView) : base(itemView)
        {
            _adapter = adapter;
            _mainImageView = itemView.FindViewById<ImageView>(Resource.Id.ProductListWidgetCellMainImageView);
            _nameTextView = itemView.FindViewById<TextView>(Resource.Id.ProductListWidgetCellNameTextView);
            _priceTextView = itemView.FindViewById<TextView>(Resource.Id.ProductListWidgetCellPriceTextView);
        }

        public void UpdateData(int position, ProductListDTO product)
        {
            _position = position;
            _product = product;
            // Without an image the load is skipped and the image view is not cleared.
            if (product.Image != null)
            {
                Square.Picasso.Picasso.With(ItemView.Context).Load(product.Image.SmallUrl).Into(_mainImageView);
            }
            _nameTextView.Text = product.Name;
            _priceTextView.Text = CurrencyHelper.GetFormatted(product.Price);
        }

        public void OnClick(View v)
        {
            _adapter.OnViewItemSelected(_position, _product);
        }
    }
}
