using System.Linq;
using AndroidHost;
using Xunit;
using static QuavoRo.Tests.AppSession;

namespace QuavoRo.Tests
{
    /// <summary>
    /// The Forms app's shopping jobs, from the start on the device, against the shop API.
    /// </summary>
    public class ShoppingTests
    {
        [Fact]
        public void Home_widget_links_open_their_product_category_search_and_web_page()
        {
            using (new AppSession())
            {
                Assert.Contains("ProductNameLabel: Basic Tişört", Tap("slide1.png"));
                Back();
                Assert.Contains("ParentCategoryNameLabel: Giyim", Tap("slide2.png"));
                Back();
                Assert.Contains("ProductCountLabel: 2 ürün", Tap("slide3.png"));
                Back();
                Tap("slide4.png");
                Assert.Contains("Web/Campaign | Campaign", Phone.WaitFor("Campaign"));
                Back();
                var screen = Tap("banner.png");
                Assert.Contains("TitleLabel: Ayakkabı", screen);
                Assert.Contains("NameLabel: Deri Bot", screen);
            }
        }

        [Fact]
        public void The_side_menu_opens_categories_and_products_social_pages_and_about()
        {
            using (new AppSession())
            {
                Tap("menu");
                Assert.Contains("NameLabel: Tişört ve Gömlek", Tap("Giyim"));
                Tap("menu");
                Assert.Contains("NameLabel: Koşu Ayakkabısı", Tap("Ayakkabı"));
                Tap("menu");
                // Social links leave the app, so they show as an opened URL event rather than a
                // page.
                Assert.Contains("event: opened: https://api.whatsapp.com/send?phone=905551112233", Tap("WhatsappImage"));
                Assert.Contains("page: AboutUsPage", Tap("InfoImage"));
            }
        }

        [Fact]
        public void Categories_list_sub_categories_all_products_and_a_category_s_products()
        {
            using (new AppSession())
            {
                Tap("Kategoriler");
                var screen = Tap("Gıda");
                Assert.Contains("NameLabel: Kuruyemiş", screen);
                Assert.Contains("NameLabel: İçecek", screen);
                screen = Tap("AllProductsStackLayout");
                Assert.Contains("ProductCountLabel: 4 ürün", screen);
                Back();
                screen = Tap("İçecek");
                Assert.Contains("ProductCountLabel: 2 ürün", screen);
                Assert.Contains("NameLabel: Maden Suyu", screen);
            }
        }

        [Fact]
        public void Search_needs_three_letters_where_the_page_says_so_and_pages_on_scroll()
        {
            using (new AppSession())
            {
                // Under three letters the home search stays on HomePage without a word; the
                // results and category pages warn instead.
                Assert.Contains("page: HomePage", Type("SearchEntry", "ti"));
                var screen = Type("SearchEntry", "tişört");
                Assert.Contains("ProductCountLabel: 2 ürün", screen);
                Assert.Contains("NameLabel: Polo Tişört", screen);
                Assert.Contains("dialog: Uyarı: Arama için en az üç harf girin.", Type("SearchEntry", "po"));
                Tap("Tamam");

                Tap("Kategoriler");
                Assert.Contains("dialog: Uyarı: Arama için en az üç harf girin.", Type("SearchEntry", "ab"));
                Tap("Tamam");
                Assert.Contains("NameLabel: Kot Pantolon", Type("SearchEntry", "pantolon"));

                Tap("menu");
                screen = Tap("Aksesuar");
                // The list holds 45 products but shows up to Rozet 40 at first: it loads 40 at a
                // time and fetches the rest on scroll.
                Assert.Contains("ProductCountLabel: 45 ürün", screen);
                Assert.Contains("Rozet 40", screen);
                Assert.DoesNotContain("Rozet 41", screen);
                Phone.Scroll();
                Assert.Contains("Rozet 45", Screen());
            }
        }

        [Fact]
        public void Sort_and_filters_reload_the_list_with_what_the_api_computed()
        {
            using (new AppSession())
            {
                Tap("Kategoriler");
                Tap("Giyim");
                Tap("AllProductsStackLayout");
                var screen = Pick("SortOrderPicker", "Fiyat (Azalan)");
                // Name rows in screen order; with descending price the dearest comes first and the
                // cheapest last.
                var names = screen.Split('\n').Where(l => l.Contains("NameLabel:")).Select(l => l.Trim()).ToList();
                Assert.Equal("NameLabel: Kot Pantolon", names[0]);
                Assert.Equal("NameLabel: Spor Çorap", names.Last());

                Tap("FilterPageLayout");
                Tap("Renk");
                Assert.Contains("(CheckedRectangleImage)", Tap("Siyah"));
                Assert.Contains("SelectedFilterValuesLabel: Siyah", Tap("Uygula"));
                Tap("Fiyat");
                // A maximum below the minimum is refused, and so is a maximum that is not a
                // number, both with the same message; 500 then passes.
                Type("MinPriceEntry", "400");
                Type("MaxPriceEntry", "300");
                Assert.Contains("dialog: Uyarı: En çok fiyat en az fiyattan büyük olmalıdır.", Tap("Uygula"));
                Tap("Tamam");
                Type("MaxPriceEntry", "-");
                Assert.Contains("dialog: Uyarı: En çok fiyat en az fiyattan büyük olmalıdır.", Tap("Uygula"));
                Tap("Tamam");
                Type("MaxPriceEntry", "500");
                Tap("Uygula");
                screen = Tap("Ürünleri Göster");
                Assert.Contains("ProductCountLabel: 1 ürün", screen);
                Assert.Contains("NameLabel: Chino Pantolon", screen);
            }
        }

