/*
 * UI tests for the app's account, address and checkout flows, run against the shop API. Each test
 * opens a fresh AppSession, which starts the shop API and launches the app on a reset device, and
 * disposing it stops the API. The statically imported helpers Tap, Type, Pick, Back and Login act
 * on the device and return the screen text after checking it holds no CRASH, and the assertions
 * search that text. Some tests change the Shop data before launch through the setup delegate, or
 * in the middle of a test, to make the API answer differently.
 */
using System.Linq;
using AndroidHost;
using Xunit;
using static QuavoRo.Tests.AppSession;

namespace QuavoRo.Tests
{
    /// <summary>
    /// The Forms app's account and checkout jobs, from the start on the device, against the shop
    /// API.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Asserts that the screen shows a warning dialog with the given message, then taps OK so
        /// the next step can act on the page. With an empty warning, as in the account-deletion
        /// test, only the dialog prefix is checked, so any warning passes.
        /// </summary>
        private static void Dismiss(string screen, string warning)
        {
            Assert.Contains("dialog: Uyarı: " + warning, screen);
            Tap("Tamam");
        }

        [Fact]
        public void Login_checks_its_fields_shows_the_api_s_refusals_and_signs_in()
        {
            using (new AppSession())
            {
                Tap("Daha Fazla");
                Tap("Giriş Yap");
                // The app checks fields in order: email required, email format, password required.
                // Only after those pass does the wrong password reach the API, and its refusal is
                // shown in the same kind of dialog.
                Dismiss(Tap("LoginFrame"), "E-posta alanı zorunludur.");
                Type("EmailEntry", "ayse");
                Dismiss(Tap("LoginFrame"), "Geçerli bir e-posta adresi girin.");
                Type("EmailEntry", "ayse@example.com");
                Dismiss(Tap("LoginFrame"), "Şifre alanı zorunludur.");
                Type("PasswordEntry", "yanlis");
                Dismiss(Tap("LoginFrame"), "E-posta adresi veya şifre hatalı.");
                Tap("Şifremi Unuttum");
                // WaitFor blocks until the screen text contains the given string. After Back only
                // the password is retyped, so the test relies on the login page keeping the email
                // entered earlier.
                Assert.Contains("Web/LostPassword", Phone.WaitFor("LostPassword"));
                Back();
                Type("PasswordEntry", "Demo1234");
                var screen = Tap("LoginFrame");
                Assert.Contains("page: HomePage", screen);
                // The More tab's status label changes from the login text to the account text only
                // once a customer is signed in.
                Assert.Contains("AccountStatusLabel: Hesabım", Tap("Daha Fazla"));
            }
        }

        [Fact]
        public void A_login_waiting_for_activation_says_so_and_signs_nobody_in()
        {
            using (new AppSession())
            {
                // A customer waiting for activation gets an information dialog and stays on the
                // More page.
                var screen = Login("bekleyen@example.com");
                Assert.Contains("page: MorePage", screen);
                Assert.Contains("dialog: Bilgi: Hesabınız henüz etkinleştirilmedi.", screen);
                Tap("Tamam");
                Assert.Contains("AccountStatusLabel: Giriş Yap", Screen());
            }
        }

        [Fact]
        public void Register_checks_fields_phone_and_consents_opens_the_terms_and_shows_the_api_s_message()
        {
            // The setup runs before the app launches, so the register form treats the phone field
            // as mandatory from the start.
            using (var app = new AppSession(shop => shop.Data.Store.Settings.RegisterMobileRequired = true))
            {
                Tap("Daha Fazla");
                Tap("Giriş Yap");
                Tap("RegisterLayout");
                Dismiss(Tap("RegisterFrame"), "Ad alanı zorunludur.");
                Type("FirstNameEntry", "Ali");
                Dismiss(Tap("RegisterFrame"), "Soyad alanı zorunludur.");
                Type("LastNameEntry", "Kaya");
                Type("EmailEntry", "ali");
                Dismiss(Tap("RegisterFrame"), "Geçerli bir e-posta adresi girin.");
                Type("EmailEntry", "ayse@example.com");
                Type("PasswordEntry", "Sifre123");
                Dismiss(Tap("RegisterFrame"), "Telefon alanı zorunludur.");
                Type("PhoneEntry", "5559998877");
                // The consents are checked after every field, terms first and privacy policy
                // second, and opening the terms page from its title does not check the box.
                Dismiss(Tap("RegisterFrame"), "Devam etmek için üyelik sözleşmesini kabul etmelisiniz.");
                Tap("TermsTitleLabel");
                Assert.Contains("Web/Terms", Phone.WaitFor("Web/Terms"));
                Back();
                Tap("TermsCheckBox");
                Dismiss(Tap("RegisterFrame"), "Devam etmek için gizlilik politikasını kabul etmelisiniz.");
                Tap("PrivacyPolicyCheckBox");
                // The seeded customer's email passes every local check and is refused only by the
                // API, as an existing account.
                Dismiss(Tap("RegisterFrame"), "Bu e-posta adresi ile kayıtlı bir üyelik var.");
                Type("EmailEntry", "ali@example.com");
                Assert.Contains("page: LoginPage", Tap("RegisterFrame"));
                // A successful registration returns to the login page, and the shop data holds the
                // new customer with the typed phone.
                Assert.Contains(app.Shop.Data.Customers, c => c.Email == "ali@example.com" && c.Phone == "5559998877");
            }
        }

