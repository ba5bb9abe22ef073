// Stand-in for the shop's web API (see Program.cs): the in-memory shop, loaded from seed.json,
// and the rules the endpoints apply to it.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using QuavoRo.DTO;

namespace QuavoRo.ShopApi
{
    /// <summary>
    /// A refusal: answered as HTTP 400 with ErrorCode and Message.
    /// </summary>
    public class ApiError : Exception
    {
        public int Code { get; }

        public string Text { get; }

        public ApiError(ErrorCode code, string text = null) : base(text ?? code.ToString())
        {
            Code = (int)code;
            Text = text;
        }
    }

    public class CategoryRow
    {
        public string ID { get; set; }
        public string ParentID { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public CategoryImageDTO Image { get; set; }
    }

    public class ProductRow : ProductDTO
    {
        public List<string> CategoryIDs { get; set; } = new List<string>();
        public string BrandID { get; set; }
        /// <summary>Filter name to the IDs of the values the product has (colour, size, attributes).</summary>
        public Dictionary<string, List<string>> FilterValues { get; set; } = new Dictionary<string, List<string>>();
        public List<ProductReviewDTO> Reviews { get; set; } = new List<ProductReviewDTO>();
        public List<string> RelatedIDs { get; set; } = new List<string>();
        public List<string> UpSellIDs { get; set; } = new List<string>();
        public List<string> CrossSellIDs { get; set; } = new List<string>();
    }

    public class CustomerRow : CustomerDTO
    {
        public string Password { get; set; }
        public CustomerStatus Status { get; set; } = CustomerStatus.Active;
        public string DeviceToken { get; set; }
    }

    public class StateRow : StateProvinceDTO
    {
        public string CountryID { get; set; }
    }

    public class CityRow : CityTownDTO
    {
        public string StateProvinceID { get; set; }
    }

    public class ShippingRow : ShippingMethodDTO
    {
        /// <summary>Countries served; empty means all.</summary>
        public List<string> CountryIDs { get; set; } = new List<string>();
    }

    public class CouponRow : CouponDTO
    {
        public decimal Percent { get; set; }
        public decimal MinSubTotal { get; set; }
    }

    public class AddressRow : CustomerAddressDTO
    {
        public string CustomerID { get; set; }
    }

    /// <summary>
    /// A value of a filter as the app sends it back: brand, size and colour values carry ID and
    /// Name, attribute values also Selected.
    /// </summary>
    public class FilterValue
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool Selected { get; set; }
    }

    public class CartItemRow
    {
        public string ID { get; set; }
        public string VariantID { get; set; }
        public decimal Quantity { get; set; }
        public string CustomFieldValues { get; set; }
    }

    public class Cart
    {
        public string Token { get; set; }
        public DateTime CreatedAt { get; set; }
        public List<CartItemRow> Items { get; } = new List<CartItemRow>();
        public string CouponCode { get; set; }
    }

    public class Order
    {
        public string ID { get; set; }
        public string CustomerID { get; set; }
        public string CartToken { get; set; }
        public List<CartItemRow> Items { get; set; }
        public decimal Total { get; set; }
        public string ShippingAddressID { get; set; }
        public string BillingAddressID { get; set; }
        public string ShippingMethodID { get; set; }
        public string PaymentMethodID { get; set; }
        public string DeliveryDate { get; set; }
        public string ShippingTime { get; set; }
        public string GiftNote { get; set; }
        public string PaymentToken { get; set; }
        /// <summary>PendingPayment, Paid or Cancelled.</summary>
        public string Status { get; set; }
    }

    public class Favourite
    {
        public string ExternalID { get; set; }
        public string CustomerID { get; set; }
        public string VariantID { get; set; }
    }

