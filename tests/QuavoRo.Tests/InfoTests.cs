/*
 * Drives the app through the static AppSession helpers to check four areas: the store locator with
 * its map, hours, calls and directions; a store that has a single location; the web pages and the
 * About screen; and push notifications, for both the token the app sends and the links it opens.
 * Each test starts its own AppSession, with a fresh device and a shop API running in this process,
 * inside a using block so the API is stopped at the end. Assertions read the rendered screen text,
 * which includes the "event:" lines of what the app asked of the device.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using Xunit;
using static QuavoRo.Tests.AppSession;

namespace QuavoRo.Tests
{
    /// <summary>
    /// The Forms app's store locations, web pages and push notifications, from the start on the
    /// device, against the shop API.
    /// </summary>
    public class InfoTests
    {
        [Fact]
        public void Locations_show_on_a_map_with_the_user_and_a_location_s_hours_call_and_directions()
        {
            using (new AppSession())
            {
                Tap("Daha Fazla");
                var screen = Tap("Mağazalar");
                // Opening the store list asks for location permission, and the device's default
                // answer is Granted, so the request shows up as an event.
                Assert.Contains("event: permission LocationWhenInUse: Granted", screen);
                // The map centre 41.037,28.985 matches the default device position
                // 41.0370,28.9850, which is used when QUAVORO_DEVICE_LOCATION is not set.
                Assert.Contains("pin Kadıköy Mağazası - İstanbul (40.987,29.026); pin Çankaya Mağazası - Ankara (39.918,32.854); centre 41.037,28.985; showing you", screen);
                screen = Tap("Çankaya Mağazası");
                Assert.Contains("AdresLabel: Atatürk Bulvarı No: 100", screen);
                // Seven lines, one per weekday, all reading "24 Saat Açık", so the Çankaya store
                // is shown open around the clock every day.
                Assert.Equal(7, screen.Split('\n').Count(l => l.Contains("HoursLabel: 24 Saat Açık")));
                Back();
                screen = Tap("Kadıköy Mağazası");
                Assert.Contains("DayNameLabel: Pazar\n  HoursLabel: Kapalı", screen);
                // The Saturday line has two time ranges joined by " / ", showing that a day with a
                // break renders both spans.
                Assert.Contains("DayNameLabel: Cumartesi\n  HoursLabel: 10:00 - 13:00 / 14:00 - 18:00", screen);
                // Ara asks for confirmation first, and only the Evet tap in the next step dials
                // the store.
                Assert.Contains("dialog: Onay: Mağazayı aramak istiyor musunuz?", Tap("Ara"));
                Assert.Contains("event: dialled: 02161112233", Tap("Evet"));
                Tap("Yol Tarifi");
                // Directions also need confirmation, and the address they open uses the Kadıköy
                // pin's coordinates 40.987,29.026 from the map line above.
                Assert.Contains("event: opened: http://maps.google.com/?daddr=40.987,29.026", Tap("Evet"));
            }
        }

        [Fact]
        public void A_store_with_one_location_opens_its_detail_directly()
        {
            // Removing the item at index 1 leaves only the Kadıköy location, so the More tab
            // labels it as a single store and tapping it skips the list.
            using (new AppSession(shop => shop.Data.Locations.RemoveAt(1)))
            {
                Assert.Contains("LocationStatusLabel: Mağaza", Tap("Daha Fazla"));
                var screen = Tap("LocationLayout");
                Assert.Contains("page: LocationDetailPage", screen);
                Assert.Contains("pin Kadıköy Mağazası", screen);
            }
        }

        [Fact]
        public void Store_pages_open_by_url_by_body_and_with_the_login_cookies_and_about_opens_from_the_menu()
        {
            using (new AppSession())
            {
                Tap("Daha Fazla");
                Tap("Teslimat ve İade");
                // This read goes through Phone.WaitFor with the page's text rather than through
                // Screen, so it skips the crash check that Screen makes.
                Assert.Contains("Web/Delivery | Delivery", Phone.WaitFor("Delivery"));
                Back();
                Assert.Contains("2010'dan beri hizmetinizde.", Tap("Hakkımızda"));
                Back();
                // Logging in first lets the orders page show the customer's name, which proves the
                // login carried over into the web page.
                Login();
                Tap("Daha Fazla");
                Tap("Siparişlerim");
                var screen = Phone.WaitFor("My Orders");
                Assert.Contains("page: CustomDroidWebPage \"Siparişlerim\"", screen);
                Assert.Contains("My Orders Ayşe Yılmaz: 0 orders", screen);
                Tap("menu");
                Assert.Contains("PoweredByLabel: QuavoRo altyapısı ile hazırlanmıştır.", Tap("InfoImage"));
            }
        }

        [Fact]
        public void The_push_token_is_sent_at_first_home_appearance_and_kept_when_the_api_took_it()
        {
            using (var app = new AppSession())
            {
                // Single() fails unless exactly one subscription reached the API, so the token is
                // sent once at first home appearance and not again.
                var subscription = app.Shop.PushSubscriptions.Single();
                Assert.Equal(2, subscription.DeviceType);
                Assert.StartsWith(app.Shop.Data.Store.AndroidPushToken + ":", subscription.DeviceToken);
                // The token the user service keeps must equal the one the API received, the case
                // the test name calls "kept".
                Assert.Equal(subscription.DeviceToken, Container.Resolve<Services.IUserService>().DeviceToken);
                Assert.Contains("/topics/global", Android.Gms.Gcm.GcmPubSub.Topics);
            }
        }

        [Fact]
        public void Opening_a_push_goes_to_its_product_or_to_its_category_s_children_or_products()
        {
            // Passing a null launcher leaves the app unstarted, so each launch below carries its
            // own pushNotification extra.
            using (new AppSession(launcher: null))
            {
                Phone.Launch("SplashActivity", new Dictionary<string, string> { ["pushNotification"] = "{\"PushNotificationLinkType\":2,\"ProductID\":\"P6\"}" });
                Assert.Contains("ProductNameLabel: Deri Bot", Screen());
                // With HasChild "true", category 1 opens its child categories, so a child name is
                // listed.
                Phone.Launch("SplashActivity", new Dictionary<string, string> { ["pushNotification"] = "{\"PushNotificationLinkType\":3,\"CategoryID\":\"1\",\"HasChild\":\"true\",\"CategoryName\":\"Giyim\"}" });
                Assert.Contains("NameLabel: Tişört ve Gömlek", Screen());
                // With HasChild "false", category 31 opens ProductsPage with its products instead.
                Phone.Launch("SplashActivity", new Dictionary<string, string> { ["pushNotification"] = "{\"PushNotificationLinkType\":3,\"CategoryID\":\"31\",\"HasChild\":\"false\",\"CategoryName\":\"Kuruyemiş\"}" });
                var screen = Screen();
                Assert.Contains("page: ProductsPage", screen);
                Assert.Contains("NameLabel: Antep Fıstığı", screen);
                // A payload with only a link type and no ID lands on HomePage.
                Phone.Launch("SplashActivity", new Dictionary<string, string> { ["pushNotification"] = "{\"PushNotificationLinkType\":1}" });
                Assert.Contains("page: HomePage", Screen());
            }
        }
    }
}