        [Fact]
        public void Account_info_shows_the_profile_updates_it_logs_out_and_deletes_after_confirming()
        {
            using (var app = new AppSession())
            {
                Login();
                Tap("Daha Fazla");
                Assert.Contains("FullNameTitleLabel: Ayşe Yılmaz", Tap("Hesabım"));
                // The update form fills the first name in upper case while the title shows it in
                // mixed case. After the update, the title shows the typed first name and the last
                // name in upper case, as the form held it.
                Assert.Contains("[FirstNameEntry: AYŞE]", Tap("Hesap Bilgilerimi Güncelle"));
                Type("FirstNameEntry", "");
                Dismiss(Tap("UpdateFrame"), "Ad alanı zorunludur.");
                Type("FirstNameEntry", "Ayşegül");
                Assert.Contains("dialog: Bilgi: Hesap bilgileriniz güncellendi.", Tap("UpdateFrame"));
                Tap("Tamam");
                Assert.Contains("FullNameTitleLabel: Ayşegül YILMAZ", Back());
                Tap("Çıkış Yap");
                // Answering no to the logout confirmation keeps the session, so the second logout
                // must show the same confirmation again.
                Tap("Hayır");
                Assert.Contains("dialog: Onay: Çıkış yapmak istediğinize emin misiniz?", Tap("Çıkış Yap"));
                Tap("Evet");
                Assert.Contains("AccountStatusLabel: Giriş Yap", Tap("Daha Fazla"));

                Login();
                Tap("Daha Fazla");
                Tap("Hesabım");
                Tap("Hesap Bilgilerimi Güncelle");
                var customer = app.Shop.Data.Customers.Single(c => c.Email == "ayse@example.com");
                // Changing the customer's email on the server while the app is still signed in
                // makes the API refuse the delete. The page stays on the update form, and the
                // email is restored so that the second delete succeeds.
                customer.Email = "ayse.yilmaz@example.com";
                Tap("Hesabımı Sil");
                var refused = Tap("Evet");
                Assert.Contains("page: UpdateAccountPage", refused);
                Dismiss(refused, "");
                customer.Email = "ayse@example.com";
                Assert.Contains("dialog: Onay: Hesabınızı silmek istediğinize emin misiniz?", Tap("Hesabımı Sil"));
                Tap("Evet");
                // A confirmed delete removes the customer from the shop and signs the app out.
                Assert.DoesNotContain(app.Shop.Data.Customers, c => c.Email == "ayse@example.com");
                Assert.Contains("AccountStatusLabel: Giriş Yap", Tap("Daha Fazla"));
            }
        }

