/*
 * ViewPager adapter that pages through a product's images. Each page is inflated on demand, filled
 * by Picasso from the image URL and added to the pager. The inflated layout is itself the page
 * key, which IsViewFromObject and DestroyItem rely on. When fullscreen is allowed, tapping an
 * image opens the image screen with the whole product serialized to JSON.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Square.Picasso;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using Android.Support.V4.View;
using Picasso = Square.Picasso;

namespace QuavoRo.Droid {
	public class ProductDetailPagerAdapter : PagerAdapter {
		private IJsonHelper _jsonHelper;
		private Context _context;
		private ProductDTO _product;
		private bool _allowFullscreen;
		public ProductDetailPagerAdapter(Context context, ProductDTO product, bool allowFullscreen) {
			_context = context;
			_product = product;
			_allowFullscreen = allowFullscreen;
			_jsonHelper = Container.Resolve<IJsonHelper>();
		}
		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position) {
			// position ranges from 0 to Count minus 1, so it indexes Images directly.
			var imageUrl = _product.Images[position].Url;
			var viewLayout = (ViewGroup)LayoutInflater.From(_context).Inflate(Resource.Layout.product_image_view, container, false);
			var imageView = viewLayout.FindViewById<ImageView>(Resource.Id.ProductImageViewMainImageView);
			imageView.Tag = position;
			imageView.Click += WebImageView_Click;
			Picasso.Picasso.With(_context).Load(imageUrl).Into(imageView);
			container.AddView(viewLayout);
			return viewLayout;
		}
		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue) {
			container.RemoveView((View)objectValue);
		}
		public override bool IsViewFromObject(View view, Java.Lang.Object objectValue) {
			return view == objectValue;
		}
		public override int Count {
			get {
				return _product.Images.Count;
			}
		}
		private void WebImageView_Click(object sender, System.EventArgs e) {
			// When fullscreen is not allowed, the tap does nothing.
			if (_allowFullscreen) {
				Intent intent = new Intent(_context, typeof(ProductImageScreen));
				intent.PutExtra("product", _jsonHelper.SerializeObject(_product));
				_context.StartActivity(intent);
			}
		}
	}
}