        [Fact]
        public void An_attribute_filter_sends_its_ticked_values_and_clean_clears_every_filter()
        {
            using (new AppSession())
            {
                Tap("Kategoriler");
                Tap("Giyim");
                Tap("AllProductsStackLayout");
                Tap("FilterPageLayout");
                Tap("Materyal");
                Tap("Keten");
                Tap("Uygula");
                var screen = Tap("Ürünleri Göster");
                Assert.Contains("ProductCountLabel: 1 ürün", screen);
                Assert.Contains("NameLabel: Keten Gömlek", screen);
                Tap("FilterPageLayout");
                // Cleaning drops the ticked values, and the count goes back from 1 to all 6
                // products of the category.
                Assert.DoesNotContain("SelectedFilterValuesLabel: Keten", Tap("CleanFilterLabel"));
                Assert.Contains("ProductCountLabel: 6 ürün", Tap("Ürünleri Göster"));
            }
        }

        [Fact]
        public void Product_detail_picks_a_variant_adds_it_to_the_cart_and_opens_its_contents()
        {
            using (new AppSession())
            {
                Tap("Basic Tişört");
                // A variant product cannot be added until each option is chosen; the warning names
                // the missing one.
                Assert.Contains("dialog: Uyarı: Lütfen Renk seçin.", Tap("Sepete Ekle"));
                Tap("Tamam");
                Pick("OptionPicker", "Mavi");
                var screen = Pick("OptionPicker#2", "S");
                Assert.Contains("ProductSkuLabel: Ürün Kodu: TS1-4", screen);
                // The + button steps a piece product by one, from 1 to 2, and the cart badge then
                // shows 2.
                Assert.Contains("[QuantityEntry: 2]", Tap("+"));
                screen = Tap("Sepete Ekle");
                Assert.Contains("page: HomePage", screen);
                Assert.Contains("[Sepetim (2)]", screen);

                Tap("Basic Tişört");
                Assert.Contains("Yumuşak pamuklu", Tap("Ürün Bilgisi"));
                Back();
                Tap("Taksit Seçenekleri");
                // Worked number: 199,90 TL in three parts is 66,633, shown as 66,63 TL.
                Assert.Contains("3 taksit: 66,63 TL", Phone.WaitFor("3 taksit"));
                Back();
                Assert.Contains("AuthorLabel: Zeynep", Tap("Ürün Yorumları"));
                Back();
                Assert.Contains("page: ProductImagePage", Tap("p1_2_l.png"));
                Back();
                Assert.Contains("event: shared: http", Tap("FirstShareLayout"));
            }
        }

        [Fact]
        public void Quantity_rules_follow_the_stock_setting_of_piece_and_weight_products()
        {
            using (new AppSession())
            {
                Tap("Basic Tişört");
                // A piece product takes whole numbers from 1 to 10, and text that does not parse
                // gets its own message.
                Assert.Contains("Bu ürün için tam sayı girin.", Type("QuantityEntry", "1,5"));
                Tap("Tamam");
                Assert.Contains("Bu üründen en fazla 10 adet alabilirsiniz.", Type("QuantityEntry", "11"));
                Tap("Tamam");
                Assert.Contains("Bu üründen en az 1 adet almalısınız.", Type("QuantityEntry", "0"));
                Tap("Tamam");
                Assert.Contains("Geçerli bir sayı girin.", Type("QuantityEntry", "1,2,3"));
                Tap("Tamam");
                Back();

                Tap("Antep Fıstığı");
                // A weight product starts at 0.5 kg and steps by 0.25; both "5,25" and "0.1"
                // parse, so only the 0.25 to 5 kg limits refuse them.
                Assert.Contains("[QuantityEntry: 0.5]", Screen());
                Assert.Contains("[QuantityEntry: 0.75]", Tap("+"));
                Assert.Contains("Bu üründen en fazla 5 kg alabilirsiniz.", Type("QuantityEntry", "5,25"));
                Tap("Tamam");
                Assert.Contains("Bu üründen en az 0.25 kg almalısınız.", Type("QuantityEntry", "0.1"));
                Tap("Tamam");
                Back();

                Tap("Kahve Çekirdeği");
                // With a fixed amount the entry is read-only and the - button leaves it at 250.
                Assert.Contains("[QuantityEntry: 250 read-only]", Screen());
                Assert.Contains("[QuantityEntry: 250 read-only]", Tap("-"));
            }
        }

