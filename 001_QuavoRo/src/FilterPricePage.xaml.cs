/*
 * Lets the user set a minimum and maximum price for one shop filter and passes the result back to
 * whoever opened the page. The constructor unpacks a JSON filter and its nested price JSON.
 * ViewDidLoad then themes the header, and InitializeViewControls fills the entries. Apply, clean
 * and back all write into the shared _filterPriceValue and _priceFilter. Apply and back then raise
 * PriceFilterApplied with the whole filter re-serialized as JSON and pop the page.
 */
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPricePage : ContentPage
    {
        IWaitingDialog _waitingDialog;
        IJsonHelper _jsonHelper;
        IMessageDialog _messageDialog;
        ISessionService _sessionService;
        ShopService _shopService;
        string _priceFilterJson;
        /// <summary>
        /// This is the object sent back to subscribers, and its Value is rewritten as JSON each
        /// time the price pair changes.
        /// </summary>
        FilterDTO _priceFilter;
        /// <summary>
        /// Holds the entry values between actions; ApplyFilter and OnCleanLayoutTabbed change it
        /// and then serialize it into _priceFilter.Value.
        /// </summary>
        FilterPriceValueDTO _filterPriceValue;

        public FilterPricePage(IWaitingDialog waitingDialog, IJsonHelper jsonHelper, IMessageDialog messageDialog, ISessionService sessionService, ShopService shopService, string pricefilterJson)
        {
            InitializeComponent();
            _waitingDialog = waitingDialog;
            _jsonHelper = jsonHelper;
            _messageDialog = messageDialog;
            _sessionService = sessionService;
            _shopService = shopService;
            _priceFilterJson = pricefilterJson;

            if (!string.IsNullOrWhiteSpace(_priceFilterJson))
            {
                _priceFilter = _jsonHelper.DeserializeObject<FilterDTO>(_priceFilterJson);
            }//end if

            // Value holds a nested JSON string of min/max prices; when it is blank
            // _filterPriceValue starts out empty.
            if (!string.IsNullOrWhiteSpace(_priceFilter.Value))
            {
                _filterPriceValue = _jsonHelper.DeserializeObject<FilterPriceValueDTO>(_priceFilter.Value);
            }
            else
            {
                _filterPriceValue = new FilterPriceValueDTO();
            }//end if

            // Runs last so that the deserialized filter and price values exist before the controls
            // are themed and filled.
            ViewDidLoad();
        }//end constructor

        /// <summary>
        /// Subscribers get the page as sender and the full FilterDTO serialized to a JSON string,
        /// whose Value carries the min/max pair and the SendFilter flag.
        /// </summary>
        public event PriceFilterAppliedEventHandler PriceFilterApplied;

        public void ViewDidLoad()
        {
            this.Title = _priceFilter.Name.ToUpper(Thread.CurrentThread.CurrentCulture);

            this.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

            FilterHeaderLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.HeaderBackgroundColor);

            // Recolors the SVG by mapping the color string 000000 to the theme's header text
            // color; it is set before Source so the map is in place when the image loads.
            PreviousPageButton.ReplaceStringMap = new Dictionary<string, string>() { { "000000", _sessionService.Store.Theme.HeaderTextColor } };
            PreviousPageButton.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("previous_page_button.svg"));

            FilterPageTitleLabel.Text = _priceFilter.Name.ToUpper(Thread.CurrentThread.CurrentCulture);
            FilterPageTitleLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.HeaderTextColor);

            CleanFilterLabel.Text = Lang.Get(LangKey.CLEAN);
            CleanFilterLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.HeaderTextColor);

            InitializeViewControls();
        }//end method

        public void InitializeViewControls()
        {
            MinPriceEntry.Placeholder = Lang.Get(LangKey.MIN_PRICE);
            // Only non-blank stored values are copied, so an empty filter leaves the placeholders
            // visible.
            if (!string.IsNullOrWhiteSpace(_filterPriceValue.MinValue))
            {
                MinPriceEntry.Text = _filterPriceValue.MinValue;
            }//end if

            MaxPriceEntry.Placeholder = Lang.Get(LangKey.MAX_PRICE);
            if (!string.IsNullOrWhiteSpace(_filterPriceValue.MaxValue))
            {
                MaxPriceEntry.Text = _filterPriceValue.MaxValue;
            }//end if

            ApplyFrame.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            ApplyFilterLabel.Text = Lang.Get(LangKey.APPLY);
        }//end method

        public void OnApplyButtonTabbed(object sender, EventArgs e)
        {
            ApplyFilter();
        }//end method

        private void ApplyFilter()
        {
            // There are three cases, based on which entries hold text. If neither does, the filter
            // is cleared with SendFilter false. If both do, they must pass ComparePrice. If
            // exactly one does, it is sent without a check. Whitespace counts as text here because
            // IsNullOrEmpty is used.
            if (string.IsNullOrEmpty(MinPriceEntry.Text) && string.IsNullOrEmpty(MaxPriceEntry.Text))
            {
                _filterPriceValue.MinValue = MinPriceEntry.Text;
                _filterPriceValue.MaxValue = MaxPriceEntry.Text;
                _filterPriceValue.SendFilter = false;

                _priceFilter.Value = _jsonHelper.SerializeObject(_filterPriceValue);

                PriceFilterApplied?.Invoke(this, _jsonHelper.SerializeObject(_priceFilter));
                Navigation.PopAsync();
            }
            else if (!string.IsNullOrEmpty(MinPriceEntry.Text) && !string.IsNullOrEmpty(MaxPriceEntry.Text))
            {
                // Max must be strictly above min, so 10 and 10, or 20 and 5, show the warning; the
                // page stays open and nothing is sent.
                if (ComparePrice())
                {
                    _filterPriceValue.MinValue = MinPriceEntry.Text;
                    _filterPriceValue.MaxValue = MaxPriceEntry.Text;
                    _filterPriceValue.SendFilter = true;

                    _priceFilter.Value = _jsonHelper.SerializeObject(_filterPriceValue);

                    PriceFilterApplied?.Invoke(this, _jsonHelper.SerializeObject(_priceFilter));

                    Navigation.PopAsync();
                }
                else
                {
                    _messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.INVALID_MIN_MAX_PRICE), Lang.Get(LangKey.OK));
                }//end if
            }
            else
            {
                // With one bound only, for example min "5" and max empty, MaxValue is stored as ""
                // with SendFilter true; the text given is not parsed here.
                _filterPriceValue.MinValue = MinPriceEntry.Text;
                _filterPriceValue.MaxValue = MaxPriceEntry.Text;
                _filterPriceValue.SendFilter = true;

                _priceFilter.Value = _jsonHelper.SerializeObject(_filterPriceValue);

                PriceFilterApplied?.Invoke(this, _jsonHelper.SerializeObject(_priceFilter));
                Navigation.PopAsync();
            }//end if
        }//end method

        /// <summary>
        /// Parses with the current culture, so "12,5" and "12.5" read differently by locale;
        /// non-numeric text such as "-" is treated as an invalid pair.
        /// </summary>
        private Boolean ComparePrice()
        {
            decimal _minPrice;
            decimal _maxPrice;
            if (!decimal.TryParse(MinPriceEntry.Text, out _minPrice) || !decimal.TryParse(MaxPriceEntry.Text, out _maxPrice))
            {
                return false;
            }

            // Equal prices fail this test and fall through to false.
            if (_maxPrice > _minPrice)
            {
                return true;
            }

            return false;
        }//end method

        public void OnPreviousPageTapped(object sender, EventArgs e)
        {
            // Sends the filter as it stands, including a Value cleared by OnCleanLayoutTabbed, but
            // not any text typed since the last apply or clean.
            PriceFilterApplied?.Invoke(this, _jsonHelper.SerializeObject(_priceFilter));
            Navigation.PopAsync();
        }//end method

        /// <summary>
        /// Resets the entries and the stored Value but raises no event and stays on the page; the
        /// cleared filter reaches subscribers only through apply or back.
        /// </summary>
        public void OnCleanLayoutTabbed(object sender, EventArgs e)
        {
            MinPriceEntry.Text = string.Empty;
            MaxPriceEntry.Text = string.Empty;

            _filterPriceValue.MinValue = MinPriceEntry.Text;
            _filterPriceValue.MaxValue = MaxPriceEntry.Text;
            _filterPriceValue.SendFilter = false;

            _priceFilter.Value = _jsonHelper.SerializeObject(_filterPriceValue);
        }
    }
}
