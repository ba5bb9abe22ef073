using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using QuavoRo.Api;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;

namespace QuavoRo.Droid
{
	/// <summary>
	/// Platform-spezifischer Code.
	/// </summary>
	public class ProductAdditionalContentView : LinearLayout
	{
		private Button _contentButton;
		private ProductAdditionalContentDTO _additionalContent;

		/// <summary>
		/// Zugriff auf den Screen
		/// </summary>
		public ProductDetailScreen                          Screen { get; set; }


        /// <summary>
        /// Erstellt eine neue Instanz von ProductAdditionalContentView.
        /// </summary>
        public ProductAdditionalContentView(Context context) : base(context)
        {
            Initialize(context);
        }

        /// <summary>
        /// Erstellt eine neue Instanz von ProductAdditionalContentView.
        /// </summary>
        public ProductAdditionalContentView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        /// <summary>
        /// Erstellt eine neue Instanz von ProductAdditionalContentView.
        /// </summary>
        public ProductAdditionalContentView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

		private void Initialize(Context context)
		{
			var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			layoutInflater.Inflate(Resource.Layout.product_additional_content_view, this, true);
			_contentButton = FindViewById<Button>(Resource.Id.ProductAdditionalContentViewContentButton);
			// Screen and the content must both be set before the button is tapped, since the
			// handler uses both.
			_contentButton.Click += (sender, e) =>
			{
				Screen.ShowProductAdditionalContent(_additionalContent);
			};
		}

		/// <summary>
		/// Fügt die Daten in die View.
		/// </summary>
		public void UpdateData(ProductAdditionalContentDTO additionalContent)
		{
			_additionalContent = additionalContent;
			_contentButton.Text = additionalContent.Title;
		}
	}
}