    /// <summary>
    /// What seed.json holds.
    /// </summary>
    public class Seed
    {
        public StoreDTO Store { get; set; }
        public string StoreCode { get; set; }
        public UpdateDTO Update { get; set; }
        public bool IsClosed { get; set; }
        public decimal TaxRate { get; set; }
        public string Logo { get; set; }
        public List<WidgetDTO> Widgets { get; set; }
        public List<CategoryRow> Categories { get; set; }
        public List<BrandDTO> Brands { get; set; }
        public List<ProductRow> Products { get; set; }
        public List<CustomerRow> Customers { get; set; }
        public List<CountryDTO> Countries { get; set; }
        public List<StateRow> StateProvinces { get; set; }
        public List<CityRow> CityTowns { get; set; }
        public List<ShippingRow> ShippingMethods { get; set; }
        public List<PaymentMethodDTO> PaymentMethods { get; set; }
        public List<CouponRow> Coupons { get; set; }
        public List<LocationDTO> Locations { get; set; }
        public List<string> ShippingTimes { get; set; }
        public AdditionalDeliveryInfoDTO AdditionalDeliveryInfo { get; set; }
        public List<CustomFieldDTO> CheckoutCustomFields { get; set; }
        public List<AddressRow> Addresses { get; set; }
    }

    public class Shop
    {
        public Seed Data { get; }
        public Dictionary<string, string> Sessions { get; } = new Dictionary<string, string>();
        public Dictionary<string, Cart> Carts { get; } = new Dictionary<string, Cart>();
        public List<AddressRow> Addresses { get; } = new List<AddressRow>();
        public List<Favourite> Favourites { get; } = new List<Favourite>();
        public List<Order> Orders { get; } = new List<Order>();
        public List<(string CustomerID, string VariantID)> StockAlerts { get; } = new List<(string, string)>();
        public List<(byte DeviceType, string DeviceToken)> PushSubscriptions { get; } = new List<(byte, string)>();
        private int _nextID = 1000;

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = null, PropertyNameCaseInsensitive = true };

        /// <summary>
        /// The store's language: search and the name order compare under it.
        /// </summary>
        private CultureInfo Culture => CultureInfo.GetCultureInfo(Data.Store.Language.Code);

        public Shop(string seedJson)
        {
            Data = JsonSerializer.Deserialize<Seed>(seedJson, Json);
            Addresses.AddRange(Data.Addresses);
        }

        public string NewID()
        {
            return (_nextID++).ToString(CultureInfo.InvariantCulture);
        }

