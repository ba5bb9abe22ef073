/*
 * Full-screen image gallery for one product. The product arrives as JSON under the "product" key,
 * in the saved-state bundle after recreation or otherwise in the launching intent, and is kept in
 * _product. OnCreate restores it, inflates the layout and calls ViewDidLoad, which sets the title
 * and links a ViewPager of product images to a circle page indicator. OnSaveInstanceState writes
 * the same JSON back so the product survives rotation or process recreation.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using ViewPagerIndicator;

namespace QuavoRo.Droid
{
    [Activity]
    public class ProductImageScreen : BaseScreen
    {
        private IJsonHelper _jsonHelper;
        private ViewPager _mainViewPager;
        private CirclePageIndicator _mainCirclePageIndicator;
        private ProductDTO _product;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _jsonHelper = Container.Resolve<IJsonHelper>();
            // A non-null bundle means the activity is being recreated, so saved state takes
            // priority and the intent is not read.
            if (bundle != null)
            {
                if (!string.IsNullOrEmpty(bundle.GetString("product")))
                {
                    _product = _jsonHelper.DeserializeObject<ProductDTO>(bundle.GetString("product"));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(Intent.GetStringExtra("product")))
                {
                    _product = _jsonHelper.DeserializeObject<ProductDTO>(Intent.GetStringExtra("product"));
                }
            }
            SetContentView(Resource.Layout.product_image_screen);
            ViewDidLoad();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Writing nothing for a null product leaves the key absent, and the IsNullOrEmpty
            // check in OnCreate then skips deserializing.
            if (_product != null)
            {
                outState.PutString("product", _jsonHelper.SerializeObject(_product));
            }
            base.OnSaveInstanceState(outState);
        }

        public void ViewDidLoad()
        {
            Title = this._product.Name;
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            _mainViewPager = FindViewById<ViewPager>(Resource.Id.ProductImageScreenMainViewPager);
            _mainViewPager.Adapter = new ProductDetailPagerAdapter(this, _product, false);

            _mainCirclePageIndicator = FindViewById<CirclePageIndicator>(Resource.Id.ProductImageScreenMainCirclePageIndicator);
            // The active dot uses the store theme's primary color from the session; the inactive
            // dots and the outline are black, with zero stroke width and radius 15.
            _mainCirclePageIndicator.SetFillColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _mainCirclePageIndicator.SetPageColor(Color.Black);
            _mainCirclePageIndicator.SetStrokeColor(Color.Black);
            _mainCirclePageIndicator.SetStrokeWidth(0);
            _mainCirclePageIndicator.SetRadius(15);
            // The indicator is bound after the adapter is set, so it follows the pager's pages and
            // swipes.
            _mainCirclePageIndicator.SetViewPager(_mainViewPager);
        }
    }
}
