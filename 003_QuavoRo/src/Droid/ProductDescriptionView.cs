/*
 * Compound view that inflates its own layout and shows one localized button; tapping it asks the
 * owning detail screen to show the product description.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI;
using Android.Util;

namespace QuavoRo.Droid {
	public class ProductDescriptionView : LinearLayout {
		public ProductDetailScreen Screen { get; set; }
		private Button _descriptionButton;
		public ProductDescriptionView(Context context) : base(context) { Initialize(context); }
		public ProductDescriptionView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(context); }
		public ProductDescriptionView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(context); }
		void Initialize(Context context) {
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.product_description_view, this, true);
			_descriptionButton = FindViewById<Button>(Resource.Id.ProductDescriptionViewDescriptionButton);
			_descriptionButton.Text = Lang.Get(LangKey.PRODUCT_INFORMATION);
			// Screen must be assigned before the button is tapped, because the handler reads it at
			// click time, not at construction.
			_descriptionButton.Click += (sender, e) => {
				Screen.ShowProductDescription();
			};
		}
	}
}
