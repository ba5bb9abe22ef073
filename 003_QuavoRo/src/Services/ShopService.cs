/*
 * Wraps the shop's REST backend for the app. Each public method builds a RestRequest for one
 * endpoint path and HTTP method, adds its arguments as named parameters and hands it with the
 * caller's callback to the injected IRestClient, returning at once without a result. Most requests
 * also go through AddSessionParameters, which reads the session and cart tokens from the shared
 * IUserService while the request is built. Replies come back only through the callbacks. A caller
 * holding a failed BaseResponse can pass it to ShowErrorMessage, which clears stale tokens in
 * IUserService and then shows a localized warning built by GetErrorMessage.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Android.Content;
using Android.OS;
using Android.Provider;
using QuavoRo;
using QuavoRo.UI;
using QuavoRo.DTO;
using QuavoRo.Network;
using Java.Security.Acl;
using Android.Views;
using QuavoRo.Helpers;
using Microsoft.Practices.Unity;
using Android.Content.Res;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using QuavoRo.UI.Dialogs;
using QuavoRo.Services;

namespace QuavoRo.Services
{
    /// <summary>
    /// Keeps no request state beyond the four injected dependencies. Every call creates a fresh
    /// RestRequest, so methods can run in any order and repeatedly, and each picks up whatever
    /// tokens IUserService holds at that moment.
    /// </summary>
    public class ShopService
    {
        /// <summary>
        /// Overwrites BaseUrl and BaseSecureUrl on the client it is given, so any other holder of
        /// the same client instance sees these values afterwards. The dependencies are stored
        /// without null checks: a null restClient fails here on the BaseUrl assignment, and the
        /// others fail only when first used.
        /// </summary>
        public ShopService(IRestClient restClient, IJsonHelper jsonHelper, IUserService userService, IMessageDialog messageDialog)
        {
            _jsonHelper = jsonHelper;
            _userService = userService;
            _messageDialog = messageDialog;
            _restClient = restClient;
            _restClient.BaseUrl = REST_API_BASE_URL;
            _restClient.BaseSecureUrl = REST_API_BASE_SECURE_URL;
        }

        /// <summary>
        /// Adds each token only when it is neither null nor empty. For example, an empty
        /// SessionToken with a set CartToken sends only cartToken. The tokens are read at build
        /// time, so once ShowErrorMessage clears a token it is left off every later request, while
        /// a request already built keeps the value it had.
        /// </summary>
        private void AddSessionParameters(RestRequest request)
        {
            if (!string.IsNullOrEmpty(_userService.SessionToken))
            {
                request.AddParameter("sessionToken", _userService.SessionToken);
            }
            if (!string.IsNullOrEmpty(_userService.CartToken))
            {
                request.AddParameter("cartToken", _userService.CartToken);
            }
        }

        /// <summary>
        /// Unlike the other lookups, the store ID comes from the STORE_ID constant rather than from
        /// an argument, and it is sent next to the code the caller supplies.
        /// </summary>
        public void GetStoreByCode(string code, Action<RestResponse<BaseResponse<StorePreviewDTO>>> callback)
        {
            RestRequest request = new RestRequest("Store/GetByCode", HttpMethod.POST);
            request.AddParameter("storeID", STORE_ID);
            request.AddParameter("storeCode", code);

            AddSessionParameters(request);

            // ExecuteAsync returns without waiting. The reply reaches the caller only through
            // callback, and every method below follows this same pattern.
            _restClient.ExecuteAsync(request, callback);
        }

        public void GetStore(string storeID, DeviceType deviceType, string deviceID, string version, Action<RestResponse<StoreResponse>> callback)
        {
            RestRequest request = new RestRequest("Store/Detail", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            // DeviceType is sent as its byte value, the same cast SubscribePushNotification and
            // Register use, so the enum's numbering must stay in step with what the server
            // expects.
            request.AddParameter("deviceType", (byte)deviceType);
            request.AddParameter("deviceID", deviceID);
            request.AddParameter("version", version);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetHomePageWidgets(string storeID, Action<RestResponse<BaseResponse<List<WidgetDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Store/GetHomePageWidgets", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void SubscribePushNotification(string storeID, DeviceType deviceType, string deviceToken, Action<RestResponse<BaseResponse>> callback)
        {
            // Sends the device token with the same byte encoding of DeviceType as GetStore, plus
            // any tokens AddSessionParameters finds.
            RestRequest request = new RestRequest("Notification/SubscribePush", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("deviceType", (byte)deviceType);
            request.AddParameter("deviceToken", deviceToken);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetCategoryList(string storeID, string parentCategoryID, Action<RestResponse<BaseResponse<List<CategoryDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Category/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            // A null parentCategoryID leaves the parameter off entirely, while an empty string is
            // still sent as given.
            if (parentCategoryID != null)
            {
                request.AddParameter("parentCategoryID", parentCategoryID);
            }
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }
        
        /// <summary>
        /// The optional filters fall into three groups. categoryID is dropped only when null, the
        /// text filters are dropped when null or empty, and the paging values are dropped when they
        /// have no value.
        /// </summary>
        public void GetProductSearch(string storeID, string categoryID, string searchText, string filterList, string sort, 
            string order, int? pageIndex, int? pageCount, Action<RestResponse<BaseResponse<List<ProductListDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Product/Search", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            // Because this check is for null only, an empty categoryID is still sent. The text
            // filters below would skip an empty string.
            if (categoryID != null)
            {
                request.AddParameter("categoryID", categoryID);
            }
            if (!string.IsNullOrEmpty(searchText))
            {
                request.AddParameter("searchText", searchText);
            }
            if (!string.IsNullOrEmpty(sort))
            {
                request.AddParameter("sort", sort);
            }
            if (!string.IsNullOrEmpty(filterList))
            {
                request.AddParameter("filterList", filterList);
            }
            if (!string.IsNullOrEmpty(order))
            {
                request.AddParameter("order", order);
            }
            // Paging values are sent whenever they have a value, zero included. pageIndex 0 with
            // pageCount 20 adds both parameters, while a null in either one omits that parameter.
            if (pageIndex != null)
            {
                request.AddParameter("pageIndex", pageIndex.Value);
            }
            if (pageCount != null)
            {
                request.AddParameter("pageCount", pageCount.Value);
            }
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetProduct(string storeID, string productID, Action<RestResponse<BaseResponse<ProductDTO>>> callback)
        {
            RestRequest request = new RestRequest("Product/Detail", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);

            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Sends no session or cart token, because AddSessionParameters is not called here or in
        /// GetProductReviews. The request carries only the store, product and content IDs.
        /// </summary>
        public void GetProductAdditionalContent(string storeID, string productID, string ID, Action<RestResponse<BaseResponse<ProductAdditionalContentDTO>>> callback)
        {
            RestRequest request = new RestRequest("Product/AdditionalContent", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);
            request.AddParameter("ID", ID);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetProductReviews(string storeID, string productID, Action<RestResponse<BaseResponse<List<ProductReviewDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Product/Reviews", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("productID", productID);

            // As with GetProductAdditionalContent, no tokens are attached, so nothing in this
            // request ties it to the logged-in customer or cart.
            _restClient.ExecuteAsync(request, callback);
        }

        public void AddToCart(string storeID, StoreType storeType, string productVariantID, int quantity, 
            List<CartCustomFieldValueDTO>customFieldValues, Action<RestResponse<CartResponse>> callback)
        {
            RestRequest request = new RestRequest("Cart/Add", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            // storeType goes out as an int, unlike DeviceType, which the other methods send as a
            // byte.
            request.AddParameter("storeType", (int)storeType);
            request.AddParameter("productVariantID", productVariantID);
            request.AddParameter("quantity", quantity);
            // The custom field list travels as a single JSON string built by IJsonHelper, not as
            // separate parameters. A null list omits it, but an empty list is still serialized and
            // sent.
            if (customFieldValues != null)
            {            
                request.AddParameter("customFieldValues", _jsonHelper.SerializeObject(customFieldValues));
            }
            AddSessionParameters(request);

            // AddToCart, UpdateCart, RemoveFromCart and GetCartItemCount answer with CartResponse,
            // while GetCart and RemoveCouponFromCart answer with a BaseResponse wrapping CartDTO.
            _restClient.ExecuteAsync(request, callback);
        }

        public void GetCart(string storeID, Action<RestResponse<BaseResponse<CartDTO>>> callback)
        {
            RestRequest request = new RestRequest("Cart", HttpMethod.GET);
            request.AddParameter("storeID", storeID);

            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void UpdateCart(string storeID, string cartItemID, int quantity, Action<RestResponse<CartResponse>> callback)
        {
            RestRequest request = new RestRequest("Cart/Update", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("cartItemID", cartItemID);
            // The quantity is sent as given. This method does not check it for zero or negative
            // values, so any such limits are left to the server.
            request.AddParameter("quantity", quantity);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void RemoveFromCart(string storeID, string cartItemID, Action<RestResponse<CartResponse>> callback)
        {
            RestRequest request = new RestRequest("Cart/Remove", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("cartItemID", cartItemID);
            AddSessionParameters(request);
            
            _restClient.ExecuteAsync(request, callback);
        }

        public void AddCouponToCart(string storeID, string couponCode, Action<RestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Cart/AddCoupon", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            // The coupon code is passed through unchecked. If the reply carries INVALID_COUPON,
            // GetErrorMessage turns it into ERROR_INVALID_COUPON.
            request.AddParameter("couponCode", couponCode);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void RemoveCouponFromCart(string storeID, Action<RestResponse<BaseResponse<CartDTO>>> callback)
        {
            // No coupon code is sent. The cart is identified only by the store ID and the tokens
            // AddSessionParameters adds.
            RestRequest request = new RestRequest("Cart/RemoveCoupon", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetCartItemCount(string storeID, Action<RestResponse<CartResponse>> callback)
        {
            // Takes the same CartResponse shape as the cart mutations rather than the CartDTO
            // wrapper that GetCart uses.
            RestRequest request = new RestRequest("Cart/ItemCount", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Countries, state/provinces and city/towns form a cascade. Each later lookup needs the
        /// IDs chosen in the earlier ones: countryID for state/provinces, then countryID and
        /// stateProvinceID for city/towns. Every ID is sent unconditionally.
        /// </summary>
        public void GetCountryList(string storeID, Action<RestResponse<BaseResponse<List<CountryDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Address/Countries", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetStateProvinceList(string storeID, string countryID, Action<RestResponse<BaseResponse<List<StateProvinceDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Address/StateProvinces", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("countryID", countryID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetCityTownList(string storeID, string countryID, string stateProvinceID, Action<RestResponse<BaseResponse<List<CityTownDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Address/CityTowns", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("countryID", countryID);
            request.AddParameter("stateProvinceID", stateProvinceID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetAddressList(string storeID, Action<RestResponse<BaseResponse<List<CustomerAddressDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Address/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Most fields are added exactly as passed, null or not. Only stateProvinceID and
        /// cityTownID are skipped when null, so an address can go out with just the free-text city
        /// when no state/province or city/town ID applies.
        /// </summary>
        public void AddAddress(string storeID, string name, string firstName, string lastName, string company,
            string street1, string street2, string phone, string countryID, string stateProvinceID, string city, 
            string cityTownID, string postcode, string vatOffice, string vatNumber, Action<RestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Address/Add", HttpMethod.POST);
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

        public void DeleteAddress(string storeID, string addressID, Action<RestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Address/Delete", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("addressID", addressID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetCheckout(string storeID, string shippingAddressID, string billingAddressID, string shippingMethodID, Action<RestResponse<BaseResponse<CheckoutInfoDTO>>> callback)
        {
            // Uses GET on the Checkout path to fetch CheckoutInfoDTO for the chosen addresses and
            // shipping method. Checkout below uses POST on the same path, so only the HTTP method
            // tells the two requests apart.
            RestRequest request = new RestRequest("Checkout", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("shippingAddressID", shippingAddressID);
            request.AddParameter("billingAddressID", billingAddressID);
            request.AddParameter("shippingMethodID", shippingMethodID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Each card field is optional and added separately only when it is non-null, so a payment
        /// without card data sends none of them. A partial set, such as a number without a CVV, is
        /// sent as it stands.
        /// </summary>
        public void Checkout(string storeID, string paymentMethodID, string shippingAddressID, string billingAddressID, string shippingMethodID,
            List<CartCustomFieldValueDTO> customFieldValues, string creditCardOwner, string creditCardNumber,
            int? creditCardExpireMonth, int? creditCardExpireYear, string creditCardCvv, Action<RestResponse<BaseResponse<CheckoutResultDTO>>> callback)
        {
            RestRequest request = new RestRequest("Checkout", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("paymentMethodID", paymentMethodID);
            request.AddParameter("shippingAddressID", shippingAddressID);
            request.AddParameter("billingAddressID", billingAddressID);
            request.AddParameter("shippingMethodID", shippingMethodID);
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
            if (creditCardExpireMonth != null)
            {
                // The nullable month and year are cast to int only inside their null checks, so
                // these casts cannot throw.
                request.AddParameter("creditCardExpireMonth", (int)creditCardExpireMonth);
            }
            if (creditCardExpireYear != null)
            {
                request.AddParameter("creditCardExpireYear", (int)creditCardExpireYear);
            }
            if (creditCardCvv != null)
            {
                request.AddParameter("creditCardCvv", creditCardCvv);
            }
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void ComplateRedirectPayment(string storeID, string orderID, bool isSuccess, Action<RestResponse<BaseResponse>> callback)
        {
            // Sends the outcome flag isSuccess for orderID as a boolean parameter, together with
            // the usual store ID and tokens.
            RestRequest request = new RestRequest("Checkout/ComplateRedirectPayment", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("orderID", orderID);
            request.AddParameter("isSuccess", isSuccess);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);    
        }

        public void ExternalCheckout(string storeID, Action<RestResponse<BaseResponse<ExternalCheckoutDTO>>> callback)
        {
            // Sends nothing but the store ID and tokens, so without either token the request
            // carries nothing that ties it to a customer or cart.
            RestRequest request = new RestRequest("Checkout/GetExternal", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);    
        }

        public void Login(string storeID, string email, string password, Action<RestResponse<LoginResponse>> callback)
        {
            RestRequest request = new RestRequest("Account/Login", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("email", email);
            request.AddParameter("password", password);
            // AddSessionParameters runs here too, so any session or cart token already held is
            // sent along with the email and password. This class hands LoginResponse to the
            // callback and stores nothing from it in IUserService.
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetProfile(string storeID, Action<RestResponse<BaseResponse<CustomerDTO>>> callback)
        {
            RestRequest request = new RestRequest("Account/Profile", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// birthDate and gender are optional and left off when null. isMarketingAllowed is always
        /// sent, so false is transmitted explicitly rather than omitted.
        /// </summary>
        public void UpdateProfile(string storeID, string firstName, string lastName, string phone, DateTime? birthDate, int? gender, bool isMarketingAllowed, 
            Action<RestResponse<BaseResponse<CustomerDTO>>> callback)
        {
            RestRequest request = new RestRequest("Account/UpdateProfile", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("firstName", firstName);
            request.AddParameter("lastName", lastName);
            request.AddParameter("phone", phone);
            if (birthDate != null)
            {
                // The birth date is written as picked, without time zone conversion, in the
                // sortable "s" pattern (yyyy-MM-ddTHH:mm:ss, no offset). A local midnight of
                // 1990-05-01 goes out as "1990-05-01T00:00:00", keeping the calendar day.
                request.AddParameter("birthDate", birthDate.Value.ToString("s"));
            }
            if (gender != null)
            {
                // gender goes out as a plain int, and this class attaches no meaning to the
                // numbers.
                request.AddParameter("gender", (int)gender);
            }
            request.AddParameter("isMarketingAllowed", isMarketingAllowed);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }
        /// <summary>
        /// Combines the device fields that SubscribePushNotification sends with the profile fields
        /// of UpdateProfile, plus email and password. The RegisterResponse is passed to the
        /// callback untouched.
        /// </summary>
        public void Register(string storeID, DeviceType deviceType, string deviceToken, string firstName, string lastName, string email, string password, string phone,
            DateTime? birthDate, int? gender, bool isMarketingAllowed, Action<RestResponse<RegisterResponse>> callback)
        {
            RestRequest request = new RestRequest("Account/Register", HttpMethod.POST);
            request.AddParameter("storeID", storeID);
            request.AddParameter("deviceType", (byte)deviceType);
            request.AddParameter("deviceToken", deviceToken);
            request.AddParameter("firstName", firstName);
            request.AddParameter("lastName", lastName);
            request.AddParameter("email", email);
            request.AddParameter("password", password);
            request.AddParameter("phone", phone);
            if (birthDate != null)
            {
                // Same unconverted "s" format as UpdateProfile, so both endpoints receive
                // the date in one shape.
                request.AddParameter("birthDate", birthDate.Value.ToString("s"));
            }
            if (gender != null)
            {
                request.AddParameter("gender", (int)gender);
            }
            request.AddParameter("isMarketingAllowed", isMarketingAllowed);
            AddSessionParameters(request);
            
            _restClient.ExecuteAsync(request, callback);
        }

        public void GetShippingMethods(string storeID, string shippingAddressID, Action<RestResponse<BaseResponse<List<ShippingMethodDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Shipping/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            // Unlike the other list calls, this one also needs an address ID, and it is sent as
            // given, null included.
            request.AddParameter("shippingAddressID", shippingAddressID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetPage(string storeID, string ID, Action<RestResponse<BaseResponse<PageDTO>>> callback)
        {
            // GetPage and GetLocation share one shape: a store ID plus an item ID sent under the
            // parameter name ID.
            RestRequest request = new RestRequest("Page/Get", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("ID", ID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }
        
        public void GetLocation(string storeID, string ID, Action<RestResponse<BaseResponse<LocationDTO>>> callback)
        {
            RestRequest request = new RestRequest("Location/Get", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            request.AddParameter("ID", ID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        public void GetLocations(string storeID, Action<RestResponse<BaseResponse<List<LocationDTO>>>> callback)
        {
            RestRequest request = new RestRequest("Location/List", HttpMethod.GET);
            request.AddParameter("storeID", storeID);
            AddSessionParameters(request);

            _restClient.ExecuteAsync(request, callback);
        }

        /// <summary>
        /// Turns a failed response into a warning dialog. For the two token errors it first resets
        /// IUserService, so later requests go out without the stale tokens. parent is passed
        /// straight to IMessageDialog.Show, so it must be whatever that implementation accepts.
        /// </summary>
        public void ShowErrorMessage(object parent, BaseResponse response)
        {
            // A null response means no parsed reply arrived at all. The connection-error text is
            // shown and the token handling below is skipped.
            if (response == null)
            {
                _messageDialog.Show(
                   parent,
                    Lang.Get(LangKey.WARNING),
                    Lang.Get(LangKey.CONNECTION_ERROR),
                    Lang.Get(LangKey.OK));

                return;
            }

            // An invalid session clears everything tied to the login: SessionToken becomes empty
            // rather than null, and CartToken and Customer become null. AddSessionParameters
            // treats empty and null alike, so both tokens stop being sent.
            if (response.ErrorCode == (int)ErrorCode.INVALID_SESSION_AUTHENTICATION_TOKEN)
            {
                _userService.SessionToken = string.Empty;
                _userService.CartToken = null;
                _userService.Customer = null;
            }
            // An invalid cart drops only the cart token and leaves the session token and Customer
            // in place.
            if (response.ErrorCode == (int)ErrorCode.INVALID_CART)
            {
                _userService.CartToken = null;
            }

            string errorMessage = string.Empty;
            if (response == null)
            {
                errorMessage = GetErrorMessage((int)ErrorCode.GENERIC_ERROR);
            }
            else if (response.ErrorCode == (int)ErrorCode.GENERIC_ERROR && !string.IsNullOrEmpty(response.Message))
            {
                // The server's own text is preferred only for GENERIC_ERROR, and only when that
                // text is non-empty. Every other code, and a generic error with a blank message,
                // gets localized text from GetErrorMessage. For example, GENERIC_ERROR with
                // Message "" yields the generic format filled with the numeric code.
                errorMessage = response.Message;
            }
            else
            {
                errorMessage = GetErrorMessage(response.ErrorCode);
            }

            _messageDialog.Show(
                parent,
                Lang.Get(LangKey.WARNING),
                errorMessage,
                Lang.Get(LangKey.OK));
        }

        /// <summary>
        /// Maps a numeric code to localized text with three outcomes. Values not defined in
        /// ErrorCode get ERROR_UNKNOWN with no number shown. Mapped codes get their own message.
        /// GENERIC_ERROR and any defined but unmapped code get ERROR_GENERIC_FORMAT with the number
        /// inserted.
        /// </summary>
        public string GetErrorMessage(int errorCode)
        {
            if (!Enum.IsDefined(typeof(ErrorCode), errorCode))
            {
                return Lang.Get(LangKey.ERROR_UNKNOWN);
            }

            ErrorCode enumErrorCode = (ErrorCode)errorCode;
            switch (enumErrorCode)
            {
                case ErrorCode.GENERIC_ERROR:
                    // The raw code is the only format argument, {0}. A translation of
                    // ERROR_GENERIC_FORMAT without that placeholder drops the number, and one
                    // referring to {1} or higher makes string.Format throw FormatException.
                    return string.Format(Lang.Get(LangKey.ERROR_GENERIC_FORMAT), errorCode);

                case ErrorCode.INVALID_EMAIL:
                    return Lang.Get(LangKey.ERROR_INVALID_EMAIL);

                case ErrorCode.EMAIL_ALREADY_REGISTERED:
                    return Lang.Get(LangKey.ERROR_EMAIL_ALREADY_REGISTERED);

                case ErrorCode.INVALID_SESSION_AUTHENTICATION_TOKEN:
                    return Lang.Get(LangKey.ERROR_INVALID_SESSION);

                case ErrorCode.INVALID_CART:
                    return Lang.Get(LangKey.ERROR_INVALID_CART);

                case ErrorCode.INVALID_CREDENTIALS:
                    return Lang.Get(LangKey.ERROR_INVALID_CREDENTIALS);

                case ErrorCode.INVALID_STORE_CODE:
                    return Lang.Get(LangKey.ERROR_INVALID_STORE_CODE);

                case ErrorCode.STORE_IS_CLOSED:
                    return Lang.Get(LangKey.ERROR_STORE_CLOSED);
                
                case ErrorCode.PRODUCT_VARIANT_OUT_OF_STOCK:
                    return Lang.Get(LangKey.ERROR_OUT_OF_STOCK);

                case ErrorCode.CREDIT_CARD_PAYMENT_FAILED:
                    return Lang.Get(LangKey.ERROR_CREDIT_CARD_PAYMENT_FAILED);

                case ErrorCode.INVALID_COUPON:
                    return Lang.Get(LangKey.ERROR_INVALID_COUPON);

                // Reached by codes that are defined in ErrorCode but have no case above. A new
                // ErrorCode member added without a case lands here and shows the generic text with
                // its number, not ERROR_UNKNOWN.
                default:
                    return string.Format(Lang.Get(LangKey.ERROR_GENERIC_FORMAT), errorCode);
            }
        }

        /// <summary>
        /// Used only by GetStoreByCode. Every other method takes the store ID as an argument
        /// instead.
        /// </summary>
        public const string STORE_ID = "637";
        /// <summary>
        /// Read in the constructor and copied onto the client there, so changing these statics
        /// later does not affect a client that is already configured.
        /// </summary>
        private static string REST_API_BASE_URL = "https://api.shop-backend.example/v1/";
        private static string REST_API_BASE_SECURE_URL = "https://api.shop-backend.example/v1/";

        /// <summary>
        /// Assigned only in the constructor, so the null initializers are replaced before any other
        /// method can run.
        /// </summary>
        private IRestClient _restClient = null;
        private IJsonHelper _jsonHelper = null;
        private IUserService _userService = null;
        private IMessageDialog _messageDialog = null;
    }
}
