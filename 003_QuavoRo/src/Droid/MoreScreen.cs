/*
 * Shows the more menu: a header with the store logo and a list of the store's pages, each of which
 * opens in PageScreen. InitializeViewControls colors the header from the theme, picks the logo,
 * and wires the list to a MoreAdapter. A click goes from the list to the adapter's RowButtonClick
 * and then to the TableRowSelected handler, which starts PageScreen with the page as JSON.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using QuavoRo.Api;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using Newtonsoft.Json;

namespace QuavoRo.Droid
{
    [Activity]
    public class MoreScreen : BaseScreen
    {
        private LinearLayout _headerLinearLayout;
        private ImageView _logoImageView;

        private ListView _itemListView;
        private MoreAdapter _moreAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.more_screen);
            ViewDidLoad();
        }

        public void ViewDidLoad()
        {
            Title = Lang.Get(LangKey.MORE);

            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            _headerLinearLayout = FindViewById<LinearLayout>(Resource.Id.MoreScreenHeaderLinearLayout);
            _headerLinearLayout.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.MenuBackgroundColor));

            _logoImageView = FindViewById<ImageView>(Resource.Id.MoreScreenLogoImageView);

            _itemListView = FindViewById<ListView>(Resource.Id.MoreScreenMainListView);
            _itemListView.ItemClick += _itemListView_ItemClick;

            var storePreviewService = Container.Resolve<StorePreviewService>();
            // With store preview enabled, the logo is base64 image data that is decoded and then
            // scaled by ImageHelper, keeping its aspect ratio, to fit within the pixel sizes
            // DimensionHelper gives for 180 and 100. Otherwise the drawable id found for "logo" is
            // used.
            if (storePreviewService.IsEnabled)
            {
                byte[] imageData = System.Convert.FromBase64String(storePreviewService.StorePreview.Logo);
                var bitmap = ImageHelper.ResizeBitmap(Android.Graphics.BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length), Helpers.DimensionHelper.DpToPixel(180), Helpers.DimensionHelper.DpToPixel(100));
                _logoImageView.SetImageBitmap(bitmap);
            }
            else
            {
                _logoImageView.SetImageResource(DrawableHelper.GetDrawableId(this, "logo"));
            }

            _moreAdapter = new MoreAdapter(this, SessionService.Store.Pages);
            _moreAdapter.TableRowSelected += _moreAdapter_TableRowSelected;
            _itemListView.Adapter = _moreAdapter;
        }

        private void _itemListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Skips clicks that arrive before the adapter is set.
            if (_moreAdapter != null)
            {
                this._moreAdapter.RowButtonClick(e.Position);
            }
        }

        private void _moreAdapter_TableRowSelected(object sender, int rowIndex, object data)
        {
            // data is the PageDTO that MoreAdapter passed on; it travels under the "page" extra,
            // which is the key PageScreen reads.
            var page = (PageDTO)data;
            var intent = new Intent(this, typeof(PageScreen));
            intent.PutExtra("page", JsonConvert.SerializeObject(page));
            StartActivity(intent);
        }
    }
}
