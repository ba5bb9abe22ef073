/*
 * Tests that start the app inside an AppSession and check the text that Screen and Tap return for
 * the page, tabs, widgets, menus and dialogs shown. The start-up cases are the normal store, a
 * store that requires membership, cart-token expiry on relaunch, and recovery when the API cannot
 * be reached. Each test disposes its session when the using block ends.
 */
using System;
using AndroidHost;
using QuavoRo.Services;
using Xunit;
using static QuavoRo.Tests.AppSession;

namespace QuavoRo.Tests
{
    /// <summary>
    /// The Forms app's start: SplashActivity, MainActivity, the store loaded, the main screen.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void The_store_loads_and_the_main_screen_shows_tabs_widgets_and_the_side_menu()
        {
            using (new AppSession())
            {
                var screen = Screen();
                Assert.Contains("== MainActivity", screen);
                Assert.Contains("page: HomePage", screen);
                Assert.Contains("tabs: [*Ana Sayfa] [Kategoriler] [Sepetim] [Daha Fazla]", screen);
                Assert.Contains("*(slide1.png)", screen);
                Assert.Contains("YENİ GELENLER", screen);
                Assert.Contains("NameLabel: Basic Tişört", screen);
                Assert.Contains("PriceLabel: 199,90 TL", screen);
                Assert.Contains("*MainImage(banner.png)", screen);
                // Tap returns the screen as it is after the tap, so the later checks see the
                // opened menu.
                screen = Tap("menu");
                Assert.Contains("side menu:", screen);
                // The search starts at the menu heading, so a category match on the main screen
                // cannot satisfy it.
                Assert.Contains("Ayakkabı", screen.Substring(screen.IndexOf("side menu:")));
            }
        }

        [Fact]
        public void A_membership_store_starts_at_the_login_page()
        {
            // The callback switches on required membership in the store settings before the app
            // starts.
            using (new AppSession(shop => shop.Data.Store.Settings.IsMembershipRequired = true))
            {
                var screen = Screen();
                Assert.Contains("page: LoginPage", screen);
                Assert.DoesNotContain("tabs:", screen);
            }
        }

        [Fact]
        public void A_cart_token_older_than_six_hours_is_dropped_at_start_and_a_younger_one_kept()
        {
            using (new AppSession())
            {
                var user = Container.Resolve<IUserService>();
                user.CartToken = "young";
                // A token five hours old is under the six-hour limit, so the relaunch keeps it.
                user.CartTokenCreatedDate = DateTime.UtcNow.AddHours(-5);
                Phone.Launch("SplashActivity");
                Assert.Equal("young", user.CartToken);

                user.CartTokenCreatedDate = DateTime.UtcNow.AddHours(-7);
                Phone.Launch("SplashActivity");
                // At seven hours the relaunch clears the token to an empty string, which is read
                // from a freshly resolved service.
                Assert.Equal("", Container.Resolve<IUserService>().CartToken);
            }
        }

        [Fact]
        public void Without_the_api_a_warning_offers_to_try_again_and_trying_after_it_is_back_goes_on()
        {
            using (var session = new AppSession(launcher: null))
            {
                // The API address is changed before launch to one the test expects to be
                // unreachable.
                Environment.SetEnvironmentVariable("QUAVORO_API_BASE_URL", "http://127.0.0.1:9/v1/");
                Phone.Launch("SplashActivity");
                var screen = Screen();
                Assert.Contains("page: SplashPage", screen);
                Assert.Contains("dialog: Uyarı: Bağlantı kurulamadı", screen);

                // The session's working address comes back before the retry, so the retry reaches
                // the home page.
                Environment.SetEnvironmentVariable("QUAVORO_API_BASE_URL", session.BaseUrl);
                screen = Tap("Tekrar Dene");
                Assert.Contains("page: HomePage", screen);
                Assert.DoesNotContain("dialog:", screen);
            }
        }
    }
}
