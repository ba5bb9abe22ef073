/*
 * A page that lets the user toggle the values of one filter. The filter arrives as JSON, and its
 * Value field holds a second JSON list of filter values. On appearing, that list is decoded,
 * sorted by name and shown. Each row tap flips one value's Selected flag, re-encodes the whole
 * list into the filter's Value and redraws the list. Applying and going back both raise
 * FilterValueListSelected with the filter serialized again, then pop the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterValueListPage : ContentPage
    {
        private readonly IWaitingDialog _waitingDialog;
        private readonly IJsonHelper _jsonHelper;
        private readonly ISessionService _sessionService;
        private readonly ShopService _shopService;
        private FilterDTO _filter;
        private List<FilterValueDTO> _filterValueList;
        private FilterDTO _selectedFilter;

        public event FilterValueListSelectedEventHandler FilterValueListSelected;

        public FilterValueListPage(IWaitingDialog waitingDialog,
            IJsonHelper jsonHelper,
            ISessionService sessionService,
            ShopService shopService,
            string selectedFilterJson)
        {
            InitializeComponent();

            _waitingDialog = waitingDialog;
            _jsonHelper = jsonHelper;
            _sessionService = sessionService;
            _shopService = shopService;

            // This must be set before ViewDidLoad runs, because ViewDidLoad reads
            // _selectedFilter.Name and copies the reference into _filter.
            _selectedFilter = _jsonHelper.DeserializeObject<FilterDTO>(selectedFilterJson);

            ViewDidLoad();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(!string.IsNullOrEmpty(_selectedFilter.Value))
            {
                // Row taps write the current flags back into this same Value, so appearing again
                // restores the user's selections rather than the values first passed in.
                _filterValueList = _jsonHelper.DeserializeObject<List<FilterValueDTO>>(_selectedFilter.Value);
                // Sorted by name with the default string comparer, so rows keep a stable order
                // across reloads.
                _filterValueList = _filterValueList.OrderBy(x => x.Name).ToList();
            }

            LoadList(_filterValueList);
        }

        public void ViewDidLoad()
        {
            // _filter aliases _selectedFilter from here on.
            _filter = _selectedFilter;
                        
            this.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            this.FilterHeaderLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.HeaderBackgroundColor);

            PreviousPageButton.ReplaceStringMap = new Dictionary<string, string> { { "000000", _sessionService.Store.Theme.HeaderTextColor } };
            PreviousPageButton.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("previous_page_button.svg"));

            FilterPageTitleLabel.Text = _selectedFilter.Name.ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture);
            FilterPageTitleLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.HeaderTextColor);

            CleanFilterLabel.Text = Lang.Get(LangKey.CLEAN);
            CleanFilterLabel.TextColor = Color.FromHex(_sessionService.Store.Theme.HeaderTextColor);

            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            // The handler is attached once, from the constructor path, so repeated appearances do
            // not stack extra handlers.
            FilterValueMainListView.ItemSelected += FilterValueMainListView_ItemSelected;

            ShowProductsLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);
            ApplyFilterLabel.Text = Lang.Get(LangKey.APPLY);
        }

        public void OnApplyFilterTabbed(object sender, EventArgs e)
        {
            FilterValueListSelected?.Invoke(this, _jsonHelper.SerializeObject(_filter));
            Navigation.PopAsync();
        }


        private void FilterValueMainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) { return; }

            FilterValueDTO filterValue = (FilterValueDTO)e.SelectedItem;

            // Flips the flag on the tapped row object.
            if(!filterValue.Selected) {
                filterValue.Selected = true;
            } else {
                filterValue.Selected = false;
            }

            // Looks up the list entry by Name, taking the first match, and copies the new flag
            // onto it.
            FilterValueDTO fv = _filterValueList.FirstOrDefault(x => x.Name == filterValue.Name);

            if(fv != null) fv.Selected = filterValue.Selected;
            
            // The whole list, flags included, is serialized, so the filter's Value always reflects
            // the current selection state.
            _filter.Value = _jsonHelper.SerializeObject(_filterValueList);
            LoadList(_filterValueList);

            ((ListView)sender).SelectedItem = null;
        }
        
        private void LoadList(List<FilterValueDTO> filterValues)
        {
            HandleGetFilterValueListCompleted(filterValues);
        }

        public void HandleGetFilterValueListCompleted(List<FilterValueDTO> filterValues)
        {
            // The list view is updated on the main thread because this method only sets UI
            // properties.
            Device.BeginInvokeOnMainThread(() =>
            {
                // An empty list leaves the previous rows on screen. A null list, which happens when
                // the filter Value is empty on first appearance, is treated the same way.
                if (filterValues != null && filterValues.Count > 0)
                {
                    // Clearing the source first makes the list view rebind its rows, so changed
                    // flags show even when the same list instance is assigned again.
                    FilterValueMainListView.ItemsSource = null;
                    // Each row is sized at 61 units, so five values give a height of 305 and the
                    // list fits its content.
                    int FilterValueListViewHeightRequest = 61;
                    FilterValueMainListView.HeightRequest =
                        filterValues.Count * FilterValueListViewHeightRequest;
                    FilterValueMainListView.ItemsSource = filterValues;
                }
            });
        }

        public void OnPreviousPageTapped(object sender, EventArgs e)
        {
            // Going back reports the filter just as applying does, so toggles made here are kept
            // without pressing apply.
            FilterValueListSelected?.Invoke(this, _jsonHelper.SerializeObject(_filter));
            Navigation.PopAsync();
        }
        
        public void OnCleanLayoutTabbed(object sender, EventArgs e)
        {
            if(!string.IsNullOrEmpty(_selectedFilter.Value))
            {
                // This decodes the current Value, including the user's toggles, and then clears
                // every flag. When Value is empty, the existing list is left as it was.
                _filterValueList = _jsonHelper.DeserializeObject<List<FilterValueDTO>>(_selectedFilter.Value);
                _filterValueList.ForEach(x => { x.Selected = false; });
            }

            _filter.Value = _jsonHelper.SerializeObject(_filterValueList);
            LoadList(_filterValueList);
        }
    }
}
