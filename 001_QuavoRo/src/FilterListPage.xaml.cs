/*
 * Shows a store's product filters in a list and lets the user set a value for each before
 * returning them as JSON. The list starts from the session store's filters, unless the caller
 * passes a non-empty JSON list of earlier filters. Tapping a row opens a value page or a price
 * page, each given the filter as JSON. Their events copy the chosen value back into the list,
 * which is rebound on each appearing. Leaving the page raises FilterSelected with the whole list
 * serialized, then pops the page.
 */
using System;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;

namespace QuavoRo
{
    public partial class FilterListPage : ContentPage
    {
        private IWaitingDialog _waitingDialog;
        private IJsonHelper _jsonHelper;
        private IMessageDialog _messageDialog;
        private ISessionService _sessionService;
        private ShopService _shopService;

        /// <summary>
        /// The list bound to the ListView and the one serialized on leaving; child pages' results
        /// are written into its items.
        /// </summary>
        private List<FilterDTO> _filterList;

        /// <summary>
        /// Last filter returned by a child page, deserialized from its event JSON.
        /// </summary>
        private FilterDTO _selectedFilter;

        private List<FilterDTO> _previousFilterList;
        /// <summary>
        /// Raw JSON the caller passed; the Clean action resets it to empty.
        /// </summary>
        private string _previousFilterListString;

        public event FilterSelectedEventHander FilterSelected;

        public FilterListPage(
			IWaitingDialog waitingDialog,
			IJsonHelper jsonHelper,
			IMessageDialog messageDialog,
			ISessionService sessionService,
			ShopService shopService,
			string previousFilters)
        {
			InitializeComponent();
            
            this._waitingDialog = waitingDialog;
            this._jsonHelper = jsonHelper;
            this._messageDialog = messageDialog;
            this._shopService = shopService;
            this._sessionService = sessionService;

            // Store is read afresh from the session's saved JSON, so this list is a copy and values
            // chosen here stay out of the session.
            this._filterList = this._sessionService.Store.Filters;

			this._previousFilterListString = previousFilters;

			if (!string.IsNullOrEmpty(this._previousFilterListString))
            {
				this._previousFilterList = this._jsonHelper.DeserializeObject<List<FilterDTO>>(this._previousFilterListString);
                
				// An empty previous list keeps the session filters, so the page never starts from
				// a blank list because of an empty JSON array.
				if (this._previousFilterList.Count > 0)
                {
					this._filterList = this._previousFilterList;
                }
            }

			this.ViewDidLoad();
        }

		public void ViewDidLoad()
		{
			this.BackgroundColor = Xamarin.Forms.Color.FromHex(this._sessionService.Store.Theme.BackgroundColor);
			this.FilterHeaderLayout.BackgroundColor = Xamarin.Forms.Color.FromHex(_sessionService.Store.Theme.HeaderBackgroundColor);

			this.FilterPageTitleLabel.Text = Lang.Get(LangKey.FILTER).ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture);
			this.FilterPageTitleLabel.TextColor = Color.FromHex(this._sessionService.Store.Theme.HeaderTextColor);
			this.CleanFilterLabel.Text = Lang.Get(LangKey.CLEAN);
			this.CleanFilterLabel.TextColor = Color.FromHex(this._sessionService.Store.Theme.HeaderTextColor);

			this.InitializeViewControls();
		}

		public void InitializeViewControls()
		{
			// Swaps the black "000000" in the SVG for the theme header text color, so the back
			// icon matches the header.
			this.PreviousPageButton.ReplaceStringMap = new Dictionary<string, string> { { "000000", _sessionService.Store.Theme.HeaderTextColor } };
			this.PreviousPageButton.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("previous_page_button.svg"));

