/*
 * Binds a product row: the three views are found once, and UpdateData fills them from a product
 * list entry, loading the image through Picasso from its small URL.
 */
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A product row: image, name and price.
    /// </summary>
    public class ProductCell
    {
        private ImageView _mainImageView;
        private TextView _nameTextView;
        private TextView _priceTextView;

        public View View { get; set; }

        public ProductCell(View view)
        {
            View = view;
            _mainImageView = View.FindViewById<ImageView>(Resource.Id.ProductListCellMainImageView);
            _nameTextView = View.FindViewById<TextView>(Resource.Id.ProductListCellNameTextView);
            _priceTextView = View.FindViewById<TextView>(Resource.Id.ProductListCellPriceTextView);
        }

        public void UpdateData(ProductListDTO product)
        {
            // A product without an image skips the load, so the image view is left as it was.
            if (product.Image != null)
            {
                Square.Picasso.Picasso.With(View.Context).Load(product.Image.SmallUrl).Into(_mainImageView);
            }
            _nameTextView.Text = product.Name;
            // The price text is formatted by CurrencyHelper.
            _priceTextView.Text = CurrencyHelper.GetFormatted(product.Price);
        }
    }
}
