/*
 * Shows the app information screen. OnCreate sets the about layout and calls ViewDidLoad, which
 * sets the localized title and then wires the views. The header takes the store theme's menu
 * background colour. The logo comes from either a store preview image or the bundled "logo"
 * drawable. A localized powered-by line is shown below it.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using QuavoRo.Network;
using QuavoRo.DTO;
using QuavoRo;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.Services;
using Android.Views;
using Android.Graphics;
using QuavoRo.Helpers;

namespace QuavoRo.Droid
{
    /// <summary>
    /// Zeigt die App-Informationen an.
    /// </summary>
    [Activity]
    public class AboutScreen : BaseScreen
    {
		private LinearLayout _headerLinearLayout;
		private ImageView _logoImageView;
		private TextView _poweredByTextView;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.about_screen);
			ViewDidLoad();
		}

		public void ViewDidLoad()
		{
			Title = Lang.Get(LangKey.APP_INFO);

			InitializeViewControls();
		}

		private void InitializeViewControls()
		{
			_headerLinearLayout = FindViewById<LinearLayout>(Resource.Id.AboutScreenHeaderLinearLayout);
			_headerLinearLayout.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.MenuBackgroundColor));
			_logoImageView = FindViewById<ImageView>(Resource.Id.AboutScreenLogoImageView);
            //StorePreview
            var storePreviewService = Container.Resolve<StorePreviewService>();
            if (storePreviewService.IsEnabled)
            {
                var imageAsBytes = Convert.FromBase64String(storePreviewService.StorePreview.Logo);
                var bitmap = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);
                var resized = ImageHelper.ResizeBitmap(bitmap,
                    DimensionHelper.DpToPixel(180), DimensionHelper.DpToPixel(100));
                _logoImageView.SetImageBitmap(resized);
            }
            else
            {
                _logoImageView.SetImageResource(DrawableHelper.GetDrawableId(this, "logo"));
            }
			_poweredByTextView = FindViewById<TextView>(Resource.Id.AboutScreenPoweredByTextView);
			_poweredByTextView.Text = Lang.Get(LangKey.POWERED_BY);
		}
    }
}
