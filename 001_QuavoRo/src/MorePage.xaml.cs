/*
 * A page titled with the MORE text that builds its rows from the current store's theme and
 * settings, refreshes the account and location labels each time it appears, and opens pages
 * resolved from the Unity container when rows are tapped. Store pages that both require login and
 * are of Url type are first fetched through ShopService.GetPage. A waiting dialog is shown before
 * that call and hidden in the completion callback on the main thread. Other pages open directly in
 * a WebPage. All handlers share the services injected in the constructor.
 */
using System;
using QuavoRo.Network;
using QuavoRo.UI;
using QuavoRo.UI.Dialogs;
using QuavoRo.DTO;
using Unity;
using Unity.Resolution;
using QuavoRo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        private ISessionService _sessionService;
        private IUserService _userService;
        private IWaitingDialog _waitingDialog;
        private ShopService _shopService;

        /// <summary>
        /// Fields are assigned before InitializeControls runs, because it reads
        /// _sessionService.Store for the background colour, the favorites flag and the page list.
        /// </summary>
        public MorePage(ISessionService sessionService, IUserService userService, IWaitingDialog waitingDialog, ShopService shopService)
        {
            _sessionService = sessionService;
            _userService = userService;
            _waitingDialog = waitingDialog;
            _shopService = shopService;

            // InitializeComponent must come first so that the named XAML controls exist before
            // InitializeControls sets their properties.
            InitializeComponent();
            InitializeControls();
        }

        public void InitializeControls()
        {
            Title = Lang.Get(LangKey.MORE);

            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));

            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
        
            // The map replaces the text 000000 with 7f8a92 in the SVG markup, recolouring the
            // icon. Here it is set before Source, and the same pair is used for all three icons.
            AccountIconImage.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "000000", "7f8a92" }
                };
            AccountIconImage.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(
                    Helpers.ImageResourcePath.GetImageResourcePath("account_icon.svg")
                );

            LocationIconImage.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "000000", "7f8a92" }
                };
            LocationIconImage.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(
                    Helpers.ImageResourcePath.GetImageResourcePath("store_icon.svg")
                );

            LanguageIconImage.ReplaceStringMap = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "000000", "7f8a92" }
                };
            LanguageIconImage.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(
                    Helpers.ImageResourcePath.GetImageResourcePath("language_icon.svg")
                );
            // Shows the fixed LANGUAGE text, not the name of the language currently chosen.
            SelectedLanguageLabel.Text = Lang.Get(LangKey.LANGUAGE);

            // The row is hidden when the store lacks the feature, but its image and label are
            // still filled in.
            FavouritedProductsLayout.IsVisible = _sessionService.Store.HasFavoritesFeature;
            FavouritedImage.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource(
                    Helpers.ImageResourcePath.GetImageResourcePath("favourited.svg")
                );
            FavouritedProductsLabel.Text = Lang.Get(LangKey.MY_FAVORITES);

            // One row is generated per entry in Store.Pages. OnPageTapped expects each row's first
            // gesture recognizer to carry that entry's PageDTO as its CommandParameter.
            BindableLayout.SetItemsSource(MorePageListStackLayout, _sessionService.Store.Pages);
        }

        /// <summary>
        /// Runs on every appearance, not only at construction, so the labels reflect a login or
        /// logout done on a page pushed from here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
            {
                AccountStatusLabel.Text = Lang.Get(LangKey.MENU_MY_ACCOUNT_PAGE);
            }
            else
            {
                AccountStatusLabel.Text = Lang.Get(LangKey.MENU_LOGIN_PAGE);
            }

            // Example: a LocationCount of 0 hides the row, 1 shows LOCATION, and 3 shows
            // LOCATIONS.
            if (_sessionService.Store.LocationCount > 0)
            {
                LocationLayout.IsVisible = true;
                if (_sessionService.Store.LocationCount > 1)
                {
                    LocationStatusLabel.Text = Lang.Get(LangKey.LOCATIONS);
                }
                else
                {
                    LocationStatusLabel.Text = Lang.Get(LangKey.LOCATION);
                }
            }
            else
            {
                LocationLayout.IsVisible = false;
            }
        }

        public void OnAccountLayoutTapped(object sender, EventArgs e)
        {
            // Uses the same non-blank SessionToken test as OnAppearing, so the tapped row always
            // matches its label.
            if (!string.IsNullOrWhiteSpace(_userService.SessionToken))
            {
                var accountInfoPage = Container.Resolve<AccountInfoPage>();

                Navigation.PushAsync(accountInfoPage);
            }
            else
            {
                // The login page is resolved with isFromCart overridden to false.
                var loginPage = Container.Resolve<LoginPage>(
                                    new ParameterOverride("isFromCart", false)
                                );

                Navigation.PushAsync(loginPage);
            }
        }

        public void OnFavouritedProductsLayoutTapped(object sender, EventArgs e)
        {
            var favouritedProductsPage = Container.Resolve<FavouritedProductsPage>();

            Navigation.PushAsync(favouritedProductsPage);
        }

        public void OnLocationLayoutTapped(object sender, EventArgs e)
        {
            // Mirrors the label choice in OnAppearing. The row is hidden at zero locations, so
            // this else branch normally serves exactly one location, with location and locationID
            // overridden as null.
            if (_sessionService.Store.LocationCount > 1)
            {
                var locationListPage = Container.Resolve<LocationListPage>();

                Navigation.PushAsync(locationListPage);
            }
            else
            {
                var locationDetailPage = Container.Resolve<LocationDetailPage>(
                    new ParameterOverride("location", null),
                    new ParameterOverride("locationID", null)
                );
                
                Navigation.PushAsync(locationDetailPage);
            }
        }

        public void OnLanguageTapped(object sender, EventArgs e)
        {
            var languagePage = Container.Resolve<LanguagePage>();

            Navigation.PushAsync(languagePage);
        }

        public void OnPageTapped(object sender, EventArgs e) {
            // Precondition: sender is a StackLayout whose first gesture recognizer is a
            // TapGestureRecognizer holding a PageDTO. Any other shape throws a cast or index
            // exception.
            var tappedPage = (PageDTO)((TapGestureRecognizer)(((StackLayout)sender).GestureRecognizers[0])).CommandParameter;

            // Only pages that are both login-required and of Url type are fetched first. Every
            // other page, including login-required pages of other types, opens in a WebPage with
            // the tapped DTO.
            if (tappedPage.IsLoginRequired && tappedPage.PageType == PageType.Url) {
                _waitingDialog.Show(this, Lang.Get(LangKey.LOADING_PROCESS));

                // GetPage reports back through the callback, and the waiting dialog stays up until
                // HandleGetPageCompleted hides it.
                _shopService.GetPage(_sessionService.Store.ID, tappedPage.ID, HandleGetPageCompleted);
            } 
            
            else {
                var TappedWeb = Container.Resolve<WebPage>(
                    new ParameterOverride("page", tappedPage)
                );

                Navigation.PushAsync(TappedWeb);
            }
        }

        private void HandleGetPageCompleted(RestResponse<BaseResponse<PageDTO>> response)
        {
            // The callback may arrive off the UI thread, so hiding the dialog and navigating are
            // marshalled onto the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _waitingDialog.Hide();

                // Success needs a Completed status, a non-null body and ErrorCode 0. Otherwise
                // ShowErrorMessage receives response.Data, which may be null.
                if (response.ResponseStatus == RestResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == 0)
                {
                    // The platform picks the web page type, and both receive the fetched PageDTO
                    // in response.Data.Data rather than the tapped one.
                    if (Device.RuntimePlatform == Device.Android) 
                    {
                        var CustomAndroidPage = Container.Resolve<CustomDroidWebPage>(
                            new ParameterOverride("page", response.Data.Data)
                        );

                        this.Navigation.PushAsync(CustomAndroidPage);
                    }

                    else {
                        var CustomiOSPage = Container.Resolve<CustomiOSWebPage>(
                            new ParameterOverride("page", response.Data.Data)
                        );

                        this.Navigation.PushAsync(CustomiOSPage);
                    }
                }
                else
                {
                    _shopService.ShowErrorMessage(response.Data);
                }
            });
        }
    }
}
