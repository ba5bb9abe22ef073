// Stand-in for the shop's web API, a server that can't be had here. It answers every endpoint
// ShopService calls under /v1/, with 002's DTOs as JSON, from an in-memory shop loaded from
// seed.json beside it (Shop.cs holds the rules). A success is HTTP 200 with the DTO; a refusal is
// HTTP 400 with the same shape carrying ErrorCode and Message. It also serves the pages the app
// opens: the redirect payment page and its outcome pages, the external checkout page, the store's
// web pages and the images. "{base}" in the seed stands for this server's /v1/ URL.
// Start: dotnet run --project stubs/ShopApi -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using QuavoRo.DTO;

namespace QuavoRo.ShopApi
{
    public static class ShopApiHost
    {
        public static void Main(string[] args)
        {
            Create(args).app.Run();
        }

        /// <summary>
        /// Starts the server in this process on a free loopback port; returns its /v1/ URL.
        /// </summary>
        public static (WebApplication App, Shop Shop, string BaseUrl) Start()
        {
            var (app, shop) = Create(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return (app, shop, address.TrimEnd('/') + "/v1/");
        }

        public static (WebApplication app, Shop shop) Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var shop = new Shop(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            Map(app, shop);
            return (app, shop);
        }

        private static string BaseUrl(HttpContext c)
        {
            return c.Request.Scheme + "://" + c.Request.Host + "/v1/";
        }

        private static string P(HttpContext c, string name)
        {
            var value = c.Request.HasFormContentType ? c.Request.Form[name].FirstOrDefault() : null;
            return value ?? c.Request.Query[name].FirstOrDefault();
        }

        private static bool Flag(HttpContext c, string name)
        {
            return bool.TryParse(P(c, name), out var value) && value;
        }

        private static int Int(HttpContext c, string name, int fallback)
        {
            return int.TryParse(P(c, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : fallback;
        }

        private static decimal Quantity(HttpContext c)
        {
            return decimal.TryParse(P(c, "quantity"), NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : throw new ApiError(ErrorCode.Generic, "Miktar geçersiz.");
        }

        private static DateTime? Date(HttpContext c, string name)
        {
            return DateTime.TryParse(P(c, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : (DateTime?)null;
        }

        private static int? Gender(HttpContext c)
        {
            return int.TryParse(P(c, "gender"), out var value) ? value : (int?)null;
        }

        private static Task Json(HttpContext c, int status, object value)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/json; charset=utf-8";
            return c.Response.WriteAsync(JsonSerializer.Serialize(value, value.GetType(), Shop.Json).Replace("{base}", BaseUrl(c)));
        }

        private static Task Html(HttpContext c, string title, string body)
        {
            c.Response.ContentType = "text/html; charset=utf-8";
            return c.Response.WriteAsync("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode(title) + "</h1>" + body.Replace("{base}", BaseUrl(c)) + "</body></html>");
        }

        /// <summary>
        /// One API endpoint: the store ID is checked, the shop is locked while the handler runs,
        /// and a refusal becomes HTTP 400.
        /// </summary>
        private static void Api(WebApplication app, Shop shop, string method, string path, Func<HttpContext, object> handler)
        {
            app.MapMethods("/v1/" + path, new[] { method }, async (HttpContext c) =>
            {
                if (c.Request.HasFormContentType)
                {
                    await c.Request.ReadFormAsync();
                }
                object result;
                try
                {
                    lock (shop)
                    {
                        shop.CheckStore(P(c, "storeID"));
                        result = handler(c);
                    }
                }
                catch (ApiError e)
                {
                    await Json(c, 400, new BaseResponse(e.Code, e.Text));
                    return;
                }
                await Json(c, 200, result);
            });
        }

        private static BaseResponse<T> Data<T>(T value)
        {
            return new BaseResponse<T> { Data = value };
        }

        private static void Map(WebApplication app, Shop shop)
        {
            CustomerRow Customer(HttpContext c) => shop.Customer(P(c, "sessionToken"));
            Cart Cart(HttpContext c) => shop.Cart(P(c, "cartToken"));

            // Store
            app.MapPost("/v1/Store/GetByCode", async (HttpContext c) =>
            {
                await c.Request.ReadFormAsync();
                lock (shop)
                {
                    if (!string.Equals(P(c, "storeCode"), shop.Data.StoreCode, StringComparison.OrdinalIgnoreCase))
                    {
                        return Json(c, 400, new BaseResponse((int)ErrorCode.InvalidStoreCode));
                    }
                    var preview = new StorePreviewDTO { Store = shop.StoreDetail(), Logo = shop.Data.Logo, LogoHeader = shop.Data.Logo, Splash = shop.Data.Logo, SplashTall = shop.Data.Logo };
                    return Json(c, 200, Data(preview));
                }
            });
            Api(app, shop, "GET", "Store/Detail", c =>
            {
                var customerID = shop.CustomerOrNull(P(c, "sessionToken"));
                var customer = shop.Data.Customers.FirstOrDefault(x => x.ID == customerID);
                return new StoreResponse { Store = shop.StoreDetail(), Update = shop.Data.Update, Customer = customer == null ? null : Shop.Public(customer) };
            });
            Api(app, shop, "GET", "Store/GetHomePageWidgets", c => Data(shop.Widgets()));
            Api(app, shop, "POST", "Notification/SubscribePush", c =>
            {
                if (string.IsNullOrEmpty(P(c, "deviceToken")))
                {
                    throw new ApiError(ErrorCode.Generic, "Cihaz anahtarı eksik.");
                }
                shop.PushSubscriptions.Add((byte.Parse(P(c, "deviceType"), CultureInfo.InvariantCulture), P(c, "deviceToken")));
                return new BaseResponse();
            });

            // Catalogue
            Api(app, shop, "GET", "Category/List", c => Data(shop.Categories(P(c, "parentCategoryID"))));
            Api(app, shop, "GET", "Product/Search", c => Data(shop.Search(P(c, "categoryID"), P(c, "searchText"), P(c, "filterList"), Flag(c, "isAll"), P(c, "sort"), P(c, "order"), Int(c, "pageIndex", 0), Int(c, "pageCount", 40))));
            Api(app, shop, "GET", "Product/Detail", c => Data(shop.ProductDetail(P(c, "productID"), shop.CustomerOrNull(P(c, "sessionToken")))));
            Api(app, shop, "GET", "Product/AdditionalContent", c => Data(shop.AdditionalContent(P(c, "productID"), P(c, "ID"))));
            Api(app, shop, "GET", "Product/Reviews", c => Data(shop.Product(P(c, "productID")).Reviews));
            Api(app, shop, "GET", "Product/FavouritedProducts", c =>
            {
                var customer = Customer(c);
                return Data(shop.Favourites.Where(f => f.CustomerID == customer.ID).Select(shop.FavouriteDTO).ToList());
            });
            Api(app, shop, "POST", "Product/AddFavouritedProduct", c => Data(shop.AddFavourite(Customer(c), P(c, "productID"))));
            Api(app, shop, "GET", "Product/DeleteFavouritedProduct", c =>
            {
                shop.DeleteFavourite(Customer(c), P(c, "favouritedProductID"));
                return new BaseResponse();
            });
            Api(app, shop, "POST", "Product/StockAlert", c => new BaseResponse(0, shop.StockAlert(Customer(c), P(c, "productID"))));

            // Cart
            Api(app, shop, "POST", "Cart/Add", c => shop.AddToCart(P(c, "cartToken"), P(c, "productVariantID"), Quantity(c), P(c, "customFieldValues")));
            Api(app, shop, "GET", "Cart", c => Data(shop.Totals(Cart(c))));
            Api(app, shop, "POST", "Cart/Update", c => shop.UpdateCart(P(c, "cartToken"), P(c, "cartItemID"), Quantity(c)));
            Api(app, shop, "POST", "Cart/Remove", c => shop.RemoveFromCart(P(c, "cartToken"), P(c, "cartItemID")));
            Api(app, shop, "POST", "Cart/AddCoupon", c =>
            {
                shop.AddCoupon(P(c, "cartToken"), P(c, "couponCode"));
                return new BaseResponse();
            });
            Api(app, shop, "POST", "Cart/RemoveCoupon", c =>
            {
                var cart = Cart(c);
                cart.CouponCode = null;
                return Data(shop.Totals(cart));
            });
            Api(app, shop, "GET", "Cart/ItemCount", c => shop.ItemCount(P(c, "cartToken")));

            // Addresses
            Api(app, shop, "GET", "Address/Countries", c => Data(shop.Data.Countries));
            Api(app, shop, "GET", "Address/StateProvinces", c => Data(shop.Data.StateProvinces.Where(s => s.CountryID == P(c, "countryID")).Select(s => new StateProvinceDTO { ID = s.ID, Name = s.Name, Abbreviation = s.Abbreviation }).ToList()));
            Api(app, shop, "GET", "Address/CityTowns", c => Data(shop.Data.CityTowns.Where(x => x.StateProvinceID == P(c, "stateProvinceID")).Select(x => new CityTownDTO { ID = x.ID, Name = x.Name }).ToList()));
            Api(app, shop, "GET", "Address/List", c =>
            {
                var customer = Customer(c);
                return Data(shop.Addresses.Where(a => a.CustomerID == customer.ID).Cast<CustomerAddressDTO>().ToList());
            });
            Api(app, shop, "GET", "Address/Detail", c => Data<CustomerAddressDTO>(shop.Address(Customer(c), P(c, "addressID"))));
            Api(app, shop, "POST", "Address/Add", c =>
            {
                var address = new AddressRow { ID = shop.NewID(), CustomerID = Customer(c).ID };
                shop.FillAddress(address, name => P(c, name));
                shop.Addresses.Add(address);
                return new BaseResponse();
            });
            Api(app, shop, "POST", "Address/Update", c =>
            {
                var address = shop.Address(Customer(c), P(c, "addressID"));
                var changed = new AddressRow { ID = address.ID, CustomerID = address.CustomerID };
                shop.FillAddress(changed, name => P(c, name));
                shop.Addresses[shop.Addresses.IndexOf(address)] = changed;
                return new BaseResponse();
            });
            Api(app, shop, "POST", "Address/Delete", c =>
            {
                shop.Addresses.Remove(shop.Address(Customer(c), P(c, "addressID")));
                return new BaseResponse();
            });

            // Shipping and checkout
            Api(app, shop, "GET", "Shipping/List", c => Data(shop.ShippingMethods(shop.Address(Customer(c), P(c, "shippingAddressID"))).Cast<ShippingMethodDTO>().ToList()));
            Api(app, shop, "GET", "Checkout/GetAdditionalDeliveryInfo", c =>
            {
                var customer = Customer(c);
                shop.ShippingMethod(shop.Address(customer, P(c, "shippingAddressID")), P(c, "shippingMethodID"));
                return Data(shop.DeliveryInfo());
            });
            Api(app, shop, "GET", "Checkout", c =>
            {
                var customer = Customer(c);
                var cart = shop.Totals(Cart(c));
                var shipping = shop.ShippingMethod(shop.Address(customer, P(c, "shippingAddressID")), P(c, "shippingMethodID"));
                shop.Address(customer, P(c, "billingAddressID"));
                cart.Total += shipping.Cost ?? 0;
                return Data(new CheckoutInfoDTO { PaymentMethods = shop.Data.PaymentMethods, Cart = cart, ShippingMethod = shipping, CustomFields = shop.Data.CheckoutCustomFields });
            });
            Api(app, shop, "POST", "Checkout", c => Data(Checkout(c, shop, Customer(c), Cart(c))));
            Api(app, shop, "POST", "Checkout/ComplateRedirectPayment", c =>
            {
                var customer = Customer(c);
                var order = shop.Orders.FirstOrDefault(o => o.ID == P(c, "orderID") && o.CustomerID == customer.ID) ?? throw new ApiError(ErrorCode.Generic, "Sipariş bulunamadı.");
                if (Flag(c, "isSuccess"))
                {
                    shop.Pay(order);
                }
                else if (order.Status == "PendingPayment")
                {
                    order.Status = "Cancelled";
                }
                return new BaseResponse();
            });
            Api(app, shop, "GET", "Checkout/GetExternal", c =>
            {
                var cart = Cart(c);
                if (cart.Items.Count == 0)
                {
                    throw new ApiError(ErrorCode.Generic, "Sepet boş.");
                }
                return Data(new ExternalCheckoutDTO
                {
                    RedirectUrl = "{base}ExternalCheckout/Start",
                    SuccessUrl = "{base}ExternalCheckout/Success",
                    Cookies = new List<CookieDTO> { new CookieDTO { Name = "CartToken", Value = cart.Token, Domain = c.Request.Host.Host } }
                });
            });

            // Accounts
            Api(app, shop, "POST", "Account/Login", c => shop.Login(P(c, "email"), P(c, "password")));
            Api(app, shop, "GET", "Account/Profile", c => Data(Shop.Public(Customer(c))));
            Api(app, shop, "GET", "Account/DeleteAccount", c => Data(shop.DeleteAccount(Customer(c), P(c, "email"))));
            Api(app, shop, "POST", "Account/UpdateProfile", c => Data(shop.UpdateProfile(Customer(c), P(c, "firstName"), P(c, "lastName"), P(c, "phone"), Date(c, "birthDate"), Gender(c), Flag(c, "isMarketingAllowed"))));
            Api(app, shop, "POST", "Account/Register", c => shop.Register(P(c, "deviceToken"), P(c, "firstName"), P(c, "lastName"), P(c, "email"), P(c, "password"), P(c, "phone"), Date(c, "birthDate"), Gender(c), Flag(c, "isMarketingAllowed")));
            Api(app, shop, "GET", "Account/GetLoginCookies", c =>
            {
                Customer(c);
                return Data(shop.LoginCookies(P(c, "sessionToken"), c.Request.Host.Host));
            });

            // Pages and locations
            Api(app, shop, "GET", "Page/Get", c =>
            {
                var page = JsonSerializer.Deserialize<PageDTO>(JsonSerializer.Serialize(shop.Page(P(c, "ID")), Shop.Json), Shop.Json);
                if (page.IsLoginRequired)
                {
                    Customer(c);
                    page.Cookies = shop.LoginCookies(P(c, "sessionToken"), c.Request.Host.Host);
                }
                return Data(page);
            });
            Api(app, shop, "GET", "Location/List", c => Data(shop.Data.Locations));
            Api(app, shop, "GET", "Location/Get", c =>
            {
                var id = P(c, "ID");
                var location = string.IsNullOrEmpty(id) ? shop.Data.Locations.FirstOrDefault() : shop.Data.Locations.FirstOrDefault(l => l.ID == id);
                return Data(location ?? throw new ApiError(ErrorCode.Generic, "Mağaza bulunamadı."));
            });

            MapWeb(app, shop);
        }

        /// <summary>
        /// Places the order. A payment method that redirects (or none, as the Forms app sends)
        /// answers with the payment page; a card is charged at once; a manual method just places
        /// the order. Stock and cart are used up when the order is paid.
        /// </summary>
        private static CheckoutResultDTO Checkout(HttpContext c, Shop shop, CustomerRow customer, Cart cart)
        {
            if (cart.Items.Count == 0)
            {
                throw new ApiError(ErrorCode.Generic, "Sepet boş.");
            }
            var shippingAddress = shop.Address(customer, P(c, "shippingAddressID"));
            shop.Address(customer, P(c, "billingAddressID"));
            var shipping = shop.ShippingMethod(shippingAddress, P(c, "shippingMethodID"));
            foreach (var row in cart.Items)
            {
                var (_, variant) = shop.Variant(row.VariantID);
                if (variant.StockEnabled && row.Quantity > variant.StockQuantity)
                {
                    throw new ApiError(ErrorCode.OutOfStock);
                }
            }
            var paymentMethodID = P(c, "paymentMethodID");
            var payment = paymentMethodID == null ? null : shop.Data.PaymentMethods.FirstOrDefault(m => m.ID == paymentMethodID) ?? throw new ApiError(ErrorCode.Generic, "Ödeme yöntemi bulunamadı.");
            var order = new Order
            {
                ID = shop.NewID(),
                CustomerID = customer.ID,
                CartToken = cart.Token,
                Items = cart.Items.Select(i => new CartItemRow { ID = i.ID, VariantID = i.VariantID, Quantity = i.Quantity, CustomFieldValues = i.CustomFieldValues }).ToList(),
                Total = shop.Totals(cart).Total + (shipping.Cost ?? 0),
                ShippingAddressID = shippingAddress.ID,
                BillingAddressID = P(c, "billingAddressID"),
                ShippingMethodID = shipping.ID,
                PaymentMethodID = paymentMethodID,
                DeliveryDate = P(c, "shippingDateYear") == null ? null : P(c, "shippingDateYear") + "-" + P(c, "shippingDateMonth") + "-" + P(c, "shippingDateDay"),
                ShippingTime = P(c, "shippingTime"),
                GiftNote = P(c, "giftNote"),
                PaymentToken = Guid.NewGuid().ToString("N"),
                Status = "PendingPayment"
            };
            if (payment != null && payment.PaymentMethodType == (int)PaymentMethodType.Standard)
            {
                var month = Int(c, "creditCardExpireMonth", 0);
                var year = Int(c, "creditCardExpireYear", 0);
                if (year < 100)
                {
                    year += 2000;
                }
                if (string.IsNullOrWhiteSpace(P(c, "creditCardOwner")) || !Shop.IsCardNumber(P(c, "creditCardNumber")) || month < 1 || month > 12
                    || new DateTime(year, month, 1).AddMonths(1) <= DateTime.UtcNow || (P(c, "creditCardCvv") ?? "").Length < 3)
                {
                    throw new ApiError(ErrorCode.CreditCardPaymentFailed);
                }
            }
            shop.Orders.Add(order);
            if (payment == null || payment.PaymentMethodType == (int)PaymentMethodType.Redirection)
            {
                return new CheckoutResultDTO
                {
                    OrderID = order.ID,
                    RedirectPayment = new RedirectPaymentDTO
                    {
                        RedirectUrl = "{base}Payment/" + order.ID,
                        SuccessUrl = "{base}Payment/" + order.ID + "/Success",
                        CancelUrl = "{base}Payment/" + order.ID + "/Cancel",
                        FailUrl = "{base}Payment/" + order.ID + "/Fail",
                        Cookies = new List<CookieDTO> { new CookieDTO { Name = "PaymentSession", Value = order.PaymentToken, Domain = c.Request.Host.Host } },
                        ComplatePayment = true
                    }
                };
            }
            shop.Pay(order);
            return new CheckoutResultDTO { OrderID = order.ID };
        }

        /// <summary>
        /// The web pages the app opens: payment, external checkout, store pages and images.
        /// </summary>
        private static void MapWeb(WebApplication app, Shop shop)
        {
            Order PaidOrder(HttpContext c, string id)
            {
                var order = shop.Orders.FirstOrDefault(o => o.ID == id);
                return order != null && c.Request.Cookies["PaymentSession"] == order.PaymentToken ? order : null;
            }

            app.MapGet("/v1/Payment/{id}", (HttpContext c, string id) =>
            {
                lock (shop)
                {
                    var order = PaidOrder(c, id);
                    if (order == null)
                    {
                        return Html(c, "Payment", "<p>The payment session was not found.</p><p><a href=\"{base}Payment/" + id + "/Fail\">Back to the shop</a></p>");
                    }
                    return Html(c, "Payment", "<p>Order " + order.ID + ": " + order.Total.ToString("0.00", CultureInfo.InvariantCulture) + "</p>"
                        + "<p><a href=\"{base}Payment/" + id + "/Success\">Pay</a></p><p><a href=\"{base}Payment/" + id + "/Cancel\">Cancel</a></p>");
                }
            });
            app.MapGet("/v1/Payment/{id}/{outcome}", (HttpContext c, string id, string outcome) =>
            {
                lock (shop)
                {
                    var order = PaidOrder(c, id);
                    if (order != null && outcome == "Success")
                    {
                        shop.Pay(order);
                    }
                    else if (order != null && order.Status == "PendingPayment")
                    {
                        order.Status = "Cancelled";
                    }
                    return Html(c, "Payment", "<p>" + (order?.Status == "Paid" ? "The payment is complete." : "The payment was not made.") + "</p>");
                }
            });
            app.MapGet("/v1/ExternalCheckout/Start", (HttpContext c) =>
            {
                lock (shop)
                {
                    var known = c.Request.Cookies["CartToken"] is string token && shop.Carts.ContainsKey(token);
                    return Html(c, "Checkout", known ? "<p><a href=\"{base}ExternalCheckout/Success\">Place the order</a></p>" : "<p>The cart was not found.</p>");
                }
            });
            app.MapGet("/v1/ExternalCheckout/Success", (HttpContext c) =>
            {
                lock (shop)
                {
                    if (c.Request.Cookies["CartToken"] is string token && shop.Carts.TryGetValue(token, out var cart))
                    {
                        var order = new Order { ID = shop.NewID(), CartToken = token, Items = cart.Items.ToList(), Total = shop.Totals(cart).Total, Status = "PendingPayment" };
                        shop.Orders.Add(order);
                        shop.Pay(order);
                    }
                    return Html(c, "Checkout", "<p>Thank you for your order.</p>");
                }
            });
            app.MapGet("/v1/Web/{name}", (HttpContext c, string name) =>
            {
                lock (shop)
                {
                    if (name == "Account")
                    {
                        var customerID = shop.CustomerOrNull(c.Request.Cookies["LoginSession"]);
                        var customer = shop.Data.Customers.FirstOrDefault(x => x.ID == customerID);
                        return Html(c, "My Orders", customer == null ? "<p>Please log in.</p>"
                            : "<p>" + WebUtility.HtmlEncode(customer.FirstName + " " + customer.LastName) + ": " + shop.Orders.Count(o => o.CustomerID == customer.ID && o.Status == "Paid") + " orders</p>");
                    }
                    return Html(c, name, "<p>" + WebUtility.HtmlEncode(shop.Data.Store.Name) + " — " + WebUtility.HtmlEncode(name) + "</p>");
                }
            });
            app.MapGet("/v1/Images/{name}", (HttpContext c, string name) =>
            {
                c.Response.ContentType = "image/png";
                return c.Response.Body.WriteAsync(Convert.FromBase64String(shop.Data.Logo)).AsTask();
            });
        }
    }
}
