/*
 * Home activity that lists the store's home-page widgets with a search box and barcode scanner,
 * and serves as the landing point for push-notification links. OnCreate resolves services, wires
 * the views and parses any "pushNotification" JSON extra. OnResume then either fetches widgets
 * from the server, when the session flags a refresh, or rebuilds the list from the widgets cached
 * on the session's store, and opens the notification target once. Fetched widgets are written back
 * into the session store before LoadWidgets rebinds the adapter, so the cache and the list match.
 * Typed searches and scanned codes both open ProductSearchScreen with a "searchText" extra.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

using ZXing;

using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

using Android;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views.InputMethods;

using System;

using Android.Gms.Common;

using ZXing.Mobile;

using ZXing.Common;


using Android.Webkit;

using QuavoRo.Shared.DTO;


namespace QuavoRo.Droid
{
    [Activity]
    public class HomeScreen : BaseSlidingScreen
    {
        private ShopService _shopService;
        private ISessionService _sessionService;

        private IJsonHelper _jsonHelper;

        private INotificationService _notificationService;
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private CameraHelper _cameraHelper;

        private SwipeRefreshLayout _swipeRefreshLayout;

        private EditText _searchEditText;
        private ListView _mainListView;

        private WidgetAdapter _widgetAdapter;

        PushNotificationDTO _pushNotificationDTO;

        private readonly string[] PermissionsLocation =
            {
              Manifest.Permission.AccessCoarseLocation,
              Manifest.Permission.AccessFineLocation
        };

        private const int RequestLocationId = 0;
     
        

        protected override void OnCreate(Bundle savedInstanceState)
        {   
            _shopService = Container.Resolve<ShopService>();
            _sessionService = Container.Resolve<ISessionService>();
            _jsonHelper = Container.Resolve<IJsonHelper>();
            _notificationService = Container.Resolve<INotificationService>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _messageDialog = Container.Resolve<IMessageDialog>();
            _cameraHelper = Container.Resolve<CameraHelper>();
            // Set before base.OnCreate so the flag is in place when BaseScreen builds the options
            // menu with the cart badge.
            ShowCartIcon = true;

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.home_screen);
            
            // Runs after SetContentView because it looks up views in the home_screen layout.
            ViewDidLoad();

            // Parsed here but acted on in OnResume, which follows OnCreate.
            LoadNotificationParameters();
        }

        protected override void OnResume()
        {

            base.OnResume();

            // The flag is cleared after starting the fetch, so the next resume reuses the cached
            // widgets instead of calling the server again.
            if (SessionService.RefreshHomePageWidgets)
            {
                GetWidgets();
                SessionService.RefreshHomePageWidgets = false;
            }
            else
            {
                LoadWidgets();
            }

            if (_pushNotificationDTO != null)
            {
                LoadNotificationPage();
                // Clearing the DTO makes the link fire once; later resumes see null and skip
                // navigation.
                SetNullNotificationParameters();
            }
        }


        #region View Functions

        public void ViewDidLoad()
        {
            InitializeViewControls();
        }

        private void InitializeViewControls()
        {
            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.HomePageScreenSwipeRefresh);
            _swipeRefreshLayout.Refresh += delegate
            {
                // The pull spinner is stopped at once because GetWidgets shows its own waiting
                // dialog while loading.
                _swipeRefreshLayout.Refreshing = false;
                GetWidgets();
            };

            _searchEditText = FindViewById<EditText>(Resource.Id.HomeScreenSearchEditText);

            // White rounded background with a 2dp border in the store's primary colour.
            GradientDrawable shape =  new GradientDrawable();
            shape.SetColor((int)new Android.Graphics.Color(255,255,255));
            shape.SetCornerRadius(10);
            shape.SetStroke(DimensionHelper.DpToPixel(2), ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _searchEditText.Background = shape;

            Drawable searchDrawable;
            // From API 21 the theme-aware GetDrawable overload is used; older versions get the
            // overload without a theme.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                searchDrawable = this.Resources.GetDrawable(Resource.Drawable.search_icon, Android.App.Application.Context.Theme);
            }
            else
            {
                searchDrawable = this.Resources.GetDrawable(Resource.Drawable.search_icon);
            }

            // The icon is cast to BitmapDrawable, scaled to 12dp square, then tinted with the hint
            // text colour; SrcAtop keeps the icon's shape and replaces only its colour.
            BitmapDrawable searchIconDrawable = new BitmapDrawable(this.Resources, Bitmap.CreateScaledBitmap(((BitmapDrawable)searchDrawable).Bitmap, DimensionHelper.DpToPixel(12), DimensionHelper.DpToPixel(12), true));
            searchIconDrawable.SetColorFilter(new Android.Graphics.Color(_searchEditText.HintTextColors.DefaultColor), PorterDuff.Mode.SrcAtop);

            Drawable barcodeDrawable;
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                barcodeDrawable = this.Resources.GetDrawable(Resource.Drawable.barcode_icon, Android.App.Application.Context.Theme);
            }
            else
            {
                barcodeDrawable = this.Resources.GetDrawable(Resource.Drawable.barcode_icon);
            }

            BitmapDrawable barcodeIconDrawable = new BitmapDrawable(this.Resources, Bitmap.CreateScaledBitmap(((BitmapDrawable)barcodeDrawable).Bitmap, DimensionHelper.DpToPixel(12), DimensionHelper.DpToPixel(12), true));
            barcodeIconDrawable.SetColorFilter(new Android.Graphics.Color(_searchEditText.HintTextColors.DefaultColor), PorterDuff.Mode.SrcAtop);

            // A scan result goes to the same product search as typed text, but without the
            // three-character minimum.
            _cameraHelper.ScanCompleted += (sender, text) =>
            {
                Intent intent = new Intent(this, typeof(ProductSearchScreen));
                intent.PutExtra("searchText", text);
                StartActivity(intent);
            };

            _searchEditText.Hint = Lang.Get(LangKey.SEARCH);

            _searchEditText.CompoundDrawablePadding = DimensionHelper.DpToPixel(10);
            // Search icon on the left, barcode icon on the right; the touch handler below depends
            // on that right-hand placement.
            _searchEditText.SetCompoundDrawablesWithIntrinsicBounds(searchIconDrawable, null, barcodeIconDrawable, null);

            _searchEditText.Touch += (sender, e) =>
            {
                // Only a finger lift within the right-hand 30dp of the field counts as tapping the
                // barcode icon: if DpToPixel(30) gives 90 and the field is 1000px wide, a lift at
                // x = 950 starts the scanner and consumes the event, while x = 500 is passed on so
                // normal editing still works.
                if (e.Event.Action == MotionEventActions.Up && e.Event.GetX() >= _searchEditText.Width - DimensionHelper.DpToPixel(30))
                {
                    _cameraHelper.Scan(this);
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }

            };

            _searchEditText.EditorAction += (object sender, TextView.EditorActionEventArgs e) =>
            {
                // The search key acts only on three or more characters: "ab" does nothing, "abc"
                // opens the search screen.
                if (e.ActionId == ImeAction.Search && _searchEditText.Text.Length >= 3)
                {
                    Intent intent = new Intent(this, typeof(ProductSearchScreen));
                    intent.PutExtra("searchText", _searchEditText.Text);
                    StartActivity(intent);
                }
            };

            _mainListView = FindViewById<ListView>(Resource.Id.HomeScreenMainListView);
            // Row taps are passed by position to the adapter, which decides what the widget does.
            _mainListView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                if (_widgetAdapter != null)
                {
                    _widgetAdapter.RowButtonClick(e.Position);
                }
            };
        }

        public void LoadWidgets()
        {
            // A new adapter is built each time from the widgets on the session store, so it shows
            // whatever GetWidgets last saved.
            _widgetAdapter = new WidgetAdapter(this, _sessionService.Store.HomePageWidgets);
            _mainListView.Adapter = _widgetAdapter;
        }


        #endregion

        #region Sliding Menu Functions
        /// <summary>
        /// Replaces BaseScreen's handling, where the home button finishes the screen; here it opens
        /// the sliding menu instead.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                SlidingMenu.ShowMenu();
                return true;
            }
            return base.OnOptionsItemSelected(item);

        }

        #endregion

        #region notification
         
        public void LoadNotificationParameters()
        {
            // The extra carries JSON forwarded by SplashScreen; a missing or empty value leaves
            // the DTO null, so OnResume does nothing.
            if (!String.IsNullOrEmpty(Intent.GetStringExtra("pushNotification")))
            {
                _pushNotificationDTO = _jsonHelper.DeserializeObject<PushNotificationDTO>(Intent.GetStringExtra("pushNotification"));
            }
            else
            {
                _pushNotificationDTO = null;
            }

        }

        /// <summary>
        /// Called only when the DTO is set. Product links open the product detail. Category links
        /// open the subcategory list when HasChild is exactly the string "true", and the category's
        /// product list otherwise. Other link types open nothing.
        /// </summary>
        public void LoadNotificationPage()
        {
            if (_pushNotificationDTO.PushNotificationLinkType == PushNotificationLinkType.Product) {
           
                Intent intent = new Intent(this, typeof(ProductDetailScreen));
                intent.PutExtra("productID", _pushNotificationDTO.ProductID);
                StartActivity(intent);
            }
            else if (_pushNotificationDTO.PushNotificationLinkType == PushNotificationLinkType.Category)
            {

                if (_pushNotificationDTO.HasChild == "true")
                {
                    Intent intent = new Intent(this, typeof(CategoryListScreen));
                    intent.PutExtra("parentCategoryID", _pushNotificationDTO.CategoryID);
                    intent.PutExtra("parentCategoryName", _pushNotificationDTO.CategoryName);
                    StartActivity(intent);

                }
                else
                {
                    
                    Intent intent = new Intent(this, typeof(ProductListScreen));
                    intent.PutExtra("categoryID", _pushNotificationDTO.CategoryID);
                    intent.PutExtra("categoryName", _pushNotificationDTO.CategoryName);
                    StartActivity(intent);
                }
            }

         }

        public void SetNullNotificationParameters()
        {
            _pushNotificationDTO = null;
        }

        #endregion


        public override void OnBackPressed()
        {
            // Sends the whole task to the background instead of finishing this activity, so
            // returning to the app lands on the home screen as it was.
            MoveTaskToBack(true); // don't close app

        }

        #region WebService Functions

        public void GetWidgets()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            // The waiting dialog is hidden in the completion callback on both success and failure.
            _shopService.GetHomePageWidgets(_sessionService.Store.ID, HandleGetHomePageWidgetsComplated);
        }

        private void HandleGetHomePageWidgetsComplated(RestResponse<BaseResponse<List<WidgetDTO>>> response)
        {
            // The dialog and list must be touched on the UI thread, so all handling is posted
            // there with RunOnUiThread.
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();
                // Success needs a completed request, a body and ErrorCode 0; anything else,
                // including a null body, goes to ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // Reassigning the store after changing it passes the new widget list through
                    // the session's Store setter.
                    var store = SessionService.Store;
                    store.HomePageWidgets = response.Data.Data;
                    SessionService.Store = store;
                    LoadWidgets();
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        #endregion
    }
}