        [Fact]
        public void Addresses_are_added_with_the_country_s_form_updated_from_the_api_and_deleted()
        {
            using (var app = new AppSession())
            {
                Login();
                Tap("Daha Fazla");
                Tap("Hesabım");
                Assert.Contains("Moda Cad. No: 5", Tap("Adreslerim"));
                Tap("Yeni Adres Ekle");
                // The save form checks title, then country, then province, then the VAT number.
                Dismiss(Tap("SaveFrame"), "Adres Başlığı alanı zorunludur.");
                Type("TitleEntry", "İş");
                Type("FirstNameEntry", "Ayşe");
                Type("LastNameEntry", "Yılmaz");
                Type("Street1Entry", "Bağdat Cad. 10");
                Dismiss(Tap("SaveFrame"), "Ülke alanı zorunludur.");
                Tap("CountryLabel");
                // For this country the province becomes a free-text entry with a placeholder
                // instead of a picker label. Switching back to Türkiye restores the picker, which
                // the province check then needs.
                var screen = Tap("Almanya");
                Assert.Contains("[StateProvinceEntry: (İl)]", screen);
                Assert.DoesNotContain("StateProvinceLabel", screen);
                Tap("CountryLabel");
                Tap("Türkiye");
                Dismiss(Tap("SaveFrame"), "İl alanı zorunludur.");
                Tap("StateProvinceLabel");
                Tap("Ankara");
                Tap("CityTownLabel");
                Assert.Contains("CityTownLabel: Çankaya", Tap("Çankaya"));
                Type("PhoneEntry", "5550000000");
                Type("VatNumberEntry", "123");
                // A three-digit number is rejected and the eleven-digit one accepted.
                Dismiss(Tap("SaveFrame"), "T.C. Kimlik / Vergi No alanı geçerli değil.");
                Type("VatNumberEntry", "12345678901");
                Assert.Contains("Bağdat Cad. 10", Tap("SaveFrame"));
                Assert.Contains(app.Shop.Addresses, a => a.Name == "İş" && a.CityTownName == "Çankaya");

                // The edit icon opens the seeded address with its street filled in, and deleting
                // it after confirmation leaves only the newly added address.
                Assert.Contains("[Street1Entry: Moda Cad. No: 5]", Tap("edit_icon.svg"));
                Type("Street1Entry", "Moda Cad. No: 7");
                Assert.Contains("Moda Cad. No: 7", Tap("SaveFrame"));
                Assert.Contains("dialog: Onay: Adresi silmek istediğinize emin misiniz?", Tap("delete.svg"));
                Assert.DoesNotContain("Moda Cad.", Tap("Evet"));
                Assert.Single(app.Shop.Addresses);
            }
        }

        [Fact]
        public void Checkout_from_the_cart_logs_in_picks_addresses_and_shipping_and_pays_on_the_redirect_page()
        {
            // Turning off additional delivery info makes confirming the shipping option go
            // straight to the payment redirect page.
            using (var app = new AppSession(shop => shop.Data.Store.Settings.UseAdditionalDeliveryInfo = false))
            {
                Tap("AddToCartLayout#3");
                Tap("Sepetim");
                // Confirming the cart while signed out leads to the login page, and signing in
                // there returns to the cart, not the home page.
                Assert.Contains("page: LoginPage", Tap("Sepeti Onayla"));
                Type("EmailEntry", "ayse@example.com");
                Type("PasswordEntry", "Demo1234");
                Assert.Contains("page: CartPage", Tap("LoginFrame"));
                Tap("Sepeti Onayla");
                Tap("SameAddressCheckBox");
                // With the same-address box toggled, choosing the delivery address opens a
                // separate billing address selection.
                Assert.Contains("page: AddressSelectionPage \"Fatura Adresi Seçin\"", Tap("Teslimat Adresi Olarak Seç"));
                var screen = Tap("Fatura Adresi Olarak Seç");
                Assert.Contains("ShippingNameLabel: Hızlı Kargo", screen);
                // Confirming without choosing a shipping option is refused on the device.
                Dismiss(Tap("Kargo Seçeneğini Onayla"), "Lütfen bir kargo seçeneği seçin.");
                Tap("Hızlı Kargo");
                Tap("Kargo Seçeneğini Onayla");
                Assert.Contains("[Pay] [Cancel]", Phone.WaitFor("[Pay]"));
                Tap("Cancel");
                Dismiss(Screen(), "Ödeme işlemi iptal edildi.");
                // Cancelling on the redirect page shows a warning and marks the order Cancelled in
                // the shop.
                Assert.Equal("Cancelled", app.Shop.Orders.Single().Status);

                Tap("Kargo Seçeneğini Onayla");
                Phone.WaitFor("[Pay]");
                Tap("Pay");
                // The second attempt creates another order, so the paid one is the last and the
                // cancelled one stays. The completed page gets a longer wait.
                Assert.Contains("page: CheckoutCompletedPage", Phone.WaitFor("Tebrikler", 20));
                Assert.Contains("[*Ana Sayfa] [Kategoriler] [Sepetim] [Daha Fazla]", Tap("OkFrame"));
                Assert.Equal("Paid", app.Shop.Orders.Last().Status);
                Assert.Empty(app.Shop.Carts);
                Assert.Contains("StartShoppingLabel: Alışverişe Başla", Tap("Sepetim"));
            }
        }

