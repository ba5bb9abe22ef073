/*
 * A checkout step page that loads a store's extra delivery options for the chosen addresses and
 * shipping method, then asks for a shipping date, a time slot and an optional gift note before
 * placing the order. When the page appears, it fetches the options once; the completion callback
 * stores them and shows the matching input frames. The picker handlers keep the day, month, year
 * and time fields in step with the user's choices. Tapping the payment frame validates those
 * fields, captures the gift note, and sends everything to the checkout call, whose callback passes
 * a successful response on.
 */
using System;
using QuavoRo.Network;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.DTO;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalDeliveryInfoPage : ContentPage
    {
        /// <summary>
        /// Services and dialogs are supplied by the caller through the constructor and are never
        /// replaced afterwards.
        /// </summary>
        private readonly ISessionService _sessionService;
        private readonly IUserService _userService;
        private readonly ShopService _shopService;
        private readonly IWaitingDialog _waitingDialog;
        private readonly IMessageDialog _messageDialog;

        /// <summary>
        /// These public fields hold the values sent with the checkout call; the picker handlers and
        /// validation fill them in.
        /// </summary>
        public string _shippingAddressID;
        public string _billingAddressID;
        public string _shippingMethodID;
        public AdditionalDeliveryInfoDTO _additionalDeliveryInfo;
        public string _shippingiDateDay;
        public string _shippingDateMonth;
        public string _shippingDateYear;
        public string _shippingTime;
        public string _giftNote;

        private CheckoutResultDTO _checkoutResult;

        public AdditionalDeliveryInfoPage(ISessionService sessionService, IUserService userService, ShopService shopService, IWaitingDialog waitingDialog, IMessageDialog messageDialog, string shippingAddressID, string billingAddressID, string shippingMethodID)
        {
            InitializeComponent();

            _sessionService = sessionService;
            _userService = userService;
            _shopService = shopService;
            _waitingDialog = waitingDialog;
            _messageDialog = messageDialog;

            _shippingAddressID = shippingAddressID;
            _billingAddressID = billingAddressID;
            _shippingMethodID = shippingMethodID;

            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            ContentMainLayout.Children.Insert(0, new TitleView(Lang.Get(LangKey.ADDITIONAL_DELIVERY_INFOS), _sessionService.Store.Theme.HeaderBackgroundColor, _sessionService.Store.Theme.HeaderTextColor));

            // The date parts start at today's UTC date, so they are already set even if the user
            // never opens a date picker; the shipping time starts null and must be picked.
            SelectedDayPickerTitle.Text = DateTime.UtcNow.Date.Day.ToString();
            _shippingiDateDay = DateTime.UtcNow.Date.Day.ToString();
            SelectedMonthPickerTitle.Text = DateTime.UtcNow.Date.Month.ToString();
            _shippingDateMonth = DateTime.UtcNow.Date.Month.ToString();
            SelectedYearPickerTitle.Text = DateTime.UtcNow.Date.Year.ToString();
            _shippingDateYear = DateTime.UtcNow.Date.Year.ToString();

            SelectedShippingTimePickerTitle.Text = Lang.Get(LangKey.SHIPPING_TIME);

            GiftNoteEditor.Placeholder = Lang.Get(LangKey.GIFT_NOTE);

            PaymentPageFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            PaymentPageLabel.Text = Lang.Get(LangKey.GO_TO_PAYMENT);

            // Handlers are attached once here because the constructor calls this method only once.
            DayPicker.SelectedIndexChanged += DayPicker_SelectedIndexChanged;
            MonthPicker.SelectedIndexChanged += MonthPicker_SelectedIndexChanged;
            YearPicker.SelectedIndexChanged += YearPicker_SelectedIndexChanged;
            ShippingTimePicker.SelectedIndexChanged += ShippingTimePicker_SelectedIndexChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The null check means a later return to this page, once the info has loaded, does not
            // fetch or show the loading dialog again.
            if (_additionalDeliveryInfo == null)
            {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

                // The waiting dialog stays open until the callback hides it on the main thread.
                _shopService.GetAdditionalDeliveryInfo(_sessionService.Store.ID, _shippingAddressID, _billingAddressID, _shippingMethodID, HandleGetAdditionalDeliveryInfoCompleted);
            }
        }

        public void HandleGetAdditionalDeliveryInfoCompleted(RestResponse<BaseResponse<AdditionalDeliveryInfoDTO>> response)
        {
            // Marshalling to the main thread keeps the dialog and control updates on the UI
            // thread, whichever thread the callback arrives on.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs a completed request, a body, and ErrorCode 0; any other result
                // shows the service's error message and leaves the info null.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    _additionalDeliveryInfo = response.Data.Data;

                    DisplayFields();
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        private void Checkout()
        {
            _waitingDialog.Show(this, Lang.Get(LangKey.PROCESSING));

            // The null arguments fill checkout parameters this page does not collect; the date
            // parts and time come from the picker state, and the gift note comes from the last
            // validation.
            _shopService.Checkout(_sessionService.Store.ID, null, _shippingAddressID, _billingAddressID, _shippingMethodID, null, null, null, null, null, null, _shippingiDateDay, _shippingDateMonth, _shippingDateYear, _shippingTime, _giftNote, HandleCheckoutCompleted);
        }

        private void HandleCheckoutCompleted(RestResponse<BaseResponse<CheckoutResultDTO>> response)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // The order goes on to its payment page.
                    OnCheckoutResponse(response);
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }

        /// <summary>
        /// Focusing the picker opens its selection list, so a tap on the surrounding area acts like
        /// a tap on the picker.
        /// </summary>
        public void OnDayPickerTabbed(object sender, EventArgs e)
        {
            DayPicker.Focus();
        }

        private void DayPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;

            // SelectedIndex -1 means no item is selected, so the field is cleared and validation
            // will ask for it; the title label keeps its previous text.
            if (picker.SelectedIndex == -1)
            {
                _shippingiDateDay = null;
            }
            else
            {
                // The item's text is stored as is; validation parses it later as a number.
                _shippingiDateDay = picker.SelectedItem.ToString();

                SelectedDayPickerTitle.Text = picker.SelectedItem.ToString();
            }
        }

        private void MonthPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;

            if (picker.SelectedIndex == -1)
            {
                _shippingDateMonth = null;
            }
            else
            {
                _shippingDateMonth = picker.SelectedItem.ToString();

                SelectedMonthPickerTitle.Text = picker.SelectedItem.ToString();
            }
        }

        private void YearPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;

            if (picker.SelectedIndex == -1)
            {
                _shippingDateYear = null;
            }
            else
            {
                _shippingDateYear = picker.SelectedItem.ToString();

                SelectedYearPickerTitle.Text = picker.SelectedItem.ToString();
            }
        }

        private void ShippingTimePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;

            if (picker.SelectedIndex == -1)
            {
                _shippingTime = null;
            }
            else
            {
                _shippingTime = picker.SelectedItem.ToString();

                SelectedShippingTimePickerTitle.Text = picker.SelectedItem.ToString();
            }
        }

        public void OnMonthPickerTabbed(object sender, EventArgs e)
        {
            MonthPicker.Focus();
        }

        public void OnYearPickerTabbed(object sender, EventArgs e)
        {
            YearPicker.Focus();
        }

        public void OnShippingTimePickerTabbed(object sender, EventArgs e)
        {
            ShippingTimePicker.Focus();
        }


        /// <summary>
        /// Each optional frame is shown only if the loaded info turns it on, and the payment button
        /// is revealed only after the info has arrived.
        /// </summary>
        public void DisplayFields()
        {
            if (_additionalDeliveryInfo.UseAdditionalDeliveryInfo)
            {
                DeliveryTimeFrame.IsVisible = true;

                SelectShippingDateLabel.Text = Lang.Get(LangKey.SELECT_SHIPPING_DATE);

                DayPicker.Title = Lang.Get(LangKey.DAY);
                // Each picker's items come straight from the loaded info, so the choices the user
                // sees are the server's lists.
                DayPicker.ItemsSource = _additionalDeliveryInfo.ShippingDays;

                MonthPicker.Title = Lang.Get(LangKey.MONTH);
                MonthPicker.ItemsSource = _additionalDeliveryInfo.ShipppingMonts;

                YearPicker.Title = Lang.Get(LangKey.YEAR);
                YearPicker.ItemsSource = _additionalDeliveryInfo.ShippingYears;

                ShippingTimePicker.Title = Lang.Get(LangKey.SHIPPING_TIME);
                ShippingTimePicker.ItemsSource = _additionalDeliveryInfo.ShippingTimes;
            }

            if (_additionalDeliveryInfo.UseOrderGiftNote)
            {
                GiftNoteFrame.IsVisible = true;
            }

            PaymentPageLayout.IsVisible = true;
        }

        public void OnPaymentPageFrameTapped(object sender, EventArgs e)
        {
            // Validation runs first because it also records the gift note that the checkout call
            // sends.
            if (FieldsAreValid())
            {
                Checkout();
            }
        }

        protected bool FieldsAreValid()
        {
            // When extra delivery info is off, every date and time check is skipped and only the
            // gift note is captured.
            if (_additionalDeliveryInfo.UseAdditionalDeliveryInfo)
            {
                // The required checks run in order day, month, year, time, and each stops at the
                // first empty field with its own warning.
                if (string.IsNullOrWhiteSpace(_shippingiDateDay))
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.DAY)), Lang.Get(LangKey.OK));

                    return false;
                }

                if (string.IsNullOrWhiteSpace(_shippingDateMonth))
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.MONTH)), Lang.Get(LangKey.OK));

                    return false;
                }

                if (string.IsNullOrWhiteSpace(_shippingDateYear))
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.YEAR)), Lang.Get(LangKey.OK));

                    return false;
                }

                if (string.IsNullOrWhiteSpace(_shippingTime))
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.SHIPPING_TIME)), Lang.Get(LangKey.OK));

                    return false;
                }

                // The picked day, month and year must each be numeric text, or int.Parse throws. A
                // day past the end of the picked month is rejected before the date is built.
                if (int.Parse(_shippingiDateDay) > DateTime.DaysInMonth(int.Parse(_shippingDateYear), int.Parse(_shippingDateMonth)))
                {
                    // An impossible day, such as 31 in month 4, reuses the "field is required"
                    // message for the day.
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), string.Format(Lang.Get(LangKey.FIELD_IS_REQUIRED_FORMAT), Lang.Get(LangKey.DAY)), Lang.Get(LangKey.OK));

                    return false;
                }

                // The DaysInMonth check above means the day is in range here; a month outside 1 to
                // 12 would already have thrown in that check.
                DateTime date = new DateTime(int.Parse(_shippingDateYear), int.Parse(_shippingDateMonth), int.Parse(_shippingiDateDay));

                // The slot's last five characters are read as HH:MM. For a slot ending in "12:30",
                // hours come from positions 0-1 (12) and minutes from positions 3-4 (30), which
                // gives 12:30:00. A shorter or non-numeric ending throws.
                string shippingTimeRight = _shippingTime.Substring(_shippingTime.Length - 5);
                TimeSpan shippingTimeDate = new TimeSpan(Convert.ToInt32(shippingTimeRight.Substring(0, 2)), Convert.ToInt32(shippingTimeRight.Substring(3, 2)), 0);

                // This compares the device's local time of day with the parsed time; the result
                // matters only when the picked date is today.
                bool validShippingTime = DateTime.Now.TimeOfDay < shippingTimeDate;

                // Dates before today's UTC date are rejected.
                if (date.Date < DateTime.UtcNow.Date)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.WARNING_PAST_SHIPPING_DATE), Lang.Get(LangKey.OK));

                    return false;
                }

                // For today's date, the parsed time must still be ahead of the current time; for
                // example, a slot ending in "12:30" fails at 13:00.
                if (date.Date == DateTime.UtcNow.Date && !validShippingTime)
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.SHIPPING_TIME_WARNING), Lang.Get(LangKey.OK));

                    return false;
                }
            }

            // The editor text is read even when the gift note frame is hidden, and it can be null
            // if nothing was typed.
            _giftNote = GiftNoteEditor.Text;

            return true;
        }
    }
}
