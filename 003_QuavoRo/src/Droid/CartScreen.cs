/*
 * Displays the shopper's cart, keeps it in step with the shop service and starts checkout. Each
 * time the screen resumes, it fetches the cart if a cart token exists. Every change made here
 * (quantity step, item removal, coupon) shows a waiting dialog and calls the shop service
 * asynchronously; on success it reloads the whole cart instead of patching the view. CartLoaded
 * stores the fetched cart, fills the totals and builds a new CartAdapter, whose CartItemCell rows
 * report plus and minus taps back to the screen as tags 1 and 2. Checkout either runs the external
 * flow and waits for its activity result, opens address selection, or sends a signed-out user to
 * the account landing screen.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using QuavoRo.Helpers;
using QuavoRo.UI.Dialogs;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.DTO;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    [Activity(LaunchMode=Android.Content.PM.LaunchMode.SingleTop)]
    public class CartScreen : BaseSlidingScreen
    {
        /// <summary>
        /// Shown before each shop service call and hidden first thing in every completion handler.
        /// </summary>
        private IWaitingDialog _waitingDialog;
        private IMessageDialog _messageDialog;
        private ShopService _shopService;
        private IUserService _userService;
        private IJsonHelper _jsonHelper;
        private CartAdapter _cartAdapter;
        /// <summary>
        /// The last cart received by CartLoaded. HandleItemClick indexes into its Items by list
        /// position, so it must match the adapter currently bound.
        /// </summary>
        private CartDTO _cart;
        // Subviews.
        private LinearLayout _mainLinearLayout;
        private TextView _emptyTextView;
        private ImageView _emptyImageView;
        private ListView _cartListView;
        private TextView _subTotalTitleTextView;
        private TextView _subTotalTextView;
        private TextView _discountTitleTextView;
        private TextView _discountTextView;
        private TextView _taxTitleTextView;
        private TextView _taxTextView;
        private TextView _totalTitleTextView;
        private TextView _totalTextView;
        private Button _checkoutButton;
        private EditText _couponCodeEditText;
        private Button _addCouponCodeButton;
        private LinearLayout _couponCodeLinearLayout;
        private TextView _couponCodeInfoTextView;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _messageDialog = Container.Resolve<IMessageDialog>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _shopService = Container.Resolve<ShopService>();
            _userService = Container.Resolve<IUserService>();
            _jsonHelper = Container.Resolve<IJsonHelper>();

            SetContentView(Resource.Layout.cart_screen);

            ViewDidLoad();
        }

        public void ViewDidLoad()
        {
            Title = Lang.Get(LangKey.MY_CART);
            InitializeViewControls();
        }

        /// <summary>
        /// Reloading on every resume, not just at creation, picks up changes made while another
        /// screen was on top.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            LoadCart();
        }

        private void InitializeViewControls()
        {
            _mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.CartScreenMainLinearLayout);
            // The cart body stays hidden until a non-empty cart has been loaded.
            _mainLinearLayout.Visibility = ViewStates.Gone;

            _emptyTextView = FindViewById<TextView>(Resource.Id.CartScreenEmptyTextView);
            _emptyTextView.Text = Lang.Get(LangKey.CART_IS_EMPTY).ToUpper();
            _emptyImageView = FindViewById<ImageView>(Resource.Id.CartScreenEmptyCardImage);

            _cartListView = FindViewById<ListView>(Resource.Id.CartScreenMainListView);
            _cartListView.ItemClick += HandleItemClick;

            _subTotalTitleTextView = FindViewById<TextView>(Resource.Id.CartScreenSubTotalTitleTextView);
            _subTotalTitleTextView.Text = Lang.Get(LangKey.SUBTOTAL).ToUpper();
            _subTotalTextView = FindViewById<TextView>(Resource.Id.CartScreenSubTotalTextView);

            _discountTitleTextView = FindViewById<TextView>(Resource.Id.CartScreenDiscountTitleTextView);
            _discountTitleTextView.Text = Lang.Get(LangKey.DISCOUNT).ToUpper();
            _discountTextView = FindViewById<TextView>(Resource.Id.CartScreenDiscountTextView);

            _taxTitleTextView = FindViewById<TextView>(Resource.Id.CartScreenTaxTitleTextView);
            _taxTitleTextView.Text = Lang.Get(LangKey.TAX).ToUpper();
            _taxTextView = FindViewById<TextView>(Resource.Id.CartScreenTaxTextView);

            _totalTitleTextView = FindViewById<TextView>(Resource.Id.CartScreenTotalTitleTextView);
            _totalTitleTextView.Text = Lang.Get(LangKey.TOTAL).ToUpper();
            _totalTextView = FindViewById<TextView>(Resource.Id.CartScreenTotalTextView);
            _totalTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PriceColor));

            _checkoutButton = FindViewById<Button>(Resource.Id.CartScreenCheckoutButton);
            _checkoutButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));

            _couponCodeEditText = FindViewById<EditText>(Resource.Id.CartScreenCouponCodeEditText);
            _addCouponCodeButton = FindViewById<Button>(Resource.Id.CartScreenAddCouponCodeButton);
            _addCouponCodeButton.SetBackgroundColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PrimaryColor));
            _couponCodeLinearLayout = FindViewById<LinearLayout>(Resource.Id.CartScreenCouponCodeLinearLayout);
            // The applied-coupon row stays hidden until a loaded cart carries a coupon.
            _couponCodeLinearLayout.Visibility = ViewStates.Gone;
            _couponCodeInfoTextView = FindViewById<TextView>(Resource.Id.CartScreenCouponCodeInfoTextView);


            if (SessionService.Store.IsExternalCheckout)
            {
                _checkoutButton.Text = Lang.Get(LangKey.ORDER_CONFIRMATION).ToUpper();
            }
            else
            {
                _checkoutButton.Text = Lang.Get(LangKey.CONFIRM_CART_ACTION).ToUpper();
            }

            // The flow is chosen at tap time from the store setting. External checkout first asks
            // the server for checkout data. Otherwise a signed-in user (non-blank session token)
            // goes to address selection for the shipping address, and a signed-out user is sent to
            // the account landing screen.
            _checkoutButton.Click += (sender, e) =>
            {
                if (SessionService.Store.IsExternalCheckout)
                {
                    ExternalCheckout();
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
                    {
                        var intent = new Intent(this, typeof(AddressListScreen));
                        intent.PutExtra("selectForCheckout", true);
                        intent.PutExtra("isShippingAddress", true);
                        StartActivity(intent);
                    }
                    else
                    {
                        var intent = new Intent(this, typeof(AccountLandingScreen));
                        intent.AddFlags(ActivityFlags.NewTask);
                        StartActivity(intent);
                    }
                }
            };
            _addCouponCodeButton.Click += (sender, e) => {
                // A blank or whitespace-only code is rejected locally with a warning, and no
                // request is sent.
                if (string.IsNullOrWhiteSpace(_couponCodeEditText.Text))
                {
                    _messageDialog.Show(this, Lang.Get(LangKey.WARNING), 
                        string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.COUPON_CODE)), 
                        Lang.Get(LangKey.OK));
                    return;
                }

                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                // On success the cart is reloaded, which also shows the applied coupon in the
                // coupon row.
                _shopService.AddCouponToCart(SessionService.Store.ID, _couponCodeEditText.Text, 
                    HandleAddCouponToCartCompleted);
            };
        }

        private void LoadCart()
        {
            // Without a cart token there is no server cart to fetch. The empty state is shown
            // directly, and the shared cart text is updated with null.
            if (!string.IsNullOrWhiteSpace(_userService.CartToken))
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                _shopService.GetCart(SessionService.Store.ID, HandleGetCartCompleted);
            }
            else
            {
                Container.Resolve<CartService>().UpdateCartText(null);
                _emptyTextView.Visibility = ViewStates.Visible;
                _emptyImageView.Visibility = ViewStates.Visible;
                _mainLinearLayout.Visibility = ViewStates.Gone;
            }
        }

        private void ExternalCheckout()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));

            _shopService.ExternalCheckout(SessionService.Store.ID, HandleExternalCheckoutCompleted);
        }

        #region Handlers

        /// <summary>
        /// Completion handlers run their work through RunOnUiThread because they change views and
        /// dialogs. In all of them, success means the request completed, a body was parsed and its
        /// ErrorCode is 0. Anything else goes to the shop service's error display with the body,
        /// which may be null.
        /// </summary>
        private void HandleUpdateCartCompleted(RestResponse<CartResponse> response)
        {
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    LoadCart();
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        private void HandleRemoveFromCartCompleted(RestResponse<CartResponse> response)
        {
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // After a removal the full cart is fetched again, so the list and totals
                    // reflect the server's state.
                    LoadCart();
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        void HandleGetCartCompleted(RestResponse<BaseResponse<CartDTO>> response)
        {
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    CartLoaded(response.Data.Data);
                }
                else
                {
                    // A failed fetch falls back to the empty state before the error is shown, so
                    // earlier cart contents are not left on screen.
                    _emptyTextView.Visibility = ViewStates.Visible;
                    _emptyImageView.Visibility = ViewStates.Visible;
                    _mainLinearLayout.Visibility = ViewStates.Gone;

                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        void HandleAddCouponToCartCompleted(RestResponse<BaseResponse> response)
        {
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    LoadCart();
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        private void HandleExternalCheckoutCompleted(RestResponse<BaseResponse<ExternalCheckoutDTO>> response)
        {
            RunOnUiThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // The checkout data is passed to ExternalCheckoutScreen as JSON text in the
                    // externalCheckout extra. The screen is started for a result so that
                    // OnActivityResult can react to its outcome.
                    Intent intent = new Intent(this, typeof(ExternalCheckoutScreen));
                    intent.PutExtra("externalCheckout", _jsonHelper.SerializeObject(response.Data.Data));
                    StartActivityForResult(intent, (int)ActivityResultCode.ExternalCheckout);
                }
                else
                {
                    _shopService.ShowErrorMessage(this, response.Data);
                }
            });
        }

        #endregion

        private void CartLoaded(CartDTO cart)
        {
            _cart = cart;
            // The cart text is refreshed from CartItemCount on every load, including loads of an
            // empty cart.
            Container.Resolve<CartService>().UpdateCartText(cart.CartItemCount.ToString());
            // A cart with no items gets the same empty state as a missing cart.
            if (cart.Items.Count > 0)
            {
                _emptyTextView.Visibility = ViewStates.Gone;
                _emptyImageView.Visibility = ViewStates.Gone;
                _mainLinearLayout.Visibility = ViewStates.Visible;

                _subTotalTextView.Text = CurrencyHelper.GetFormatted(cart.SubTotal);
                _discountTextView.Text = CurrencyHelper.GetFormatted(cart.Discount);
                _taxTextView.Text = CurrencyHelper.GetFormatted(cart.Tax);
                _totalTextView.Text = CurrencyHelper.GetFormatted(cart.Total);

                if(cart.Coupon != null)
                {
                    _couponCodeLinearLayout.Visibility = ViewStates.Visible;
                    // The info line is the coupon code followed directly by a localized suffix.
                    // The code is also echoed into the entry field, so the field shows the coupon
                    // that is applied.
                    _couponCodeInfoTextView.Text = cart.Coupon.CouponCode + Lang.Get(LangKey.COUPON_CODE_ADD_TOTAL_AMOUNT);
                    _couponCodeEditText.Text = cart.Coupon.CouponCode;
                }
                else
                {
                    _couponCodeLinearLayout.Visibility = ViewStates.Gone;
                    _couponCodeInfoTextView.Text = "";
                    _couponCodeEditText.Text = "";
                }

                // A new adapter is created on every load and handed the new cart. This screen's
                // handler is subscribed to its row-button event, so quantity taps come back here.
                _cartAdapter = new CartAdapter(this, cart);
                _cartAdapter.TableRowButtonClicked += HandleTableRowButtonClicked;
                _cartListView.Adapter = _cartAdapter;
            }
            else
            {
                _emptyTextView.Visibility = ViewStates.Visible;
                _emptyImageView.Visibility = ViewStates.Visible;
                _mainLinearLayout.Visibility = ViewStates.Gone;
            }
        }

        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The item is read from _cart by the clicked position and captured before the dialog
            // opens, so the removal uses this item's ID.
            CartItemDTO cartItem = _cart.Items[e.Position];

            var builder = new AlertDialog.Builder(this);
            builder.SetTitle(Lang.Get(LangKey.ACTION));
            builder.SetItems(new string[] { Lang.Get(LangKey.DELETE), Lang.Get(LangKey.CANCEL) }, new EventHandler<DialogClickEventArgs>((d, innerE) =>
            {
                ((IDialogInterface)d).Dismiss();

                // Index 0 is Delete and index 1 is Cancel; only Delete sends a request, and Cancel
                // just dismisses the dialog.
                if (innerE.Which == 0)
                {
                    _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
                    _shopService.RemoveFromCart(SessionService.Store.ID, cartItem.ID, HandleRemoveFromCartCompleted);
                }
            }));
            builder.Create().Show();
        }

        private void HandleTableRowButtonClicked(object sender, int tag, object data)
        {
            CartItemDTO cartItem = (CartItemDTO)data;
            // Tag 1 comes from a cell's plus button and tag 2 from its minus button. Quantity is
            // kept between 1 and 20: a quantity of 20 ignores plus, a quantity of 1 ignores minus,
            // and a quantity of 5 sends 6 or 4. The new quantity is sent to the server and only
            // appears after the cart reloads.
            if (tag == 1 && cartItem.Quantity < 20)
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
                _shopService.UpdateCart(SessionService.Store.ID, cartItem.ID, cartItem.Quantity + 1, HandleUpdateCartCompleted);
            }
            else if (tag == 2 && cartItem.Quantity > 1)
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
                _shopService.UpdateCart(SessionService.Store.ID, cartItem.ID, cartItem.Quantity - 1, HandleUpdateCartCompleted);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            
            // The outcome is read from the result code the external checkout screen returned. On
            // success the cart token is cleared, so the next LoadCart shows the empty state, and
            // the user goes home. Otherwise a cancellation warning is shown and the cart is kept.
            if ((int)resultCode == (int)ActivityResultCode.ExternalCheckout)
            {
                if (data.GetBooleanExtra(ExternalCheckoutScreen.ExternalCheckoutExtraIsSuccessName, false))
                {
                    _userService.CartToken = null;
                    NavigateToHome();
                }
                else
                {
                    _messageDialog.Show(this, Lang.Get(LangKey.WARNING), 
                        Lang.Get(LangKey.EXTERNAL_CHECKOUT_CANCELLED), 
                        Lang.Get(LangKey.OK));
                }
            }
        }

        private void NavigateToHome()
        {
            Intent intent = new Intent(this, typeof(HomeScreen));
            // If the home screen is already in the back stack, ClearTop removes the screens above
            // it and brings it back to the top.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }

	/// <summary>
	/// Binds the items of one CartDTO to cart rows. It keeps one CartItemCell per inflated view and
	/// forwards row taps with the item at that position.
	/// </summary>
	public class CartAdapter : BaseAdapter
	{
		private Activity _activity;
		private CartDTO _cart;
		/// <summary>
		/// Maps each row view to the wrapper made for it. A recycled view gets its existing
		/// wrapper, with its button handlers, instead of a new one.
		/// </summary>
		private Dictionary<View, CartItemCell> _cells = new Dictionary<View, CartItemCell>();

		public CartAdapter(Activity activity, CartDTO cart) : base(activity)
		{
			_activity = activity;
			_cart = cart;
		}

		/// <summary>
		/// Rows are not exposed as Java objects; the screen reads items from its own cart by
		/// position.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return Convert.ToInt64(position);
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = _cart.Items[position];
			// A recycled convertView is reused when present, together with the CartItemCell
			// wrapper made for it.
			var view = convertView ?? 
				_activity.LayoutInflater.Inflate(Resource.Layout.cart_item_cell, parent, false);
			CartItemCell cell;
			if (!_cells.TryGetValue(view, out cell))
			{
				// Each new wrapper is given this adapter so its plus and minus buttons can report
				// taps through it.
				cell = new CartItemCell(view) { Adapter = this };
				_cells[view] = cell;
			}
			cell.UpdateData(item);
			return cell.View;
		}

		public override int Count
		{ 
			get
			{ 
				return _cart.Items.Count;
			}
		}

		public override void RowButtonClick(int position)
		{
			base.RowButtonClick(position);

			CartItemDTO cartItem = _cart.Items[position];
			OnTableRowSelected(position, cartItem);
		}
	}

	/// <summary>
	/// Wraps one cart row view. It fills the row from a CartItemDTO and reports its plus and minus
	/// buttons as tags 1 and 2 through the owning adapter.
	/// </summary>
	public class CartItemCell 
	{
		// Local variables
        private ISessionService _sessionService;
		private CartItemDTO _cartItem;

		// Subviews
		private ImageView _mainImageView;
		private TextView _nameTextView;
		private TextView _optionTextView;
		private TextView _priceTextView;
		private TextView _quantityTextView;
		private Button _plusButton;
		private Button _minusButton;

        public ISessionService SessionService
        {
            get
            {
                // The session service is resolved on first use and then cached; the constructor
                // already needs it for the theme's price color.
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }
                return _sessionService;
            }
        }

		public CartAdapter Adapter { get; set; }
		public View View { get; set; }

		public CartItemCell(View view)
		{
			this.View = view;

			this._mainImageView = View.FindViewById<ImageView>(Resource.Id.CartItemCellMainImageView);
			this._nameTextView = View.FindViewById<TextView>(Resource.Id.CartItemCellNameTextView);
			this._optionTextView = View.FindViewById<TextView>(Resource.Id.CartItemCellOptionTextView);
			this._priceTextView = View.FindViewById<TextView>(Resource.Id.CartItemCellPriceTextView);
            this._priceTextView.SetTextColor(ColorHelper.ConvertToColor(SessionService.Store.Theme.PriceColor));
			this._quantityTextView = View.FindViewById<TextView>(Resource.Id.CartItemCellQuantityTextView);
			this._plusButton = View.FindViewById<Button>(Resource.Id.CartItemCellPlusButton);
			this._minusButton = View.FindViewById<Button>(Resource.Id.CartItemCellMinusButton);
		}

		public void UpdateData(CartItemDTO cartItem)
		{
			this._cartItem = cartItem;

            if (cartItem.Image != null)
            {
                // Only items with an image load one; otherwise the image view is cleared below.
                Square.Picasso.Picasso.With(View.Context).Load(cartItem.Image.SmallUrl).Into(_mainImageView);
            }
            else
            {
                // Cancelling the pending load stops an image requested for an earlier item from
                // landing in a recycled view whose item has no image.
                Square.Picasso.Picasso.With(View.Context).CancelRequest(_mainImageView);
                _mainImageView.SetImageDrawable(null);
            }

			this._nameTextView.Text = cartItem.Name;
			this._priceTextView.Text = CurrencyHelper.GetFormatted(cartItem.Price);
			this._quantityTextView.Text = cartItem.Quantity.ToString();

            // Option values are joined with " / " separators, and then the last three characters
            // (the trailing separator) are removed. For example, values Red and L build "Red / L /
            // " and then "Red / L".
            if (cartItem.Options != null && cartItem.Options.Count > 0)
            {
                this._optionTextView.Visibility = ViewStates.Visible;
                this._optionTextView.Text = "";
                foreach (var option in cartItem.Options)
                {
                    this._optionTextView.Text += (option.OptionValue + " / ");
                }
                this._optionTextView.Text = _optionTextView.Text.Remove(_optionTextView.Text.Length - 3, 3);
            } 
            else
            {
                // Invisible rather than Gone keeps the option line's space, so rows with and
                // without options take the same height.
                this._optionTextView.Visibility = ViewStates.Invisible;
            }

			// Handlers are removed before being added, so a reused cell keeps one of each.
			this._plusButton.Click -= HandlePlusButtonClick;
			this._minusButton.Click -= HandleMinusButtonClick;
			this._plusButton.Click += HandlePlusButtonClick;
			this._minusButton.Click += HandleMinusButtonClick;
		}

		void HandlePlusButtonClick(object sender, EventArgs e)
		{
			// CartScreen reads tag 1 as a request to raise the quantity. The item sent is the one
			// last bound to this view, so a recycled row acts on its current item.
			Adapter.OnTableRowButtonClicked(1, this._cartItem);
		}

		void HandleMinusButtonClick(object sender, EventArgs e)
		{
			// CartScreen reads tag 2 as a request to lower the quantity of the item last bound to
			// this view.
			Adapter.OnTableRowButtonClicked(2, this._cartItem);
		}
	}
}
