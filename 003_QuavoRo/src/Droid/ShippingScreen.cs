/*
 * Lets the user pick a shipping method for the addresses chosen earlier and continue to checkout.
 * OnCreate reads the shipping and billing address IDs from saved state or the launching intent and
 * wires the views. OnResume clears the choice and fetches the methods from ShopService, and the
 * callback fills a ShippingAdapter whose row-selected event sets _selectedShipping. The checkout
 * button forwards the chosen method and both address IDs to CheckoutScreen, and ViewExtensions
 * adds ListView sizing and name-based resource ID lookups.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Droid
{
    [Activity(Label = "ShippingScreen")]
    public class ShippingScreen : BaseScreen
    {
//==============================================================================================
// PRIVATE MEMBERS
//==============================================================================================

        private IMessageDialog _messageDialog;
        private IWaitingDialog _waitingDialog;
        private ShopService _shopService;

        private List<ShippingMethodDTO> _shippingList;
        private ShippingAdapter _shippingAdapter;

        private string _shippingAddressID;
        private string _billingAddressID;

        /// <summary>
        /// The method the checkout button forwards; null means nothing is chosen yet.
        /// </summary>
        private ShippingMethodDTO _selectedShipping;

        private ListView _mainListView;
        private LinearLayout _footerLinearLayout;
        private Button _checkoutButton;

//==============================================================================================
// LIFE CYCLE METHODS 
//==============================================================================================

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _messageDialog = Container.Resolve<IMessageDialog>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _shopService = Container.Resolve<ShopService>();

            // A non-null bundle means the activity is being recreated, so the IDs come from
            // OnSaveInstanceState instead of the intent.
            if (bundle != null)
            {
                _shippingAddressID = bundle.GetString("shippingAddressID");
                _billingAddressID = bundle.GetString("billingAddressID");
            }
            else
            {
                _shippingAddressID = Intent.GetStringExtra("shippingAddressID");
                _billingAddressID = Intent.GetStringExtra("billingAddressID");
            }

            SetContentView(Resource.Layout.shipping_screen);
            ViewDidLoad();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Uses the same keys that OnCreate reads on recreation.
            outState.PutString("shippingAddressID", _shippingAddressID);
            outState.PutString("billingAddressID", _billingAddressID);
            base.OnSaveInstanceState(outState);
        }

        public void ViewDidLoad()
        {
            Title = Lang.Get(LangKey.SHIPPING_METHOD);
            InitializeViewControls();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Cleared and reloaded every time the screen comes to the front, including on return
            // from checkout, so no choice survives from an earlier list.
            _selectedShipping = null;
            LoadList();
        }

//==============================================================================================
// PRIVATE METHODS
//==============================================================================================
        
        private void InitializeViewControls()
        {
            _mainListView = FindViewById<ListView>(Resource.Id.ShippingScreenMainListView);
            _mainListView.ItemClick += HandleItemClick;

            _footerLinearLayout = FindViewById<LinearLayout>(Resource.Id.ShippingScreenFooterLinearLayout);


            _checkoutButton = FindViewById<Button>(Resource.Id.ShippingScreenSelectShippingButton);
            _checkoutButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _checkoutButton.Text = Lang.Get(LangKey.SET_SHIPPING_METHOD_ACTION).ToUpper();
            // Without a choice, the button only shows a warning and stays on this screen.
            _checkoutButton.Click += (sender, e) => 
			{
                if (_selectedShipping != null)
                {
                    Intent intent = new Intent(this, typeof(CheckoutScreen));
                    intent.PutExtra("shippingMethodID", _selectedShipping.ID);
                    intent.PutExtra("shippingAddressID", _shippingAddressID);
                    intent.PutExtra("billingAddressID", _billingAddressID);
                    StartActivity(intent);
                }
                else
                {
                    _messageDialog.Show(this, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SELECT_SHIPPING_METHOD), Lang.Get(LangKey.OK));
                }
            };
        }

        private void LoadList()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
            // The waiting dialog stays up until HandleGetAddressListCompleted hides it.
            _shopService.GetShippingMethods(SessionService.Store.ID, _shippingAddressID, HandleGetAddressListCompleted);
        }

//==============================================================================================
// EVENT CALL-BACKS 
//==============================================================================================

        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if(_shippingAdapter != null)
            {
                // Clicks before the list loads have no adapter and are ignored. Afterwards the
                // adapter records the row and raises the event handled by HandleTableRowSelected.
                _shippingAdapter.RowButtonClick(e.Position);
            }
        }

        private void HandleGetAddressListCompleted(RestResponse<BaseResponse<List<ShippingMethodDTO>>> response)
        {
            // Views and dialogs are only touched on the UI thread, so the whole handler is posted
            // there.
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();
                // Success needs a completed request, a response body and error code 0. Anything
                // else is passed to ShopService.ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _shippingList = new List<ShippingMethodDTO>(response.Data.Data);
                    if (_shippingList.Count == 0)
                    {
                        // With no methods, the user is warned and the screen closes once the
                        // dialog's OK is tapped. The adapter below is still attached in the
                        // meantime.
                        _messageDialog.Show(this, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SHIPPING_METHOD_NOT_FOUND), Lang.Get(LangKey.OK), () =>
                        {
                            Finish();
                        });
                    }

                    _shippingAdapter = new ShippingAdapter(this, _shippingList );
                    _shippingAdapter.TableRowSelected += HandleTableRowSelected;

                    _mainListView.Adapter = _shippingAdapter;
                    _footerLinearLayout.Visibility = ViewStates.Visible;

                    // A single method is selected without a click, matching the adapter, which
                    // highlights a lone row.
                    if(_shippingList.Count == 1)
                    {
                        _selectedShipping = _shippingList[0];
                    }
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        private void HandleTableRowSelected(object sender, int rowIndex, object data)
        {
            _selectedShipping = (ShippingMethodDTO)data;        
        }
    }

    /// <summary>
    /// Helpers for sizing a ListView and looking up resource IDs by name at runtime.
    /// </summary>
    public static class ViewExtensions
    {
        public static void SetHeightBasedOnChildren(this ListView listView)
        {
            var listAdapter = listView.Adapter;
            if (listAdapter == null)
            {
                return;
            }

            // Starts from the vertical padding, adds each row's measured height, then adds twice
            // the divider height for each gap between rows. For example, padding 8+8, three
            // 40-pixel rows and a 2-pixel divider give 16 + 120 + 2*2*2 = 144.
            int totalHeight = listView.PaddingTop + listView.PaddingBottom;
            for (int i = 0; i < listAdapter.Count; i++)
            {
                // Builds a fresh row for each position with no recycled view, so it can be
                // measured on its own.
                View listItem = listAdapter.GetView(i, null, listView);
                if (listItem is ViewGroup)
                {
                    listItem.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                }

                // Zero measure specs mean unspecified, letting each row take its natural height.
                listItem.Measure(0, 0);
                totalHeight += listItem.MeasuredHeightAndState;
            }

            ViewGroup.LayoutParams par = listView.LayoutParameters;
            par.Height = totalHeight + (listView.DividerHeight * 2 * (listAdapter.Count - 1));
            listView.LayoutParameters = par;
        }

        /// <summary>
        /// GetIdentifier returns 0 when no resource of that name and type exists in the app
        /// package.
        /// </summary>
        public static int GetMenu(this Activity activity, string name)
        {
            return Application.Context.Resources.GetIdentifier(name, "menu", Application.Context.PackageName);
        }

        public static int GetLayout(this Activity activity, string name)
        {
            return Application.Context.Resources.GetIdentifier(name, "layout", Application.Context.PackageName);
        }

        public static int GetDrawableId(this Activity activity, string name)
        {
            return Application.Context.Resources.GetIdentifier(name, "drawable", Application.Context.PackageName);
        }

        public static int GetAttrId(this Activity activity, string name)
        {
            return Application.Context.Resources.GetIdentifier(name, "attr", Application.Context.PackageName);
        }

        /// <summary>
        /// Unlike the helpers above, this one resolves through the activity's own Resources and
        /// package name.
        /// </summary>
        public static int GetId(this Activity activity, string name)
        {
            return activity.Resources.GetIdentifier(name, "id", activity.PackageName);
        }
    }
}
