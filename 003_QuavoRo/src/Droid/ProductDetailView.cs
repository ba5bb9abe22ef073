/*
 * Compound view showing a product's images, name, SKU, rating, price and quantity picker.
 * Initialize inflates the layout, looks up the child views and applies the store theme's price
 * colors once. UpdateData then binds a product, attaches the image pager and wires the quantity
 * controls. UpdateSelectedProductVariant refreshes price, SKU, VAT note and old price for the
 * chosen variant. Quantity lives on the owning Screen, which the handlers read and write, so
 * Screen must be set before the user interacts.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using ME.Grantland.Widget;
using Square.Picasso;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using Android.Util;
using Android.Graphics;

namespace QuavoRo.Droid {
	public class ProductDetailView : LinearLayout {
		private ISessionService _sessionService;
		/// <summary>
		/// Resolved from the container on first access and then cached; Initialize already reads
		/// it, so resolution happens during construction.
		/// </summary>
		public ISessionService SessionService {
			get {
				if (_sessionService == null) {
					_sessionService = Container.Resolve<ISessionService>();
				}
				return _sessionService;
			}
		}
		public ProductDetailScreen Screen { get; set; }
		private ProductDTO _product;
		private TextView _averageRatingTextView;
		private RatingBar _ratingBar;
		private TextView _reviewSummaryTextView;
		private ViewPager _mainViewPager;
		private AutofitTextView _nameAutofitTextView;
		private TextView _priceTextView;
		private TextView _vatTextView;
		private TextView _oldPriceTextView;
		private TextView _quantityTitleTextView;
		private Button _minusButton;
		private Button _plusButton;
		private TextView _quantityTextView;
		private LinearLayout _outOfStockLinearLayout;
		private TextView _outOfStockTextView;
		private TextView _productSkuTextView;
		public ProductDetailView(Context context) : base(context) { Initialize(context); }
		public ProductDetailView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(context); }
		public ProductDetailView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(context); }
		void Initialize(Context context) {
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.product_detail_view, this, true);
			_mainViewPager = FindViewById<ViewPager>(Resource.Id.ProductDetailViewMainViewPager);
			_nameAutofitTextView = FindViewById<AutofitTextView>(Resource.Id.ProductDetailViewNameTextView);
			_priceTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewPriceTextView);
			_priceTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PriceColor));
			_quantityTitleTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewQuantityTitleTextView);
			_quantityTitleTextView.Text = Lang.Get(LangKey.QUANTITY).ToUpper();
			_oldPriceTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewOldPriceTextView);
			_oldPriceTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.OldPriceColor));
			// The OR adds strike-through to the existing paint flags rather than replacing them,
			// so the old price is drawn crossed out.
			_oldPriceTextView.PaintFlags = _oldPriceTextView.PaintFlags | PaintFlags.StrikeThruText;
			_vatTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewVatTextView);
			_vatTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PriceColor));
			_minusButton = FindViewById<Button>(Resource.Id.ProductDetailViewMinusButton);
			_plusButton = FindViewById<Button>(Resource.Id.ProductDetailViewPlusButton);
			_quantityTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewQuantityTextView);
			_outOfStockLinearLayout = FindViewById<LinearLayout>(Resource.Id.ProductDetailViewOutOfStockLinearLayout);
			_outOfStockTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewOutOfStockTextView);
			_outOfStockTextView.Text = Lang.Get(LangKey.PRODUCT_OUT_OF_STOCK).ToUpper();
			_reviewSummaryTextView = FindViewById<TextView>(Resource.Id.ProductDetailReviewSummaryTextView);
			_ratingBar = FindViewById<RatingBar>(Resource.Id.ProductDetailRatingBar);
			_averageRatingTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewRatingTextView);
			_productSkuTextView = FindViewById<TextView>(Resource.Id.ProductDetailViewSkuTextView);
		}
		public void UpdateData(ProductDTO product) {
			_product = product;
			// Passing true lets a tap on an image open the fullscreen image screen.
			_mainViewPager.Adapter = new ProductDetailPagerAdapter(Context, _product, true);
			_nameAutofitTextView.Text = _product.Name;
			// Variants must hold at least one entry, since First throws on an empty sequence; this
			// unlabeled SKU is replaced by the labeled one when a variant is selected.
			var sku = _product.Variants.First().Sku;
			if (string.IsNullOrWhiteSpace(sku)) {
				_productSkuTextView.Visibility = ViewStates.Gone;
			} else {
				_productSkuTextView.Visibility = ViewStates.Visible;
				_productSkuTextView.Text = sku;
			}
			// The rating is shown only when a summary exists with a positive count and a positive
			// average; a null average fails the lifted comparison. For example, count 3 and
			// average 4 set the bar to 4, the summary to 3 plus the reviews label, and the average
			// text to 4.0.
			if (product.ReviewSummary != null && product.ReviewSummary.Count > 0 && product.ReviewSummary.AverageRating > 0.0m) {
				_ratingBar.Rating = (float)product.ReviewSummary.AverageRating;
				_reviewSummaryTextView.Text = product.ReviewSummary.Count + " " + Lang.Get(LangKey.REVIEWS);
				_averageRatingTextView.Text = product.ReviewSummary.AverageRating.Value.ToString("0.0");
			} else {
				_reviewSummaryTextView.Visibility = ViewStates.Gone;
				_ratingBar.Visibility = ViewStates.Gone;
			}
			_quantityTextView.KeyPress += (sender, e) => {
				// Only Enter on key down is consumed, and it hides the keyboard and commits the
				// text; other keys stay unhandled so normal typing still reaches the field.
				if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter) {
					var imm = (Android.Views.InputMethods.InputMethodManager)Screen.GetSystemService(Context.InputMethodService);
					imm.HideSoftInputFromWindow(_quantityTextView.WindowToken, 0);
					e.Handled = true;
					// Blank input resets to 1, and a parseable number becomes Screen.Quantity.
					// Unparseable text is replaced by the current quantity, so typing abc when the
					// quantity is 3 shows 3 again.
					if (string.IsNullOrWhiteSpace(_quantityTextView.Text)) {
						_quantityTextView.Text = "1";
						Screen.Quantity = 1;
					} else {
						int quantity;
						if (int.TryParse(_quantityTextView.Text, out quantity)) {
							Screen.Quantity = quantity;
						} else {
							_quantityTextView.Text = Screen.Quantity.ToString();
						}
					}
				} else {
					e.Handled = false;
				}
			};
			_minusButton.Click += (sender, e) => {
				// The buttons step quantity only within 1 to 20, so minus at 1 and plus at 20 do
				// nothing.
				if (Screen.Quantity > 1) {
					Screen.Quantity--;
					_quantityTextView.Text = Screen.Quantity.ToString();
				}
			};
			_plusButton.Click += (sender, e) => {
				if (Screen.Quantity < 20) {
					Screen.Quantity++;
					_quantityTextView.Text = Screen.Quantity.ToString();
				}
			};
			// The out-of-stock banner appears only when every variant tracks stock and has none
			// left; one variant without stock tracking, or with stock, hides it.
			if (product.Variants.All(x => x.StockEnabled && x.StockQuantity == 0)) {
				_outOfStockLinearLayout.Visibility = ViewStates.Visible;
			} else {
				_outOfStockLinearLayout.Visibility = ViewStates.Gone;
			}
		}
		public void UpdateSelectedProductVariant(ProductVariantDTO selectedProductVariant) {
			_priceTextView.Text = CurrencyHelper.GetFormatted(selectedProductVariant.Price);
			if (string.IsNullOrEmpty(selectedProductVariant.Sku)) {
				_productSkuTextView.Visibility = ViewStates.Gone;
			} else {
				_productSkuTextView.Visibility = ViewStates.Visible;
				// The localized SKU label is placed directly before the SKU, with no separator
				// added here.
				_productSkuTextView.Text = Lang.Get(LangKey.SKU) + selectedProductVariant.Sku;
			}
			// When the store's prices already include tax, the VAT note is hidden; otherwise the
			// localized plus-VAT label is shown.
			if (SessionService.Store.TaxIncluded) {
				_vatTextView.Visibility = ViewStates.Gone;
			} else {
				_vatTextView.Visibility = ViewStates.Visible;
				_vatTextView.Text = Lang.Get(LangKey.PLUS_VAT);
			}
			// The crossed-out old price appears only when the variant has one.
			if (selectedProductVariant.OldPrice.HasValue) {
				_oldPriceTextView.Visibility = ViewStates.Visible;
				_oldPriceTextView.Text = CurrencyHelper.GetFormatted(selectedProductVariant.OldPrice.Value);
			} else {
				_oldPriceTextView.Visibility = ViewStates.Gone;
			}
		}
	}
}
