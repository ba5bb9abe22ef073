/*
 * Wraps the store's REST API with one method per endpoint. Each method builds a RestRequest from a
 * relative path and HTTP method, adds its own parameters (optional ones only when supplied),
 * appends the session and cart tokens held by the user service, and hands the request and the
 * caller's typed callback to the injected rest client. The constructor has to configure the
 * client's base addresses before any request goes out. The user service is shared state in both
 * directions: its tokens are read on almost every request, and ShowErrorMessage clears them when
 * the server reports an invalid session or cart. ShowErrorMessage and GetErrorMessage turn a
 * response's error code into localized text shown in a warning dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.UI;
using QuavoRo.Network;
using QuavoRo.UI.Dialogs;

namespace QuavoRo.Services
{
    /// <summary>
    /// Keeps nothing between calls except its four dependencies, so requests do not affect one
    /// another here. Per-user state lives in the user service.
    /// </summary>
    public class ShopService
    {
        /// <summary>
        /// The constructor copies these four addresses onto the rest client, plain and secure for
        /// each of two hosts. Which one a given request is sent to is decided by the client, not by
        /// this class.
        /// </summary>
        private static string REST_API_BASE_URL = "http://api.store.example/v1/";
        private static string REST_API_BASE_SECURE_URL = "https://api.store.example/v1/";
        private static string NEW_REST_API_BASE_URL = "http://apitest.store.example/v1/";
        private static string NEW_REST_API_BASE_SECURE_URL = "https://apitest.store.example/v1/";
        #region Dependency
        /// <summary>
        /// The constructor configures this client, and every request method uses it. This class
        /// never reads a response itself; it only passes the caller's callback through.
        /// </summary>
        private IRestClient _restClient;
        /// <summary>
        /// Used only to turn a list of custom field values into one JSON string parameter, in
        /// AddToCart and Checkout.
        /// </summary>
        private IJsonHelper _jsonHelper;
        /// <summary>
        /// Supplies the session and cart tokens added to requests. ShowErrorMessage writes back to
        /// it when the server reports an invalid session or cart.
        /// </summary>
        private IUserService _userService;
        /// <summary>
        /// Used only by ShowErrorMessage to present warnings.
        /// </summary>
        private IMessageDialog _messageDialog;
        #endregion

        /// <summary>
        /// The four address assignments must run before the first request. They are set on the
        /// injected client object itself, so any other holder of that same object shares them.
        /// </summary>
        public ShopService(IRestClient restClient, IJsonHelper jsonHelper, IUserService userService, IMessageDialog messageDialog)
        {
            _jsonHelper = jsonHelper;
            _userService = userService;
            _messageDialog = messageDialog;

            _restClient = restClient;
            _restClient.BaseUrl = REST_API_BASE_URL;
            _restClient.BaseSecureUrl = REST_API_BASE_SECURE_URL;
            _restClient.NewBaseUrl = NEW_REST_API_BASE_URL;
            _restClient.NewBaseSecureUrl = NEW_REST_API_BASE_SECURE_URL;
        }

        /// <summary>
        /// Appends the user's tokens after the caller's own parameters. Each token is checked on
        /// its own and added only when non-empty. A guest who has a cart but no login sends only
        /// cartToken, and a fresh user sends neither.
        /// </summary>
        private void AddSessionParameters(RestRequest request)
        {
            if (!String.IsNullOrEmpty(_userService.SessionToken))
            {
                request.AddParameter("sessionToken", _userService.SessionToken);
            }
            if (!String.IsNullOrEmpty(_userService.CartToken))
            {
                request.AddParameter("cartToken", _userService.CartToken);
            }
        }

        /// <summary>
        /// Looks up a store by the code the user entered. The storeID parameter is a fixed value
        /// written in the request; only storeCode comes from the caller.
        /// </summary>
        public void GetStoreByCode(string code, Action<RestResponse<BaseResponse<StorePreviewDTO>>> callback)
        {
            var request = new RestRequest("Store/GetByCode", HttpMethod.POST);
            request.AddParameter("storeID", "637");
            request.AddParameter("storeCode", code);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches store details together with device information. The device type enum is cast to
        /// byte and sent as a number, so its values must lie in 0 to 255 to arrive unchanged.
        /// </summary>
        public void GetStore(string storeID, DeviceType deviceType, string deviceID, string version, Action<RestResponse<StoreResponse>> callback)
        {
            var request = new RestRequest("Store/Detail", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("deviceType", (byte)deviceType);
            request.AddParameter("deviceID", deviceID);
            request.AddParameter("version", version);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches the widget list for the store's home page, tied to the current session when one
        /// exists.
        /// </summary>
        public void GetHomePageWidgets(string storeID, Action<RestResponse<BaseResponse<List<WidgetDTO>>>> callback)
        {
            var request = new RestRequest("Store/GetHomePageWidgets", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Registers a device token for push notifications with this store. The session token is
        /// added when present, so the subscription can be tied to a logged-in user.
        /// </summary>
        public void SubscribePushNotification(string storeID, DeviceType deviceType, string deviceToken, Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Notification/SubscribePush", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("deviceType", (byte)deviceType);
            request.AddParameter("deviceToken", deviceToken);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// A null parentCategoryID leaves that parameter out entirely. An empty string is not null,
        /// so it is still sent as an empty value.
        /// </summary>
        public void GetCategoryList(string storeID, string parentCategoryID, Action<RestResponse<BaseResponse<List<CategoryDTO>>>> callback)
        {
            var request = new RestRequest("Category/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            if (parentCategoryID != null)
            {
                request.AddParameter("parentCategoryID", parentCategoryID);
            }
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Builds a product search in which most filters are optional. categoryID is omitted only
        /// when null, while searchText, sort, filterList and order are also omitted when empty. An
        /// empty categoryID is therefore sent, but an empty searchText is not.
        /// </summary>
        public void GetProductSearch(string storeID, string categoryID, string searchText, string filterList,
            bool isAll, string sort, string order, int? pageIndex, int? pageCount,
            Action<RestResponse<BaseResponse<List<ProductListDTO>>>> callback)
        {
            var request = new RestRequest("Product/Search", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            if (categoryID != null)
            {
                request.AddParameter("categoryID", categoryID);
            }
            if (!String.IsNullOrEmpty(searchText))
            {
                request.AddParameter("searchText", searchText);
            }
            if (!String.IsNullOrEmpty(sort))
            {
                request.AddParameter("sort", sort);
            }

            if (!String.IsNullOrEmpty(filterList))
            {
                request.AddParameter("filterList", filterList);
            }

            // isAll is always sent, whether true or false, unlike the optional filters around it.
            request.AddParameter("isAll", isAll);

            if (!String.IsNullOrEmpty(order))
            {
                request.AddParameter("order", order);
            }

            // The test is HasValue, not positivity, so a pageIndex or pageCount of 0 is still
            // sent. Only null leaves paging to the server.
            if (pageIndex.HasValue)
            {
                request.AddParameter("pageIndex", pageIndex.Value);
            }
            if (pageCount.HasValue)
            {
                request.AddParameter("pageCount", pageCount.Value);
            }

            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches one product's full detail by its ID within the store.
        /// </summary>
        public void GetProduct(string storeID, string productID, Action<RestResponse<BaseResponse<ProductDTO>>> callback)
        {
            var request = new RestRequest("Product/Detail", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches one additional content item for a product by its ID. This request does not call
        /// AddSessionParameters, so it carries no session or cart token.
        /// </summary>
        public void GetProductAdditionalContent(string storeID, string productID, string ID, Action<RestResponse<BaseResponse<ProductAdditionalContentDTO>>> callback)
        {
            var request = new RestRequest("Product/AdditionalContent", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);
            request.AddParameter("ID", ID);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Like GetProductAdditionalContent, this adds no session or cart token, so the request is
        /// the same for every user.
        /// </summary>
        public void GetProductReviews(string storeID, string productID, Action<RestResponse<BaseResponse<List<ProductReviewDTO>>>> callback)
        {
            var request = new RestRequest("Product/Reviews", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Lists the current user's favourites. The server can only tell whose list to return from
        /// the tokens that AddSessionParameters appends.
        /// </summary>
        public void GetFavouritedProducts(string storeID, Action<RestResponse<BaseResponse<List<FavouritedProductDTO>>>> callback)
        {
            var request = new RestRequest("Product/FavouritedProducts", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Adds a product to the favourites. The response carries the created FavouritedProductDTO.
        /// </summary>
        public void AddFavouritedProduct(string storeID, string productID, Action<RestResponse<BaseResponse<FavouritedProductDTO>>> callback)
        {
            var request = new RestRequest("Product/AddFavouritedProduct", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Takes favouritedProductID, the favourite entry's ID, rather than productID.
        /// </summary>
        public void DeleteFavouritedProduct(string storeID, string favouritedProductID, Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Product/DeleteFavouritedProduct", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("favouritedProductID", favouritedProductID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Asks for a stock alert on a product for the current session's user.
        /// </summary>
        public void StockAlert(string storeID, string productID, Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Product/StockAlert", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Adds one product variant to the cart. The store type enum is sent as its int value. A
        /// null customFieldValues leaves the parameter out; an empty list is not null, so it is
        /// still serialized and sent.
        /// </summary>
        public void AddToCart(string storeID, StoreType storeType, string productVariantID, decimal quantity,
            List<CartCustomFieldValueDTO> customFieldValues, Action<RestResponse<CartResponse>> callback)
        {
            var request = new RestRequest("Cart/Add", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("storeType", (int)storeType);
            request.AddParameter("productVariantID", productVariantID);
            // Formatted with the invariant culture so the decimal separator is always a dot. A
            // quantity of 1.5 is sent as "1.5" even on a device whose culture would write "1,5".
            request.AddParameter("quantity", quantity.ToString(CultureInfo.InvariantCulture));
            if (customFieldValues != null)
            {
                request.AddParameter("customFieldValues", _jsonHelper.SerializeObject(customFieldValues));
            }
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches the cart that the session and cart tokens identify, for this store.
        /// </summary>
        public void GetCart(string storeID, Action<RestResponse<BaseResponse<CartDTO>>> callback)
        {
            var request = new RestRequest("Cart", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Changes the quantity of one cart line, identified by cartItemID. The quantity uses the
        /// same invariant formatting as in AddToCart.
        /// </summary>
        public void UpdateCart(string storeID, string cartItemID, decimal quantity, Action<RestResponse<CartResponse>> callback)
        {
            var request = new RestRequest("Cart/Update", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("cartItemID", cartItemID);
            request.AddParameter("quantity", quantity.ToString(CultureInfo.InvariantCulture));
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Removes one cart line by cartItemID. The response has the same CartResponse type that
        /// AddToCart and UpdateCart use.
        /// </summary>
        public void RemoveFromCart(string storeID, string cartItemID, Action<RestResponse<CartResponse>> callback)
        {
            var request = new RestRequest("Cart/Remove", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("cartItemID", cartItemID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// AddCouponToCart's response carries no cart data, while RemoveCouponFromCart's response
        /// carries the updated CartDTO.
        /// </summary>
        public void AddCouponToCart(string storeID, string couponCode, Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Cart/AddCoupon", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("couponCode", couponCode);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Removes the applied coupon; no coupon code is needed.
        /// </summary>
        public void RemoveCouponFromCart(string storeID, Action<RestResponse<BaseResponse<CartDTO>>> callback)
        {
            var request = new RestRequest("Cart/RemoveCoupon", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches only the cart's item count, returned as a CartResponse.
        /// </summary>
        public void GetCartItemCount(string storeID, Action<RestResponse<CartResponse>> callback)
        {
            var request = new RestRequest("Cart/ItemCount", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// First step of the address lookup chain. Countries come first; provinces are then fetched
        /// per country, and cities or towns per country and province.
        /// </summary>
        public void GetCountryList(string storeID, Action<RestResponse<BaseResponse<List<CountryDTO>>>> callback)
        {
            var request = new RestRequest("Address/Countries", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Needs a countryID chosen from the GetCountryList result.
        /// </summary>
        public void GetStateProvinceList(string storeID, string countryID, Action<RestResponse<BaseResponse<List<StateProvinceDTO>>>> callback)
        {
            var request = new RestRequest("Address/StateProvinces", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("countryID", countryID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Needs both the countryID and the stateProvinceID chosen in the two earlier steps.
        /// </summary>
        public void GetCityTownList(string storeID, string countryID, string stateProvinceID, Action<RestResponse<BaseResponse<List<CityTownDTO>>>> callback)
        {
            var request = new RestRequest("Address/CityTowns", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("countryID", countryID);
            request.AddParameter("stateProvinceID", stateProvinceID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Lists the saved addresses of the user that the session token identifies.
        /// </summary>
        public void GetAddressList(string storeID, Action<RestResponse<BaseResponse<List<CustomerAddressDTO>>>> callback)
        {
            var request = new RestRequest("Address/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches one saved address by its ID.
        /// </summary>
        public void GetAddress(string storeID, string addressID, Action<RestResponse<BaseResponse<CustomerAddressDTO>>> callback)
        {
            var request = new RestRequest("Address/Detail", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("addressID", addressID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Creates an address. stateProvinceID and cityTownID are left out when null. Every other
        /// field is passed to AddParameter as given, whatever its value, so callers decide what an
        /// unused field holds.
        /// </summary>
        public void AddAddress(string storeID, string name, string firstName, string lastName, string company,
            string street1, string street2, string phone, string countryID, string stateProvinceID,
            string city, string cityTownID, string postcode, string vatOffice, string vatNumber,
            Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Address/Add", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("name", name);
            request.AddParameter("firstName", firstName);
            request.AddParameter("lastName", lastName);
            request.AddParameter("company", company);
            request.AddParameter("street1", street1);
            request.AddParameter("street2", street2);
            request.AddParameter("phone", phone);
            request.AddParameter("countryID", countryID);
            if (stateProvinceID != null)
            {
                request.AddParameter("stateProvinceID", stateProvinceID);
            }
            request.AddParameter("city", city);
            if (cityTownID != null)
            {
                request.AddParameter("cityTownID", cityTownID);
            }
            request.AddParameter("postcode", postcode);
            request.AddParameter("vatOffice", vatOffice);
            request.AddParameter("vatNumber", vatNumber);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Same rules as AddAddress, with addressID added as the first parameter to choose the
        /// address to change.
        /// </summary>
        public void UpdateAddress(string addressID, string storeID, string name, string firstName, string lastName, string company,
            string street1, string street2, string phone, string countryID, string stateProvinceID,
            string city, string cityTownID, string postcode, string vatOffice, string vatNumber,
            Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Address/Update", HttpMethod.POST);
            request.AddParameter("addressID", addressID);
            request.AddParameter("storeID", storeID);
            request.AddParameter("name", name);
            request.AddParameter("firstName", firstName);
            request.AddParameter("lastName", lastName);
            request.AddParameter("company", company);
            request.AddParameter("street1", street1);
            request.AddParameter("street2", street2);
            request.AddParameter("phone", phone);
            request.AddParameter("countryID", countryID);
            if (stateProvinceID != null)
            {
                request.AddParameter("stateProvinceID", stateProvinceID);
            }
            request.AddParameter("city", city);
            if (cityTownID != null)
            {
                request.AddParameter("cityTownID", cityTownID);
            }
            request.AddParameter("postcode", postcode);
            request.AddParameter("vatOffice", vatOffice);
            request.AddParameter("vatNumber", vatNumber);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Takes storeID before addressID, the reverse of UpdateAddress, where addressID comes
        /// first. Positional callers must keep the two apart.
        /// </summary>
        public void DeleteAddress(string storeID, string addressID, Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Address/Delete", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("addressID", addressID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Sends the same four IDs as GetCheckout to a different endpoint and receives
        /// AdditionalDeliveryInfoDTO in place of CheckoutInfoDTO.
        /// </summary>
        public void GetAdditionalDeliveryInfo(string storeID, string shippingAddressID, string billingAddressID, string shippingMethodID,
            Action<RestResponse<BaseResponse<AdditionalDeliveryInfoDTO>>> callback)
        {
            var request = new RestRequest("Checkout/GetAdditionalDeliveryInfo", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("shippingAddressID", shippingAddressID);
            request.AddParameter("billingAddressID", billingAddressID);
            request.AddParameter("shippingMethodID", shippingMethodID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// GET on the Checkout path. It returns checkout information for the chosen addresses and
        /// shipping method, while the POST in Checkout places the order.
        /// </summary>
        public void GetCheckout(string storeID, string shippingAddressID, string billingAddressID,
            string shippingMethodID, Action<RestResponse<BaseResponse<CheckoutInfoDTO>>> callback)
        {
            var request = new RestRequest("Checkout", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("shippingAddressID", shippingAddressID);
            request.AddParameter("billingAddressID", billingAddressID);
            request.AddParameter("shippingMethodID", shippingMethodID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Places the order. The payment, address and shipping IDs are always sent. Every other
        /// field is optional and is left out when null, so card fields can be skipped for payment
        /// methods that do not use them.
        /// </summary>
        public void Checkout(string storeID, string paymentMethodID, string shippingAddressID, string billingAddressID,
            string shippingMethodID, List<CartCustomFieldValueDTO> customFieldValues,
            string creditCardOwner, string creditCardNumber, int? creditCardExpireMonth, int? creditCardExpireYear, string creditCardCvv,
            string shippingDateDay, string shippingDateMonth, string shippingDateYear, string shippingTime, string giftNote,
            Action<RestResponse<BaseResponse<CheckoutResultDTO>>> callback)
        {
            var request = new RestRequest("Checkout", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("paymentMethodID", paymentMethodID);
            request.AddParameter("shippingAddressID", shippingAddressID);
            request.AddParameter("billingAddressID", billingAddressID);
            request.AddParameter("shippingMethodID", shippingMethodID);

            // Serialized as JSON only when not null. An empty list is still sent, as in AddToCart.
            if (customFieldValues != null)
            {
                request.AddParameter("customFieldValues", _jsonHelper.SerializeObject(customFieldValues));
            }
            if (creditCardOwner != null)
            {
                request.AddParameter("creditCardOwner", creditCardOwner);
            }
            if (creditCardNumber != null)
            {
                request.AddParameter("creditCardNumber", creditCardNumber);
            }
            // The expiry month and year use HasValue, so a value of 0 is still sent; only null
            // leaves them out.
            if (creditCardExpireMonth.HasValue)
            {
                request.AddParameter("creditCardExpireMonth", creditCardExpireMonth.Value);
            }
            if (creditCardExpireYear.HasValue)
            {
                request.AddParameter("creditCardExpireYear", creditCardExpireYear.Value);
            }
            if (creditCardCvv != null)
            {
                request.AddParameter("creditCardCvv", creditCardCvv);
            }
            // Each shipping date part is checked on its own. Passing only some of day, month and
            // year sends a partial date.
            if (shippingDateDay != null)
            {
                request.AddParameter("shippingDateDay", shippingDateDay);
            }
            if (shippingDateMonth != null)
            {
                request.AddParameter("shippingDateMonth", shippingDateMonth);
            }
            if (shippingDateYear != null)
            {
                request.AddParameter("shippingDateYear", shippingDateYear);
            }
            if (shippingTime != null)
            {
                request.AddParameter("shippingTime", shippingTime);
            }
            if (giftNote != null)
            {
                request.AddParameter("giftNote", giftNote);
            }

            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Reports back the outcome of a redirect-based payment for the given order. isSuccess is
        /// always sent, true or false.
        /// </summary>
        public void ComplateRedirectPayment(string storeID, string orderID, bool isSuccess, Action<RestResponse<BaseResponse>> callback)
        {
            var request = new RestRequest("Checkout/ComplateRedirectPayment", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("orderID", orderID);
            request.AddParameter("isSuccess", isSuccess);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches what the app needs to hand checkout over to an external flow, returned as
        /// ExternalCheckoutDTO.
        /// </summary>
        public void ExternalCheckout(string storeID, Action<RestResponse<BaseResponse<ExternalCheckoutDTO>>> callback)
        {
            var request = new RestRequest("Checkout/GetExternal", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Session parameters are appended here too, so any existing guest cart token travels with
        /// the login request. LoginResponse is the type the caller receives.
        /// </summary>
        public void Login(string storeID, string email, string password, Action<RestResponse<LoginResponse>> callback)
        {
            var request = new RestRequest("Account/Login", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("email", email);
            request.AddParameter("password", password);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches the profile of the customer that the session token identifies.
        /// </summary>
        public void GetProfile(string storeID, Action<RestResponse<BaseResponse<CustomerDTO>>> callback)
        {
            var request = new RestRequest("Account/Profile", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }
        /// <summary>
        /// Sends the email together with the session tokens. The result is a BaseResponse carrying
        /// a Boolean.
        /// </summary>
        public void DeleteAccount(string storeID, string email, Action<RestResponse<BaseResponse<Boolean>>> callback)
        {
            var request = new RestRequest("Account/DeleteAccount", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("email", email);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }
        /// <summary>
        /// Updates the profile. The name and phone are always sent. birthDate and gender are sent
        /// only when they have values, so a gender of 0 is still sent.
        /// </summary>
        public void UpdateProfile(string storeID, string firstName, string lastName, string phone,
            DateTime? birthDate, int? gender, bool isMarketingAllowed,
            Action<RestResponse<BaseResponse<CustomerDTO>>> callback)
        {
            var request = new RestRequest("Account/UpdateProfile", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("firstName", firstName);
            request.AddParameter("lastName", lastName);
            request.AddParameter("phone", phone);
            if (birthDate.HasValue)
            {
                // The "s" sortable format writes year-month-day, a T, then hours:minutes:seconds,
                // with no offset and in a fixed culture-independent layout.
                request.AddParameter("birthDate", birthDate.Value.ToString("s"));
            }
            if (gender.HasValue)
            {
                request.AddParameter("gender", gender.Value);
            }
            // Always sent, so each profile update restates the marketing choice.
            request.AddParameter("isMarketingAllowed", isMarketingAllowed);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Creates an account, sending the device type as a byte and the device token alongside the
        /// profile fields. The optional birthDate and gender follow the same rules as in
        /// UpdateProfile.
        /// </summary>
        public void Register(string storeID, DeviceType deviceType, string deviceToken,
            string firstName, string lastName, string email, string password, string phone,
            DateTime? birthDate, int? gender, bool isMarketingAllowed,
            Action<RestResponse<RegisterResponse>> callback)
        {
            var request = new RestRequest("Account/Register", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("deviceType", (byte)deviceType);
            request.AddParameter("deviceToken", deviceToken);
            request.AddParameter("firstName", firstName);
            request.AddParameter("lastName", lastName);
            request.AddParameter("email", email);
            request.AddParameter("password", password);
            request.AddParameter("phone", phone);
            if (birthDate.HasValue)
            {
                // Same sortable "s" layout as in UpdateProfile.
                request.AddParameter("birthDate", birthDate.Value.ToString("s"));
            }
            if (gender.HasValue)
            {
                request.AddParameter("gender", gender.Value);
            }
            request.AddParameter("isMarketingAllowed", isMarketingAllowed);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches a list of cookies for the current session, returned as CookieDTO items.
        /// </summary>
        public void GetLoginCookies(string storeID, Action<RestResponse<BaseResponse<List<CookieDTO>>>> callback)
        {
            var request = new RestRequest("Account/GetLoginCookies", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// The available shipping methods depend on the chosen shipping address.
        /// </summary>
        public void GetShippingMethods(string storeID, string shippingAddressID, Action<RestResponse<BaseResponse<List<ShippingMethodDTO>>>> callback)
        {
            var request = new RestRequest("Shipping/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("shippingAddressID", shippingAddressID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches one content page by its ID.
        /// </summary>
        public void GetPage(string storeID, string ID,
            Action<RestResponse<BaseResponse<PageDTO>>> callback)
        {
            var request = new RestRequest("Page/Get", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("ID", ID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Fetches one location by ID. GetLocations below returns all of them for the store.
        /// </summary>
        public void GetLocation(string storeID, string ID,
            Action<RestResponse<BaseResponse<LocationDTO>>> callback)
        {
            var request = new RestRequest("Location/Get", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("ID", ID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Lists every location of the store; it takes no filter.
        /// </summary>
        public void GetLocations(string storeID,
            Action<RestResponse<BaseResponse<List<LocationDTO>>>> callback)
        {
            var request = new RestRequest("Location/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);
            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Shows the dialog with a null parent by calling the two-argument overload.
        /// </summary>
        public void ShowErrorMessage(BaseResponse response)
        {
            ShowErrorMessage(null, response);
        }

        /// <summary>
        /// The same, with the dialog opening on the given screen; null stands for the Forms app's
        /// own.
        /// </summary>
        public void ShowErrorMessage(object parent, BaseResponse response)
        {
            // A null response means no usable reply arrived. The connection error is shown and the
            // method returns before touching any tokens.
            if (response == null)
            {
                _messageDialog.Show(parent, Lang.Get(LangKey.WARNING), Lang.Get(LangKey.CONNECTION_ERROR), Lang.Get(LangKey.OK));
                return;
            }

            // An invalid session drops the session token, the cart token and the customer
            // together, then blanks the cart text. The dialog is still shown afterwards.
            if (response.ErrorCode == (byte)ErrorCode.InvalidSession)
            {
                _userService.SessionToken = null;
                _userService.CartToken = null;
                _userService.Customer = null;
                // CartService is resolved from the container at the moment of the error, not held
                // as a field.
                Container.Resolve<CartService>().UpdateCartText(null);
            }

            // An invalid cart clears only the cart token. The session and customer stay, so the
            // user remains logged in.
            if (response.ErrorCode == (byte)ErrorCode.InvalidCart)
            {
                _userService.CartToken = null;
                Container.Resolve<CartService>().UpdateCartText(null);
            }

            // Picks the text to show. The server's own message is used only for a Generic error
            // with non-empty text; every other case goes through GetErrorMessage.
            var message = string.Empty;
            // For example, a Generic response with a blank Message falls to GetErrorMessage, which
            // formats the generic text with the numeric code.
            if (response.ErrorCode == (byte)ErrorCode.Generic && !String.IsNullOrEmpty(response.Message))
            {
                message = response.Message;
            }
            else
            {
                message = GetErrorMessage(response.ErrorCode);
            }
            _messageDialog.Show(parent, Lang.Get(LangKey.WARNING), message, Lang.Get(LangKey.OK));
        }

        /// <summary>
        /// Maps a numeric error code to localized text. Codes not defined in ErrorCode get the
        /// unknown-error message before any cast takes place.
        /// </summary>
        public string GetErrorMessage(int errorCode)
        {
            if (!Enum.IsDefined(typeof(ErrorCode), errorCode))
            {
                return Lang.Get(LangKey.ERROR_UNKNOWN);
            }

            // The cast is reached only after the IsDefined check, so every value switched on here
            // is a defined member.
            switch ((ErrorCode)errorCode)
            {
                // Generic gets the format text filled in with the numeric code.
                case ErrorCode.Generic:
                    return string.Format(Lang.Get(LangKey.ERROR_GENERIC_FORMAT), errorCode);
                case ErrorCode.InvalidEmail:
                    return Lang.Get(LangKey.ERROR_INVALID_EMAIL);
                case ErrorCode.EmailAlreadyRegistered:
                    return Lang.Get(LangKey.ERROR_EMAIL_ALREADY_REGISTERED);
                case ErrorCode.InvalidSession:
                    return Lang.Get(LangKey.ERROR_INVALID_SESSION);
                case ErrorCode.InvalidCart:
                    return Lang.Get(LangKey.ERROR_INVALID_CART);
                case ErrorCode.InvalidCredentials:
                    return Lang.Get(LangKey.ERROR_INVALID_CREDENTIALS);
                case ErrorCode.InvalidStoreCode:
                    return Lang.Get(LangKey.ERROR_INVALID_STORE_CODE);
                case ErrorCode.Closed:
                    return Lang.Get(LangKey.ERROR_STORE_CLOSED);
                case ErrorCode.OutOfStock:
                    return Lang.Get(LangKey.ERROR_OUT_OF_STOCK);
                case ErrorCode.CreditCardPaymentFailed:
                    return Lang.Get(LangKey.ERROR_CREDIT_CARD_PAYMENT_FAILED);
                case ErrorCode.InvalidCouponCode:
                    return Lang.Get(LangKey.ERROR_INVALID_COUPON);
                // Defined codes without a case of their own get the same generic text, filled in
                // with their number.
                default:
                    return String.Format(Lang.Get(LangKey.ERROR_GENERIC_FORMAT), errorCode);
            }
        }
    }
}