			this.FilterMainListView.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);

			FilterMainListView.ItemSelected += FilterMainListView_ItemSelected;

			this.ShowProductsLayout.BackgroundColor = Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

			ShowProductsLabel.Text = Lang.Get(LangKey.SHOW_PRODUCTS);
			this.ShowProductsMainLayout.IsVisible = true;
		}


		private void FilterMainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing SelectedItem at the end of this handler raises ItemSelected again with
			// null, and this return ignores that call.
			if (e.SelectedItem == null) return;

			var selectedFilter = ((FilterDTO)e.SelectedItem);
			
			if (selectedFilter.ProductFilterType == ProductFilterType.OneChoiceAttribute
				|| selectedFilter.ProductFilterType == ProductFilterType.MultipleChoiceAttribute
				|| selectedFilter.ProductFilterType == ProductFilterType.Color)
			{
				// The child page gets a JSON copy of the filter, so its changes reach this list
				// only through its event.
				var filterValueListPage = Container.Resolve<FilterValueListPage>(
					new Unity.Resolution.ParameterOverride(
						"selectedFilterJson",
						this._jsonHelper.SerializeObject(selectedFilter)));
			            
				filterValueListPage.FilterValueListSelected += delegate (object senderValueList, string filterSelectedValues)
				{
					this._selectedFilter = this._jsonHelper.DeserializeObject<FilterDTO>(filterSelectedValues);
					// Only Value is copied, onto the tapped item itself, which is an element of
					// _filterList, so the list shows the choice when it is rebound.
					selectedFilter.Value = this._selectedFilter.Value;
				};

				this.Navigation.PushAsync(filterValueListPage);
			}
			else if (selectedFilter.ProductFilterType == ProductFilterType.Price)
			{
				var filterPricePage = Container.Resolve<FilterPricePage>(
					new Unity.Resolution.ParameterOverride(
						"pricefilterJson",
						this._jsonHelper.SerializeObject(selectedFilter)));

				filterPricePage.PriceFilterApplied += delegate (object priceSender, string appliedPriceFilterJson)
				{
					this._selectedFilter = this._jsonHelper.DeserializeObject<FilterDTO>(appliedPriceFilterJson);
					// The price result is matched by filter type; the first list item with the
					// same ProductFilterType gets its Value.
					this._filterList = this.SetSelectedFilter(this._filterList, this._selectedFilter);
				};

				this.Navigation.PushAsync(filterPricePage);
			}
            
            ((ListView)sender).SelectedItem = null;

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Runs again when returning from a child page, so values set there are rebound and
			// shown.
			LoadList();
		}

		private void LoadList()
        {
            this._waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));
			this.HandleGetFilterListCompleted();
        }


		public void HandleGetFilterListCompleted()
        {
            // The hide and the rebind run on the main thread because they touch UI controls.
            Device.BeginInvokeOnMainThread(() =>
            {
				this._waitingDialog.Hide();
				this.SetListViewValues();
            });
        }

		public void OnPreviousPageTapped(object sender, EventArgs e)
		{
			this.GoBackProductsPage();
		}

		public void OnCleanLayoutTabbed(object sender, EventArgs e)
		{
			this._previousFilterListString = "";
			// Restores a fresh copy of the session list, without values chosen on this page.
			this._filterList = this._sessionService.Store.Filters;
			this.SetListViewValues();
		}

		public void OnShowFrameTabbed(object sender, EventArgs e)
		{
			this.GoBackProductsPage();
		}

		public void GoBackProductsPage()
		{
			if (this._filterList.Count > 0)
			{
				// The caller gets the full list, including items with no value chosen, and an
				// empty string when the list is empty.
				this.FilterSelected?.Invoke(this, this._jsonHelper.SerializeObject(this._filterList));
			}
			else
			{
				this.FilterSelected?.Invoke(this, "");
			}

			this.Navigation.PopAsync();
		}



		protected List<FilterDTO> SetSelectedFilter(List<FilterDTO> _filterList, FilterDTO filter)
        {
            // Matching is by ProductFilterType only. If no item has that type, the list is
            // returned unchanged.
            var selectedFilter = _filterList.FirstOrDefault(x => x.ProductFilterType == filter.ProductFilterType);
            if(selectedFilter != null)
            {
                selectedFilter.Value = filter.Value;
            }

            return _filterList;
        }

		public void SetListViewValues()
		{
			if (this._filterList.Count > 0)
            {
                // Clearing ItemsSource first makes the same list object bind anew, so edited
                // values appear.
                this.FilterMainListView.ItemsSource = null;

				var itemHeight = 110;

				// Both heights grow with the row count. For example, 3 filters at 110 each give
				// 330, which sizes the list to its content inside the scroll view.
				this.MainScrollView.HeightRequest = this._filterList.Count * itemHeight;
				this.FilterMainListView.HeightRequest = this._filterList.Count * itemHeight;

				this.FilterMainListView.ItemsSource = this._filterList;

			}
			else
			{
				// With no filters, a warning dialog is shown and the ListView keeps its current
				// items.
				this._messageDialog.Show(Lang.Get(LangKey.WARNING), Lang.Get(LangKey.INVALID_FILTER_OPTION), Lang.Get(LangKey.OK));
			}
		}
    }
}