        private static T Copy<T>(T value)
        {
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, Json), Json);
        }

        // ---- store and catalogue ----

        public void CheckStore(string storeID)
        {
            if (storeID != Data.Store.ID)
            {
                throw new ApiError(ErrorCode.InvalidStoreCode);
            }
            if (Data.IsClosed)
            {
                throw new ApiError(ErrorCode.Closed);
            }
        }

        public StoreDTO StoreDetail()
        {
            var store = Copy(Data.Store);
            store.RootCategories = Categories(null);
            store.HomePageWidgets = Widgets();
            store.LocationCount = Data.Locations.Count;
            return store;
        }

        /// <summary>
        /// The home widgets, with the product lists' products as they stand now.
        /// </summary>
        public List<WidgetDTO> Widgets()
        {
            var widgets = Copy(Data.Widgets);
            foreach (var list in widgets.Where(w => w.ProductListWidget != null).Select(w => w.ProductListWidget))
            {
                list.ProductList = list.ProductList.Select(p => ListItem(Product(p.ID))).ToList();
            }
            return widgets;
        }

        public List<CategoryDTO> Categories(string parentID)
        {
            return Data.Categories.Where(c => c.ParentID == (string.IsNullOrEmpty(parentID) ? null : parentID))
                .Select(c => new CategoryDTO { ID = c.ID, Name = c.Name, Icon = c.Icon, Image = c.Image, HasChild = Data.Categories.Any(x => x.ParentID == c.ID) })
                .ToList();
        }

        private IEnumerable<string> WithDescendants(string categoryID)
        {
            yield return categoryID;
            foreach (var child in Data.Categories.Where(c => c.ParentID == categoryID))
            {
                foreach (var id in WithDescendants(child.ID))
                {
                    yield return id;
                }
            }
        }

        public ProductRow Product(string productID)
        {
            return Data.Products.FirstOrDefault(p => p.ID == productID) ?? throw new ApiError(ErrorCode.Generic, "Ürün bulunamadı.");
        }

        public (ProductRow Product, ProductVariantDTO Variant) Variant(string variantID)
        {
            foreach (var product in Data.Products)
            {
                var variant = product.Variants.FirstOrDefault(v => v.ID == variantID);
                if (variant != null)
                {
                    return (product, variant);
                }
            }
            throw new ApiError(ErrorCode.Generic, "Ürün bulunamadı.");
        }

        private static bool InStock(ProductVariantDTO variant)
        {
            return !variant.StockEnabled || variant.StockQuantity > 0;
        }

        public ProductListDTO ListItem(ProductRow product)
        {
            var variant = product.Variants.First();
            return new ProductListDTO
            {
                ID = product.ID,
                Name = product.Name,
                Price = variant.Price,
                OldPrice = variant.OldPrice,
                Image = product.Images.FirstOrDefault(),
                Labels = new List<string>(),
                IsOutOfStock = !product.Variants.Any(InStock),
                Brand = Data.Brands.FirstOrDefault(b => b.ID == product.BrandID),
                HasVariant = product.Options.Count > 0,
                ExternalID = variant.ID,
                StockSetting = product.StockSetting
            };
        }

        /// <summary>
        /// Products of a category (with isAll, of its sub-categories too) whose name, SKU or
        /// barcode holds the text and that pass every filter, sorted and cut to one page.
        /// </summary>
        public List<ProductListDTO> Search(string categoryID, string searchText, string filterList, bool isAll, string sort, string order, int pageIndex, int pageCount)
        {
            IEnumerable<ProductRow> products = Data.Products;
            if (!string.IsNullOrEmpty(categoryID))
            {
                var categories = isAll ? WithDescendants(categoryID).ToList() : new List<string> { categoryID };
                products = products.Where(p => p.CategoryIDs.Any(categories.Contains));
            }
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                var text = searchText.Trim();
                products = products.Where(p => Culture.CompareInfo.IndexOf(p.Name, text, CompareOptions.IgnoreCase) >= 0
                    || p.Variants.Any(v => string.Equals(v.Sku, text, StringComparison.OrdinalIgnoreCase) || v.Barcode == text));
            }
            if (!string.IsNullOrEmpty(filterList))
            {
                foreach (var filter in JsonSerializer.Deserialize<List<FilterDTO>>(filterList, Json))
                {
                    products = products.Where(p => Passes(p, filter)).ToList();
                }
            }
            var list = products.Select(ListItem).ToList();
            var descending = sort == "desc";
            if (order == "name")
            {
                var names = StringComparer.Create(Culture, false);
                list = (descending ? list.OrderByDescending(p => p.Name, names) : list.OrderBy(p => p.Name, names)).ToList();
            }
            else if (order == "price")
            {
                list = (descending ? list.OrderByDescending(p => p.Price) : list.OrderBy(p => p.Price)).ToList();
            }
            var total = list.Count;
            var page = list.Skip(pageIndex * pageCount).Take(pageCount).ToList();
            page.ForEach(p => p.TotalCount = total);
            return page;
        }

        private bool Passes(ProductRow product, FilterDTO filter)
        {
            if (string.IsNullOrEmpty(filter.Value))
            {
                return true;
            }
            if (filter.ProductFilterType == ProductFilterType.Price)
            {
                var price = JsonSerializer.Deserialize<FilterPriceValueDTO>(filter.Value, Json);
                if (!price.SendFilter)
                {
                    return true;
                }
                // As typed: a decimal comma (Turkish) or point (English).
                var value = product.Variants.First().Price;
                return (!decimal.TryParse(price.MinValue?.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var min) || value >= min)
                    && (!decimal.TryParse(price.MaxValue?.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var max) || value <= max);
            }
            // Value lists: brand, size and colour send the chosen values only; attribute lists send
            // every value with its Selected flag.
            var values = JsonSerializer.Deserialize<List<FilterValue>>(filter.Value, Json);
            var chosen = filter.ProductFilterType == ProductFilterType.OneChoiceAttribute || filter.ProductFilterType == ProductFilterType.MultipleChoiceAttribute
                ? values.Where(v => v.Selected).Select(v => v.ID).ToList()
                : values.Select(v => v.ID).ToList();
            if (chosen.Count == 0)
            {
                return true;
            }
            if (filter.ProductFilterType == ProductFilterType.Brand)
            {
                return chosen.Contains(product.BrandID);
            }
            return product.FilterValues.TryGetValue(filter.Name, out var own) && own.Any(chosen.Contains);
        }

        public ProductDTO ProductDetail(string productID, string customerID)
        {
            var row = Product(productID);
            var product = Copy<ProductDTO>(row);
            product.Brand = Data.Brands.FirstOrDefault(b => b.ID == row.BrandID) ?? new BrandDTO();
            product.RelatedProducts = row.RelatedIDs.Select(id => ListItem(Product(id))).ToList();
            product.UpSellProducts = row.UpSellIDs.Select(id => ListItem(Product(id))).ToList();
            product.CrossSellProducts = row.CrossSellIDs.Select(id => ListItem(Product(id))).ToList();
            product.ReviewSummary = new ProductReviewSummaryDTO
            {
                Count = row.Reviews.Count,
                AverageRating = row.Reviews.Count == 0 ? (decimal?)null : Math.Round(row.Reviews.Average(r => r.Rating ?? 0), 1),
                Reviews = row.Reviews
            };
            // Async content comes by its own request.
            product.AdditionalContents.Where(c => c.AdditionalContentType == ProductAdditionalContentType.AsyncContent).ToList().ForEach(c => c.Body = null);
            foreach (var variant in product.Variants)
            {
                variant.ProductID = product.ID;
                variant.FavouritedProductExternalID = Favourites.FirstOrDefault(f => f.CustomerID == customerID && f.VariantID == variant.ID)?.ExternalID;
            }
            return product;
        }

        public ProductAdditionalContentDTO AdditionalContent(string productID, string id)
        {
            return Product(productID).AdditionalContents.FirstOrDefault(c => c.ID == id) ?? throw new ApiError(ErrorCode.Generic, "İçerik bulunamadı.");
        }

        // ---- accounts ----

        public CustomerRow Customer(string sessionToken)
        {
            if (string.IsNullOrEmpty(sessionToken) || !Sessions.TryGetValue(sessionToken, out var customerID))
            {
                throw new ApiError(ErrorCode.InvalidSession);
            }
            return Data.Customers.First(c => c.ID == customerID);
        }

        public string CustomerOrNull(string sessionToken)
        {
            return !string.IsNullOrEmpty(sessionToken) && Sessions.TryGetValue(sessionToken, out var customerID) ? customerID : null;
        }

        public static CustomerDTO Public(CustomerRow row)
        {
            return new CustomerDTO { ID = row.ID, Email = row.Email, FirstName = row.FirstName, LastName = row.LastName, Phone = row.Phone, Gender = row.Gender, BirthDate = row.BirthDate, IsMarketingAllowed = row.IsMarketingAllowed };
        }

        public string NewSession(CustomerRow customer)
        {
            var token = Guid.NewGuid().ToString("N");
            Sessions[token] = customer.ID;
            return token;
        }

        public LoginResponse Login(string email, string password)
        {
            var customer = Data.Customers.FirstOrDefault(c => string.Equals(c.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (customer == null || customer.Password != password)
            {
                throw new ApiError(ErrorCode.InvalidCredentials);
            }
            if (customer.Status == CustomerStatus.ActivationRequired)
            {
                return new LoginResponse { CustomerStatus = CustomerStatus.ActivationRequired };
            }
            return new LoginResponse { CustomerStatus = CustomerStatus.Active, SessionToken = NewSession(customer), Customer = Public(customer) };
        }

        public static bool IsEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public RegisterResponse Register(string deviceToken, string firstName, string lastName, string email, string password, string phone, DateTime? birthDate, int? gender, bool isMarketingAllowed)
        {
            if (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName) || string.IsNullOrEmpty(password))
            {
                throw new ApiError(ErrorCode.Generic, "Ad, soyad ve şifre zorunludur.");
            }
            if (!IsEmail(email?.Trim()))
            {
                throw new ApiError(ErrorCode.InvalidEmail, "E-posta adresi geçersiz.");
            }
            if (Data.Customers.Any(c => string.Equals(c.Email, email.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                throw new ApiError(ErrorCode.EmailAlreadyRegistered, "Bu e-posta adresi ile kayıtlı bir üyelik var.");
            }
            if (Data.Store.Settings.RegisterMobileRequired && string.IsNullOrWhiteSpace(phone))
            {
                throw new ApiError(ErrorCode.InvalidMobilNumber, "Telefon numarası zorunludur.");
            }
            var customer = new CustomerRow
            {
                ID = NewID(),
                Email = email.Trim(),
                Password = password,
                FirstName = firstName,
                LastName = lastName,
                Phone = phone,
                BirthDate = birthDate,
                Gender = gender,
                IsMarketingAllowed = isMarketingAllowed,
                DeviceToken = deviceToken
            };
            Data.Customers.Add(customer);
            return new RegisterResponse { CustomerStatus = (byte)CustomerStatus.Active, SessionToken = NewSession(customer), Customer = Public(customer) };
        }

        public CustomerDTO UpdateProfile(CustomerRow customer, string firstName, string lastName, string phone, DateTime? birthDate, int? gender, bool isMarketingAllowed)
        {
            if (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName))
            {
                throw new ApiError(ErrorCode.Generic, "Ad ve soyad zorunludur.");
            }
            customer.FirstName = firstName;
            customer.LastName = lastName;
            customer.Phone = phone;
            customer.BirthDate = birthDate ?? customer.BirthDate;
            customer.Gender = gender ?? customer.Gender;
            customer.IsMarketingAllowed = isMarketingAllowed;
            return Public(customer);
        }

        public bool DeleteAccount(CustomerRow customer, string email)
        {
            if (!string.Equals(customer.Email, email, StringComparison.OrdinalIgnoreCase))
            {
                throw new ApiError(ErrorCode.InvalidEmail);
            }
            Data.Customers.Remove(customer);
            foreach (var token in Sessions.Where(s => s.Value == customer.ID).Select(s => s.Key).ToList())
            {
                Sessions.Remove(token);
            }
            Addresses.RemoveAll(a => a.CustomerID == customer.ID);
            Favourites.RemoveAll(f => f.CustomerID == customer.ID);
            return true;
        }

        public List<CookieDTO> LoginCookies(string sessionToken, string host)
        {
            return new List<CookieDTO> { new CookieDTO { Name = "LoginSession", Value = sessionToken, Domain = host } };
        }

        // ---- favourites and stock alerts ----

        public FavouritedProductDTO FavouriteDTO(Favourite favourite)
        {
            var (product, variant) = Variant(favourite.VariantID);
            return new FavouritedProductDTO
            {
                ExternalID = favourite.ExternalID,
                ProductID = product.ID,
                ExternalProductID = variant.ID,
                ProductName = product.Name,
                BrandName = Data.Brands.FirstOrDefault(b => b.ID == product.BrandID)?.Name,
                Image = product.Images.FirstOrDefault(),
                Price = variant.Price,
                OldPrice = variant.OldPrice,
                IsOutOfStock = !InStock(variant),
                AddToCart = product.Options.Count == 0 && InStock(variant),
                DefaultQuantity = product.StockSetting.Default
            };
        }

        public FavouritedProductDTO AddFavourite(CustomerRow customer, string variantID)
        {
            Variant(variantID);
            var favourite = Favourites.FirstOrDefault(f => f.CustomerID == customer.ID && f.VariantID == variantID);
            if (favourite == null)
            {
                favourite = new Favourite { ExternalID = NewID(), CustomerID = customer.ID, VariantID = variantID };
                Favourites.Add(favourite);
            }
            return FavouriteDTO(favourite);
        }

        public void DeleteFavourite(CustomerRow customer, string favouriteID)
        {
            if (Favourites.RemoveAll(f => f.CustomerID == customer.ID && f.ExternalID == favouriteID) == 0)
            {
                throw new ApiError(ErrorCode.Generic, "Favori bulunamadı.");
            }
        }

        public string StockAlert(CustomerRow customer, string variantID)
        {
            var (product, variant) = Variant(variantID);
            if (InStock(variant))
            {
                throw new ApiError(ErrorCode.Generic, "Ürün stokta var.");
            }
            if (!StockAlerts.Contains((customer.ID, variantID)))
            {
                StockAlerts.Add((customer.ID, variantID));
            }
            return product.Name + " stoğa girdiğinde " + customer.Email + " adresine haber vereceğiz.";
        }

        // ---- cart ----

        public Cart Cart(string cartToken)
        {
            if (string.IsNullOrEmpty(cartToken) || !Carts.TryGetValue(cartToken, out var cart))
            {
                throw new ApiError(ErrorCode.InvalidCart);
            }
            return cart;
        }

        /// <summary>
        /// The items in the cart: the lines' quantities, where a line sold by weight counts as one.
        /// </summary>
        private int Count(Cart cart)
        {
            return cart.Items.Sum(i => Variant(i.VariantID).Product.StockSetting.StockType is StockType.kg or StockType.gram ? 1 : (int)i.Quantity);
        }

        /// <summary>
        /// The quantity without trailing zeros (2.0 reads 2).
        /// </summary>
        private static decimal Plain(decimal quantity)
        {
            return quantity / 1.000000000000000000000000000000000m;
        }

        private void CheckQuantity(ProductRow product, ProductVariantDTO variant, decimal quantity)
        {
            if (quantity <= 0 || (product.StockSetting.StockType == StockType.Piece && quantity % 1 != 0))
            {
                throw new ApiError(ErrorCode.Generic, "Miktar geçersiz.");
            }
            if (variant.StockEnabled && quantity > variant.StockQuantity)
            {
                throw new ApiError(ErrorCode.OutOfStock);
            }
        }

        /// <summary>
        /// Without a cart token a new cart is made; the same variant adds to its row.
        /// </summary>
        public CartResponse AddToCart(string cartToken, string variantID, decimal quantity, string customFieldValues)
        {
            var cart = string.IsNullOrEmpty(cartToken) ? null : Cart(cartToken);
            var (product, variant) = Variant(variantID);
            var row = cart?.Items.FirstOrDefault(i => i.VariantID == variantID && i.CustomFieldValues == customFieldValues);
            CheckQuantity(product, variant, quantity + (row?.Quantity ?? 0));
            if (cart == null)
            {
                cart = new Cart { Token = Guid.NewGuid().ToString("N"), CreatedAt = DateTime.UtcNow };
                Carts[cart.Token] = cart;
            }
            if (row == null)
            {
                cart.Items.Add(new CartItemRow { ID = NewID(), VariantID = variantID, Quantity = quantity, CustomFieldValues = customFieldValues });
            }
            else
            {
                row.Quantity += quantity;
            }
            return new CartResponse { CartToken = cart.Token, CartItemCount = Count(cart) };
        }

        public CartResponse UpdateCart(string cartToken, string cartItemID, decimal quantity)
        {
            var cart = Cart(cartToken);
            var row = cart.Items.FirstOrDefault(i => i.ID == cartItemID) ?? throw new ApiError(ErrorCode.Generic, "Sepet satırı bulunamadı.");
            var (product, variant) = Variant(row.VariantID);
            CheckQuantity(product, variant, quantity);
            row.Quantity = quantity;
            return new CartResponse { CartToken = cart.Token, CartItemCount = Count(cart) };
        }

        public CartResponse RemoveFromCart(string cartToken, string cartItemID)
        {
            var cart = Cart(cartToken);
            if (cart.Items.RemoveAll(i => i.ID == cartItemID) == 0)
            {
                throw new ApiError(ErrorCode.Generic, "Sepet satırı bulunamadı.");
            }
            return new CartResponse { CartToken = cart.Token, CartItemCount = Count(cart) };
        }

        public void AddCoupon(string cartToken, string couponCode)
        {
            var cart = Cart(cartToken);
            var coupon = Data.Coupons.FirstOrDefault(c => string.Equals(c.CouponCode, couponCode?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (coupon == null || Totals(cart).SubTotal < coupon.MinSubTotal)
            {
                throw new ApiError(ErrorCode.InvalidCouponCode);
            }
            cart.CouponCode = coupon.CouponCode;
        }

        public CartResponse ItemCount(string cartToken)
        {
            var cart = Cart(cartToken);
            return new CartResponse { CartToken = cart.Token, CartItemCount = Count(cart) };
        }

        /// <summary>
        /// The cart with its lines and totals: the coupon's percentage off the subtotal, then the
        /// store's tax, included in the prices or added on top.
        /// </summary>
        public CartDTO Totals(Cart cart)
        {
            var dto = new CartDTO { Items = new List<CartItemDTO>() };
            foreach (var row in cart.Items)
            {
                var (product, variant) = Variant(row.VariantID);
                dto.Items.Add(new CartItemDTO
                {
                    ID = row.ID,
                    Name = product.Name,
                    Image = product.Images.FirstOrDefault(),
                    Options = variant.Options,
                    Price = variant.Price,
                    Quantity = Plain(row.Quantity),
                    StockSetting = product.StockSetting
                });
            }
            dto.CartItemCount = Count(cart);
            dto.SubTotal = dto.Items.Sum(i => i.Price * i.Quantity);
            var coupon = Data.Coupons.FirstOrDefault(c => c.CouponCode == cart.CouponCode);
            if (coupon != null && dto.SubTotal >= coupon.MinSubTotal)
            {
                dto.Coupon = new CouponDTO { ID = coupon.ID, CouponCode = coupon.CouponCode, Name = coupon.Name };
                dto.Discount = Math.Round(dto.SubTotal * coupon.Percent / 100, 2);
            }
            var net = dto.SubTotal - dto.Discount;
            if (Data.Store.TaxIncluded)
            {
                dto.Tax = Math.Round(net - net / (1 + Data.TaxRate), 2);
                dto.Total = net;
            }
            else
            {
                dto.Tax = Math.Round(net * Data.TaxRate, 2);
                dto.Total = net + dto.Tax;
            }
            return dto;
        }

        // ---- addresses ----

        public AddressRow Address(CustomerRow customer, string addressID)
        {
            return Addresses.FirstOrDefault(a => a.CustomerID == customer.ID && a.ID == addressID) ?? throw new ApiError(ErrorCode.Generic, "Adres bulunamadı.");
        }

        /// <summary>
        /// Fills an address from the form. The state and the city are either IDs from the lists or,
        /// for countries whose forms have text fields, the typed names.
        /// </summary>
        public void FillAddress(AddressRow address, Func<string, string> form)
        {
            address.Name = form("name");
            address.FirstName = form("firstName");
            address.LastName = form("lastName");
            address.Company = form("company");
            address.Street1 = form("street1");
            address.Street2 = form("street2");
            address.Phone = form("phone");
            address.VatOffice = form("vatOffice");
            address.VatNumber = form("vatNumber");
            var country = Data.Countries.FirstOrDefault(c => c.ID == form("countryID")) ?? throw new ApiError(ErrorCode.Generic, "Ülke bulunamadı.");
            if (new[] { address.Name, address.FirstName, address.LastName, address.Street1, address.Phone }.Any(string.IsNullOrWhiteSpace))
            {
                throw new ApiError(ErrorCode.Generic, "Adres başlığı, ad, soyad, adres ve telefon zorunludur.");
            }
            if (Data.Store.Settings.Address.IsIdNoRequired && string.IsNullOrEmpty(address.VatNumber))
            {
                throw new ApiError(ErrorCode.Generic, "T.C. kimlik / vergi numarası zorunludur.");
            }
            address.CountryID = country.ID;
            address.CountryName = country.Name;
            var stateText = form("stateProvinceID");
            var state = Data.StateProvinces.FirstOrDefault(s => s.CountryID == country.ID && s.ID == stateText);
            address.StateProvinceID = state?.ID;
            address.StateProvinceName = state?.Name ?? stateText;
            var cityText = form("cityTownID") ?? form("city");
            var city = state == null ? null : Data.CityTowns.FirstOrDefault(c => c.StateProvinceID == state.ID && c.ID == cityText);
            address.CityTownID = city?.ID;
            address.CityTownName = city?.Name ?? cityText;
            if (string.IsNullOrWhiteSpace(address.StateProvinceName) || string.IsNullOrWhiteSpace(address.CityTownName))
            {
                throw new ApiError(ErrorCode.Generic, "İl ve ilçe zorunludur.");
            }
        }

        // ---- checkout ----

        public ShippingRow ShippingMethod(AddressRow address, string shippingMethodID)
        {
            return ShippingMethods(address).FirstOrDefault(s => s.ID == shippingMethodID) ?? throw new ApiError(ErrorCode.Generic, "Bu kargo seçeneği bu adrese gönderim yapmıyor.");
        }

        public List<ShippingRow> ShippingMethods(AddressRow address)
        {
            return Data.ShippingMethods.Where(s => s.CountryIDs.Count == 0 || s.CountryIDs.Contains(address.CountryID)).ToList();
        }

        public AdditionalDeliveryInfoDTO DeliveryInfo()
        {
            var today = DateTime.UtcNow.Date;
            return new AdditionalDeliveryInfoDTO
            {
                UseAdditionalDeliveryInfo = Data.AdditionalDeliveryInfo.UseAdditionalDeliveryInfo,
                UseOrderGiftNote = Data.AdditionalDeliveryInfo.UseOrderGiftNote,
                ShippingTimes = Data.ShippingTimes,
                ShippingDays = Enumerable.Range(1, 31).Select(d => d.ToString(CultureInfo.InvariantCulture)).ToList(),
                ShipppingMonts = Enumerable.Range(1, 12).Select(m => m.ToString(CultureInfo.InvariantCulture)).ToList(),
                ShippingYears = new List<string> { today.Year.ToString(CultureInfo.InvariantCulture), (today.Year + 1).ToString(CultureInfo.InvariantCulture) }
            };
        }

        /// <summary>
        /// Luhn's check digit rule for card numbers.
        /// </summary>
        public static bool IsCardNumber(string number)
        {
            if (string.IsNullOrEmpty(number) || number.Length < 12 || !number.All(char.IsDigit))
            {
                return false;
            }
            var sum = 0;
            for (var i = 0; i < number.Length; i++)
            {
                var digit = number[number.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    digit = digit * 2 > 9 ? digit * 2 - 9 : digit * 2;
                }
                sum += digit;
            }
            return sum % 10 == 0;
        }

        /// <summary>
        /// The order is paid: stock goes down and the cart is used up.
        /// </summary>
        public void Pay(Order order)
        {
            if (order.Status != "PendingPayment")
            {
                return;
            }
            foreach (var row in order.Items)
            {
                var (_, variant) = Variant(row.VariantID);
                if (variant.StockEnabled)
                {
                    variant.StockQuantity -= (int)Math.Ceiling(row.Quantity);
                }
            }
            order.Status = "Paid";
            Carts.Remove(order.CartToken);
        }

        // ---- pages and locations ----

        public PageDTO Page(string id)
        {
            return Data.Store.Pages.FirstOrDefault(p => p.ID == id) ?? throw new ApiError(ErrorCode.Generic, "Sayfa bulunamadı.");
        }
    }
}
