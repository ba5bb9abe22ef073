/*
 * Shows one cart item from its bound data and lets the user change that item's quantity through a
 * picker. When the binding context is set, the cell fills its image, name, option text, quantity
 * and price, then builds the picker's choices from the item's stock settings. Choosing a different
 * quantity shows a waiting dialog and asks the shop service to update the cart. The update's
 * callback returns to the UI thread, hides the dialog, and either reloads the parent cart page or
 * shows the service's error message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartItemViewCell : StackLayout
    {
        /// <summary>
        /// Taken from the bound item's ParentCartPage; after a successful quantity update it is
        /// told to reload the whole cart.
        /// </summary>
        public CartPage MainScreen { get; set; }

        private IMessageDialog _messageDialog;
        private IWaitingDialog _waitingDialog;
        private ShopService _shopService;
        private IUserService _userService;
        private ISessionService _sessionService;

        /// <summary>
        /// Set each time a non-null binding context arrives; the picker handlers read its ID,
        /// Quantity and StockSetting.
        /// </summary>
        private CartItemDTO _cartItem;


        public CartItemViewCell()
        {
            InitializeComponent();

            // Services are resolved once, when the cell is constructed, and reused for every item
            // later bound to it.
            _messageDialog = Container.Resolve<IMessageDialog>();
            _waitingDialog = Container.Resolve<IWaitingDialog>();
            _shopService = Container.Resolve<ShopService>();
            _userService = Container.Resolve<IUserService>();
            _sessionService = Container.Resolve<ISessionService>();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // The cast throws if the binding context is anything other than a CartItemDTO.
                _cartItem = (CartItemDTO) BindingContext;

                MainScreen = (CartPage) _cartItem.ParentCartPage;
                
                // Set ViewCell Values.
                if (string.IsNullOrWhiteSpace(_cartItem.Image.Url))
                {
                    // With no image URL, a bundled default icon is shown faded to 0.2 opacity.
                    this.ProductImage.Source = ImageSource.FromResource(ImageResourcePath.GetImageResourcePath("default_image_icon.png"));    
                    this.ProductImage.Opacity = 0.2;
                }
                else
                {
                    this.ProductImage.Source = ImageSource.FromUri(new Uri(_cartItem.Image.Url));
                }

                NameLabel.Text = _cartItem.Name;
                OptionValueLabel.Text = GetOptionValue(_cartItem);
                QuantityLabel.Text = _cartItem.Quantity.ToString(CultureInfo.InvariantCulture);
                PriceLabel.Text = CurrencyHelper.GetFormatted(_cartItem.Price);
                // The price colour is parsed from the hex string in the current store's theme.
                PriceLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.PriceColor);

                InitializePickerItemSource();
                // The handler is attached only after the picker has been filled, so loading the
                // item source does not start an update.
                QuantityPicker.SelectedIndexChanged += CountPicker_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Joins the option values with " / " and drops the trailing separator, e.g. "Red" and "XL"
        /// give "Red / XL / " and then "Red / XL"; null or empty options give "".
        /// </summary>
        public string GetOptionValue(CartItemDTO cartItem)
        {
            string value = "";

            if (cartItem.Options != null && cartItem.Options.Count > 0)
            {
                foreach (ProductVariantOptionDTO option in cartItem.Options)
                {
                    value += $"{option.OptionValue} / ";
                }

                // Remove last " / " separator.
                value = value.Remove(value.Length - 3, 3);
            }
            
            return value;
        }

        //----------------------------------------------------------------------------------------------------
        // Quantity Label Tapped
        //----------------------------------------------------------------------------------------------------
        public void OnItemCountityLabelTapped(object sender, EventArgs e)
        {
            // Focusing the picker opens its selection list, so tapping the quantity label acts as
            // a way into the picker.
            this.QuantityPicker.Focus();
        }

        //----------------------------------------------------------------------------------------------------
        // Count Picker Selected Index Changed
        //----------------------------------------------------------------------------------------------------
        private void CountPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, which is also the state
            // HandleUpdateCartCompleted sets; that reset raises this event again and stops here.
            if (QuantityPicker.SelectedIndex != -1)
            {
                var selectedItem = QuantityPicker.SelectedItem;

                // A request is sent only when the chosen value differs from the current quantity,
                // e.g. quantity 2 with "2" picked does nothing.
                if (_cartItem.Quantity != Convert.ToDecimal(selectedItem, CultureInfo.InvariantCulture))
                {
                    _waitingDialog.Show(this.Parent.Parent, Lang.Get(LangKey.PROCESSING));

                    _shopService.UpdateCart(_sessionService.Store.ID, _cartItem.ID,
                        Convert.ToDecimal(selectedItem, CultureInfo.InvariantCulture), HandleUpdateCartCompleted);
                }
            }
        }

        //----------------------------------------------------------------------------------------------------
        // Handle Update Cart
        //----------------------------------------------------------------------------------------------------
        private void HandleUpdateCartCompleted(RestResponse<CartResponse> response)
        {
            // The UI changes are run on the main thread, since the update callback may arrive on
            // another thread.
            Device.InvokeOnMainThreadAsync(() =>
            {
                // Clearing the selection lets the same value be picked again later and still raise
                // the event.
                QuantityPicker.SelectedIndex = -1;

                _waitingDialog.Hide();

                // Success needs a completed response, a non-null body and an ErrorCode of 0; any
                // other case goes to the error message.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null &&
                    response.Data.ErrorCode == 0)
                {
                    MainScreen.LoadCart();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        //----------------------------------------------------------------------------------------------------
        // Initialize Picker Source
        //----------------------------------------------------------------------------------------------------
        public void InitializePickerItemSource()
        {
            List<string> Items = new List<string>();
            // Builds the choices from Min to Max inclusive in steps of Interval, e.g. Min 1, Max
            // 5, Interval 2 gives 1, 3 and 5.
            for (decimal i = _cartItem.StockSetting.Min; i <= _cartItem.StockSetting.Max; i = i + _cartItem.StockSetting.Interval)
            {
                Items.Add(i.ToString(CultureInfo.InvariantCulture));
            }

            switch (_cartItem.StockSetting.StockType)
            {
                case StockType.Piece:
                    QuantityPicker.Title = Lang.Get(LangKey.PIECE);


                    var pieceItemSource = new List<int>();
                    foreach (var item in Items)
                    {
                        // Piece counts are shown as integers; Convert.ToInt32 rounds a decimal to
                        // the nearest integer, with halves going to the even one.
                        pieceItemSource.Add(Convert.ToInt32(Convert.ToDecimal(item, CultureInfo.InvariantCulture)));
                    }

                    QuantityPicker.ItemsSource = pieceItemSource;
                    break;

                case StockType.kg:
                    QuantityPicker.Title = Lang.Get(LangKey.KG);
                    // Kilogram and gram choices stay as strings, so fractional steps are kept.
                    QuantityPicker.ItemsSource = Items;
                    break;

                case StockType.gram:
                    QuantityPicker.Title = Lang.Get(LangKey.GRAM);
                    QuantityPicker.ItemsSource = Items;
                    break;

                default:
                    // Any other stock type is treated like pieces.
                    QuantityPicker.Title = Lang.Get(LangKey.PIECE);


                    var defaultItemSource = new List<int>();
                    foreach (var item in Items)
                    {
                        defaultItemSource.Add(Convert.ToInt32(Convert.ToDecimal(item, CultureInfo.InvariantCulture)));
                    }

                    QuantityPicker.ItemsSource = defaultItemSource;
                    break;
            }
        }



    }
}