        [Fact]
        public void Quick_add_puts_a_product_without_variants_in_the_cart_and_opens_one_with_variants()
        {
            using (new AppSession())
            {
                // Quick add only adds a product with no variants; one with variants opens its page
                // instead.
                Assert.Contains("[Sepetim (1)]", Tap("AddToCartLayout#3"));
                Assert.Contains("ProductNameLabel: Basic Tişört", Tap("AddToCartLayout"));
            }
        }

        [Fact]
        public void The_cart_shows_totals_changes_quantities_takes_coupons_and_removes_rows()
        {
            using (new AppSession())
            {
                Assert.Contains("StartShoppingLabel: Alışverişe Başla", Tap("Sepetim"));
                Assert.Contains("page: HomePage", Tap("Alışverişe Başla"));
                Tap("AddToCartLayout#3");
                Tap("AddToCartLayout#4");
                var screen = Tap("Sepetim");
                Assert.Contains("SubTotalLabel: 609,90 TL", screen);
                Assert.Contains("TotalLabel: 609,90 TL", screen);
                screen = Pick("QuantityPicker", "3");
                // Worked number: 1.409,70 − 609,90 = 799,80, which is two more units at 399,90 TL.
                Assert.Contains("SubTotalLabel: 1.409,70 TL", screen);
                Assert.Contains("Kupon Kodu alanı zorunludur.", Tap("CouponCodeAddLabel"));
                Tap("Tamam");
                Type("CouponCodeEntry", "YANLIS");
                Assert.Contains("dialog: Uyarı: Kupon kodu geçersiz.", Tap("CouponCodeAddLabel"));
                Tap("Tamam");
                Type("CouponCodeEntry", "INDIRIM10");
                screen = Tap("CouponCodeAddLabel");
                // Worked number: 10% of 1.409,70 is 140,97, and 1.409,70 − 140,97 = 1.268,73.
                Assert.Contains("DiscountLabel: 140,97 TL", screen);
                Assert.Contains("TotalLabel: 1.268,73 TL", screen);
                // Removing a row asks for confirmation first.
                Assert.Contains("dialog: İşlem: Ürünü sepetten silmek istiyor musunuz? [Sil] [İptal]", Tap("Keten Gömlek"));
                screen = Tap("Sil");
                Assert.DoesNotContain("Keten Gömlek", screen);
                Assert.Contains("[*Sepetim (1)]", screen);
            }
        }

        [Fact]
        public void Favourites_need_login_then_list_remove_add_to_cart_and_ask_for_stock_alerts()
        {
            using (var app = new AppSession())
            {
                Tap("Keten Gömlek");
                // Favouriting while logged out goes to the login page instead.
                Assert.Contains("page: LoginPage", Tap("FavouritedLayout"));
                Back();
                Login();
                Tap("menu");
                Tap("Ayakkabı");
                Tap("Koşu Ayakkabısı");
                Assert.Contains("(FavouritedImageSelected)", Tap("FavouritedLayout"));
                Back();
                Back();
                Tap("Daha Fazla");
                var screen = Tap("Favorilerim");
                Assert.Contains("NameLabel: Koşu Ayakkabısı", screen);
                // The alert names the logged-in user's e-mail, and the shop records exactly one
                // alert.
                Assert.Contains("Koşu Ayakkabısı stoğa girdiğinde ayse@example.com adresine haber vereceğiz.", Tap("Gelince Haber Ver"));
                Tap("Tamam");
                Assert.Single(app.Shop.StockAlerts);
                // Deleting the only favourite empties both the screen list and the shop's data.
                Assert.Contains("Favori ürününüz yok.", Tap("delete.svg"));
                Assert.Empty(app.Shop.Favourites);
            }
        }

        [Fact]
        public void A_stock_alert_on_an_out_of_stock_variant_shows_the_api_s_message()
        {
            using (new AppSession())
            {
                Login();
                Tap("Basic Tişört");
                Pick("OptionPicker", "Kırmızı");
                // An out-of-stock variant is listed as "stokta yok" and turns the cart button into
                // a stock alert.
                var screen = Pick("OptionPicker#2", "M stokta yok.");
                Assert.Contains("AddToCartLabel: Gelince Haber Ver", screen);
                Assert.Contains("dialog: Bilgi: Basic Tişört stoğa girdiğinde ayse@example.com adresine haber vereceğiz.", Tap("Gelince Haber Ver"));
            }
        }

        [Fact]
        public void A_scanned_barcode_opens_the_products_found_for_it()
        {
            using (new AppSession())
            {
                var screen = Tap("ScanImage");
                Assert.Contains("(camera scanning)", screen);
                // Scanning asks for the camera permission first; the scanned code then fills the
                // search entry and runs the search.
                Assert.Contains("event: permission Camera: Granted", screen);
                Phone.Scan("8690000000401");
                screen = Screen();
                Assert.Contains("[SearchEntry: 8690000000401]", screen);
                Assert.Contains("NameLabel: Chino Pantolon", screen);
            }
        }
    }
}