        [Fact]
        public void Delivery_info_checks_the_date_and_the_time_slot_and_sends_them_with_the_gift_note()
        {
            // A late slot is inserted first, and the test expects it to be reported as already
            // past for the preselected date.
            using (var app = new AppSession(shop => shop.Data.ShippingTimes.Insert(0, "23:00-00:00")))
            {
                Login();
                Tap("AddToCartLayout#3");
                Tap("Sepetim");
                Tap("Sepeti Onayla");
                Tap("Teslimat Adresi Olarak Seç");
                Tap("Hızlı Kargo");
                Assert.Contains("page: AdditionalDeliveryInfoPage", Tap("Kargo Seçeneğini Onayla"));
                Dismiss(Tap("Ödemeye Geç"), "Teslimat Saati alanı zorunludur.");
                Pick("ShippingTimePicker", "23:00-00:00");
                Dismiss(Tap("Ödemeye Geç"), "Seçtiğiniz teslimat saati geçti.");
                // The 31st of month 2 does not exist and is reported as a missing day.
                Pick("DayPicker", "31");
                Pick("MonthPicker", "2");
                Dismiss(Tap("Ödemeye Geç"), "Gün alanı zorunludur.");
                var today = System.DateTime.UtcNow;
                Pick("DayPicker", "1");
                Pick("MonthPicker", "1");
                // The first day of the first month of the current year is past on every day but
                // the first of the year, so the warning is expected only then. Moving to next year
                // makes the date valid.
                if (today.DayOfYear > 1)
                {
                    Dismiss(Tap("Ödemeye Geç"), "Geçmiş bir tarih seçilemez.");
                }
                Pick("YearPicker", (today.Year + 1).ToString());
                Pick("ShippingTimePicker", "09:00-12:00");
                Type("GiftNoteEditor", "İyi ki doğdun!");
                Tap("Ödemeye Geç");
                Assert.Contains("[Pay] [Cancel]", Phone.WaitFor("[Pay]"));
                var order = app.Shop.Orders.Single();
                // The order stores the date with unpadded month and day, so next year's first day
                // of the first month reads as that year followed by -1-1.
                Assert.Equal((today.Year + 1) + "-1-1", order.DeliveryDate);
                Assert.Equal("09:00-12:00", order.ShippingTime);
                Assert.Equal("İyi ki doğdun!", order.GiftNote);
            }
        }

        [Fact]
        public void An_expired_session_clears_the_login_and_the_cart_and_says_so()
        {
            using (var app = new AppSession())
            {
                Login();
                Tap("AddToCartLayout#3");
                // Clearing the server's sessions makes the next account request fail with an
                // expired-session warning.
                app.Shop.Sessions.Clear();
                Tap("Daha Fazla");
                Dismiss(Tap("Hesabım"), "Oturumunuzun süresi doldu. Lütfen tekrar giriş yapın.");
                var user = Container.Resolve<Services.IUserService>();
                Assert.Null(user.Customer);
                // The app's user service is resolved from its container to check that the customer
                // and both tokens were cleared on the device.
                Assert.True(string.IsNullOrEmpty(user.SessionToken));
                Assert.True(string.IsNullOrEmpty(user.CartToken));
                Assert.Contains("[Sepetim]", Screen());
            }
        }

        [Fact]
        public void Changing_the_language_reloads_the_app_in_it()
        {
            using (new AppSession())
            {
                Tap("Daha Fazla");
                Tap("Dil Seçimi");
                // Choosing English reloads the app on the home page with English titles and tabs,
                // and choosing Turkish from the English menu switches back.
                var screen = Tap("İngilizce");
                Assert.Contains("page: HomePage \"Home\"", screen);
                Assert.Contains("tabs: [*Home] [Categories] [My Cart] [More]", screen);
                Tap("More");
                Tap("Language");
                Assert.Contains("tabs: [*Ana Sayfa]", Tap("Turkish"));
            }
        }
    }
}
