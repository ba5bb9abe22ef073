/*
 * Builds the side menu page: it colors the menu from the store's theme, lists the store's root
 * categories, and shows social icons only for the links the store has set. Services are resolved
 * from Container on first access and then cached, so the constructor's many reads of
 * SessionService.Store all go through one resolved instance. Each social icon's tap handler
 * rechecks the same store field before opening the link with Launcher. The info icon instead sends
 * an "infoMasterPage" message through MessagingCenter.
 */
using FFImageLoading.Svg.Forms;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseSlidingScreen : ContentPage
    {
        /// <summary>
        /// Cache for SessionService; it stays null until the property is first read.
        /// </summary>
        private ISessionService _sessionService;
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                {
                    // Resolved once and reused after that. The constructor reads SessionService
                    // right after InitializeComponent, so resolution happens while the page is
                    // being built.
                    _sessionService = Container.Resolve<ISessionService>();
                }
                return _sessionService;
            }
        }

        private IUserService _userService;

        /// <summary>
        /// Uses the same lazy resolve-and-cache pattern as SessionService.
        /// </summary>
        public IUserService UserService
        {
            get
            {
                if (_userService == null)
                {
                    _userService = Container.Resolve<IUserService>();
                }
                return _userService;
            }
        }

        /// <summary>
        /// Gives outside code access to the category list built in the constructor.
        /// </summary>
        public ListView ListView
        {
            get
            {
                return CategoryListView;
            }
        }

        public BaseSlidingScreen()
        {
            // Must run before anything else, because it creates the named XAML elements such as
            // MainMenuLayout and CategoryListView that the later lines use.
            InitializeComponent();

            // Only iOS gets the menu.png icon; other platforms keep the default.
            if (Device.RuntimePlatform == Device.iOS)
            {
                base.IconImageSource = "menu.png";
            }

            // The layout, the media icon frame and the category list all take the same hex color,
            // so the menu looks like one surface.
            MainMenuLayout.BackgroundColor = Color.FromHex(SessionService.Store.Theme.MenuBackgroundColor);
            MediaIconFrame.BackgroundColor = Color.FromHex(SessionService.Store.Theme.MenuBackgroundColor);
            CategoryListView.BackgroundColor = Color.FromHex(SessionService.Store.Theme.MenuBackgroundColor);

            // Each root category becomes one MasterPageItem, titled with the category name and
            // kept in its original order. If RootCategories is empty, the list is empty.
            List<MasterPageItem> mpis = new List<MasterPageItem>();
            foreach(var cat in SessionService.Store.RootCategories)
            {
                mpis.Add(new MasterPageItem
                {
                    Title = cat.Name,
                    Category = cat
                });
            }
            CategoryListView.ItemsSource = mpis;

            // ReplaceStringMap swaps the text "000000" in the SVG source for the theme color. For
            // example, with MenuTextColor "FFFFFF", a fill of "#000000" draws as "#FFFFFF", so the
            // icon matches the menu text.
            InfoImage.ReplaceStringMap = new Dictionary<string, string>
                {
                    { "000000", SessionService.Store.Theme.MenuTextColor }
                };
            InfoImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("info_icon.svg"));

            // A null, empty or whitespace-only value hides nothing new, and the icon is never made
            // visible. Each social icon below follows this same test-then-show pattern.
            if (!string.IsNullOrWhiteSpace(SessionService.Store.WhatsAppNumber))
            {
                WhatsappImage.IsVisible = true;
                WhatsappImage.ReplaceStringMap = new Dictionary<string, string>
                {
                    { "000000", SessionService.Store.Theme.MenuTextColor }
                };
                WhatsappImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("whatsapp_icon.svg"));
            }

            if (!string.IsNullOrWhiteSpace(SessionService.Store.FacebookUrl))
            {
                FacebookImage.IsVisible = true;
                FacebookImage.ReplaceStringMap = new Dictionary<string, string>
                {
                    { "000000", SessionService.Store.Theme.MenuTextColor }
                };
                FacebookImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("facebook_icon.svg"));
            }

            if (!string.IsNullOrWhiteSpace(SessionService.Store.InstagramUrl))
            {
                InstagramImage.IsVisible = true;
                InstagramImage.ReplaceStringMap = new Dictionary<string, string>
                {
                    { "000000", SessionService.Store.Theme.MenuTextColor }
                };
                InstagramImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("instagram_icon.svg"));
            }

            if (!string.IsNullOrWhiteSpace(SessionService.Store.TwitterUrl))
            {
                TwitterImage.IsVisible = true;
                TwitterImage.ReplaceStringMap = new Dictionary<string, string>
                {
                    { "000000", SessionService.Store.Theme.MenuTextColor }
                };
                TwitterImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("twitter_icon.svg"));
            }

            if (!string.IsNullOrWhiteSpace(SessionService.Store.YoutubeUrl))
            {
                YoutubeImage.IsVisible = true;
                YoutubeImage.ReplaceStringMap = new Dictionary<string, string>
                {
                    { "000000", SessionService.Store.Theme.MenuTextColor }
                };
                YoutubeImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("youtube_icon.svg"));
            }
        }

        public void OnWhatsappImageTapped(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(SessionService.Store.WhatsAppNumber))
            {
                // The stored number is placed unchanged into the api.whatsapp.com send link.
                // TryOpenAsync is not awaited, so a false result is never seen.
                Launcher.TryOpenAsync($"https://api.whatsapp.com/send?phone={SessionService.Store.WhatsAppNumber}");
            }
        }

        public void OnFacebookImageTapped(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(SessionService.Store.FacebookUrl))
            {
                // The stored URL is opened exactly as stored; the interpolation adds nothing to
                // it.
                Launcher.TryOpenAsync($"{SessionService.Store.FacebookUrl}");
            }
        }

        public void OnInstagramImageTapped(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(SessionService.Store.InstagramUrl))
            {
                Launcher.TryOpenAsync($"{SessionService.Store.InstagramUrl}");
            }
        }

        public void OnTwitterImageTapped(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(SessionService.Store.TwitterUrl))
            {
                Launcher.TryOpenAsync($"{SessionService.Store.TwitterUrl}");
            }
        }

        public void OnYoutubeImageTapped(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(SessionService.Store.YoutubeUrl))
            {
                Launcher.TryOpenAsync($"{SessionService.Store.YoutubeUrl}");
            }
        }

        /// <summary>
        /// Only defers to the base behaviour.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void OnInfoImageTapped(object sender, System.EventArgs e)
        {
            // Sends the message with this page as the sender and no payload; whatever subscribes
            // to "infoMasterPage" handles it.
            MessagingCenter.Send(this, "infoMasterPage");
        }
    }
}
