/*
 * Shows the shopper's cart for the current store and lets them remove items, apply a coupon code
 * and go on to checkout. Each action follows the same path: show the waiting dialog, call a
 * ShopService method with a callback, then in that callback hide the dialog on the main thread and
 * either report the error or reload the cart. LoadCart fetches the cart and CartLoaded fills the
 * list, the totals and the coupon area, switching between the empty layout and the main layout.
 * Theme colours and localized texts are applied once, at construction.
 */
using QuavoRo.Behaviors;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using System.Collections.Generic;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CartPage : LazyLoadedContentPage
	{
        private IMessageDialog _messageDialog;
        private IWaitingDialog _waitingDialog;
        private ShopService _shopService;
        private IUserService _userService;
        private ISessionService _sessionService;
        /// <summary>
        /// Most recent cart passed to CartLoaded; its Items list is what the ListView is bound to.
        /// </summary>
        private CartDTO _cart;
        /// <summary>
        /// When true, the page loads its cart only while it is the active tab; when false, it loads
        /// on every OnAppearing.
        /// </summary>
        private bool _isTabbedRoot;

        /// <summary>
        /// Marks this as the constructor Unity calls when it resolves the page.
        /// </summary>
        [InjectionConstructor]
        public CartPage (
            ISessionService sessionService,
            ShopService shopService,
            IUserService userService,
            IMessageDialog messageDialog,
            IWaitingDialog waitingDialog,
            bool isTabbedRoot)
		{
			InitializeComponent ();
            _sessionService = sessionService;
            _shopService = shopService;
            _userService = userService;
            _messageDialog = messageDialog;
            _waitingDialog = waitingDialog;
            _isTabbedRoot = isTabbedRoot;
			// Runs after InitializeComponent because it sets properties on the named controls the
			// XAML creates.
			ViewDidLoad();
		}

        public void ViewDidLoad()
        {
            IsActiveChanged += CartPage_IsActiveChanged;
            EmptyCartLabel.Text = Lang.Get(LangKey.CART_IS_EMPTY);
            StartShoppingFrame.BackgroundColor = Color.FromHex(this._sessionService.Store.Theme.PrimaryColor);
            StartShoppingLabel.Text = Lang.Get(LangKey.START_SHOPPING);

            // Each key string in this map is replaced with the store's primary colour, so the
            // coupon image takes on the theme.
            CouponCodeImage.ReplaceStringMap = new Dictionary<string, string>
            {
                    { "000000", _sessionService.Store.Theme.PrimaryColor },
            };

            CouponCodeAddLabel.Text = Lang.Get(LangKey.ADD);
            CouponCodeAddLabel.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            TotalLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PriceColor);
            SubTotalTitleLabel.Text = Lang.Get(LangKey.SUBTOTAL);
            DiscountTitleLabel.Text = Lang.Get(LangKey.DISCOUNT);
            TaxTitleLabel.Text = Lang.Get(LangKey.TAX);
            TotalTitleLabel.Text = Lang.Get(LangKey.TOTAL);

            InitializeViewControls();
        }

        private void CartPage_IsActiveChanged(object sender, EventArgs e)
        {
            // Only a change to active triggers a reload; becoming inactive does nothing.
            if (IsActive)
            {
                OnAppearing();
            }
        }

        private void InitializeViewControls()
        {
            this.Title = Lang.Get(LangKey.MY_CART);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            this.BackgroundColor = Color.FromHex(this._sessionService.Store.Theme.BackgroundColor);

            // Both layouts start hidden until LoadCart or CartLoaded decides which one to show, so
            // neither flashes before the data arrives.
            EmptyCartLayout.IsVisible = false;
            MainCartLayout.IsVisible = false;

            CartMainListView.ItemSelected += CartMainListView_ItemSelected;
            ComplateOrderFrame.BackgroundColor = Color.FromHex(this._sessionService.Store.Theme.PrimaryColor);
            ApproveOrderButton.BackgroundColor = Color.FromHex(this._sessionService.Store.Theme.PrimaryColor);
            ApproveOrderButton.Text = Lang.Get(LangKey.CONFIRM_CART_ACTION);
            ApproveOrderButton.Clicked += delegate
            {
                ContinueToCheckout(ApproveOrderButton, EventArgs.Empty);
            };
        }

        void CartMainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end of this handler raises ItemSelected again with a
            // null item; this return stops that second call from doing anything.
            if (e.SelectedItem == null)
            {
                return;
            }

            CartItemDTO cartItem = (CartItemDTO)e.SelectedItem;
            // Only the confirm action does work: it removes the item by store ID and item ID, and
            // the completion handler reloads the cart. Cancel passes null, so nothing runs.
            _messageDialog.Confirm(Lang.Get(LangKey.ACTION),
                   Lang.Get(LangKey.DELETE_FROM_CART),
                   Lang.Get(LangKey.DELETE),
                   Lang.Get(LangKey.CANCEL),
                   () => { //Yes
                       _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));
                       _shopService.RemoveFromCart(_sessionService.Store.ID, cartItem.ID, HandleRemoveFromCartCompleted);
                   },
                   null);
            
            ((ListView)sender).SelectedItem = null;
        }

        public void OnStartShoppingFrameTapped(System.Object sender, System.EventArgs e)
        {
            // Switches the main tabbed page to its first child tab.
            MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[0];
        }

        public void OnApplyCouponCodeTapped(System.Object sender, System.EventArgs e)
        {
            // Empty or whitespace-only input shows a required-field warning and sends no request.
            // Any other text is sent exactly as typed, without trimming.
            if (String.IsNullOrWhiteSpace(CouponCodeEntry.Text))
            {
                _messageDialog.Show(Lang.Get(LangKey.WARNING), String.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.COUPON_CODE)), Lang.Get(LangKey.OK));
            }
            else
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                _shopService.AddCouponToCart(_sessionService.Store.ID, CouponCodeEntry.Text, HandleAddCouponToCartCompleted);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // In a tabbed root this skips the load while the tab is inactive;
            // CartPage_IsActiveChanged calls OnAppearing again once the tab becomes active.
            if (this.IsActive || _isTabbedRoot == false)
            {
                LoadCart();
            }
        }

        public void LoadCart()
        {
            // Without a cart token no request is made: the cart badge is cleared and the empty
            // layout is shown.
            if (String.IsNullOrWhiteSpace(_userService.CartToken))
            {
                base.Container.Resolve<CartService>().UpdateCartText(null);
                MainCartLayout.IsVisible = false;
                EmptyCartLayout.IsVisible = true;
            }
            else
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
                _shopService.GetCart(_sessionService.Store.ID, HandleGetCartCompleted);
            }
        }

        private void HandleUpdateCartCompleted(RestResponse<CartResponse> response)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed
                                && response.Data != null
                                && response.Data.ErrorCode == 0)
                {
                    LoadCart();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        private void HandleRemoveFromCartCompleted(RestResponse<CartResponse> response)
        {
            // Callbacks may arrive off the UI thread, so all dialog and view work is marshalled to
            // the main thread. The waiting dialog is hidden first, whatever the outcome.
            Device.InvokeOnMainThreadAsync(() =>
            {
                _waitingDialog.Hide();

                // Success needs all three: a completed transport, a body that is not null, and
                // ErrorCode 0. Anything else goes to ShowErrorMessage.
                if (response.ResponseStatus == RestResponseStatus.Completed
                                && response.Data != null
                                && response.Data.ErrorCode == 0)
                {
                    LoadCart();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        private void HandleGetCartCompleted(RestResponse<BaseResponse<CartDTO>> response)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                _waitingDialog.Hide();

                // Same success test as the other handlers. On failure the page also resets the
                // badge and shows the empty layout, so an earlier cart is not left on screen.
                if (response.ResponseStatus == RestResponseStatus.Completed
                                && response.Data != null
                                && response.Data.ErrorCode == 0)
                {
                    this.CartLoaded(response.Data.Data);
                }
                else
                {
                    base.Container.Resolve<CartService>().UpdateCartText(null);
                    EmptyCartLayout.IsVisible = true;
                    MainCartLayout.IsVisible = false;
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        /// <summary>
        /// Expects cart.Items to be non-null. The badge gets the item count as text, for example
        /// "2"; an empty cart gets "0", not the null used when there is no token.
        /// </summary>
        public void CartLoaded(CartDTO cart)
        {
            this._cart = cart;
            base.Container.Resolve<CartService>().UpdateCartText(cart.Items.Count.ToString());

            if (cart.Items.Count > 0)
            {
                EmptyCartLayout.IsVisible = false;
                MainCartLayout.IsVisible = true;

                // Clearing ItemsSource before rebinding makes the ListView refresh even when the
                // same list is assigned again. Each item is given a reference back to this page
                // before it is bound.
                CartMainListView.ItemsSource = null;
                _cart.Items.ForEach(x =>
                {
                    x.ParentCartPage = this;
                });

                // The list height is fixed from the item count so the whole list lays out at full
                // size; for example, 3 items give 3 × 120 = 360.
                const int LIST_ITEM_SIZE = 120;
                this.CartMainListView.HeightRequest = _cart.Items.Count * LIST_ITEM_SIZE;
                CartMainListView.ItemsSource = _cart.Items;

                SubTotalLabel.Text = CurrencyHelper.GetFormatted(_cart.SubTotal);
                DiscountLabel.Text = CurrencyHelper.GetFormatted(_cart.Discount);
                TaxLabel.Text = CurrencyHelper.GetFormatted(_cart.Tax);
                TotalLabel.Text = CurrencyHelper.GetFormatted(_cart.Total);

                // With a coupon, its code is followed by a localized suffix in the info label and
                // is put back into the entry. Without one, the entry and label are cleared and the
                // placeholder is restored.
                if (cart.Coupon != null)
                {
                    CouponCodeInfoLayout.IsVisible = true;
                    CouponCodeInfoLabel.Text = cart.Coupon.CouponCode + Lang.Get(LangKey.COUPON_CODE_ADD_TOTAL_AMOUNT);
                    CouponCodeEntry.Text = cart.Coupon.CouponCode;
                }
                else
                {
                    CouponCodeInfoLayout.IsVisible = false;
                    CouponCodeEntry.Placeholder = Lang.Get(LangKey.COUPON_CODE);
                    CouponCodeInfoLabel.Text = "";
                    CouponCodeEntry.Text = "";
                }
            }
            else
            {
                EmptyCartLayout.IsVisible = true;
                MainCartLayout.IsVisible = false;
            }
        }

        private void HandleAddCouponToCartCompleted(RestResponse<BaseResponse> response)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed
                                && response.Data != null
                                && response.Data.ErrorCode == 0)
                {
                    // A successful coupon request does not return the cart, so the cart is fetched
                    // again to show the new totals and coupon info.
                    LoadCart();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }
    }
}
