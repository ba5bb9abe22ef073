/*
 * Each property reads or writes its own string key on every access and keeps no cached copy, so a
 * value set elsewhere is seen at once. Numbers and dates go through the invariant culture and the
 * customer through JSON. A missing or empty string reads back as a default: 0, DateTime.MinValue,
 * null or false.
 */
using System;
using System.Globalization;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo.Services
{
    /// <summary>
    /// Persists the signed-in user's state as strings through the data service, one key per
    /// property, the way SessionService keeps the session.
    /// </summary>
    public class UserService : IUserService
    {
        IDataService _dataService;
        IJsonHelper _jsonHelper;
        /// <summary>
        /// These strings name the stored values; renaming one loses whatever was saved under the
        /// old name.
        /// </summary>
        private static readonly string SESSION_TOKEN_KEY = "SESSION_TOKEN_KEY";
        private static readonly string DEVICE_TOKEN_KEY = "DEVICE_TOKEN_KEY";
        private static readonly string DEVICE_TOKEN_APP_VERSION_KEY = "DEVICE_TOKEN_APP_VERSION_KEY";
        private static readonly string CART_TOKEN_KEY = "CART_TOKEN_KEY";
        private static readonly string CART_TOKEN_CREATED_DATE_KEY = "CART_TOKEN_CREATED_DATE_KEY";
        private static readonly string CUSTOMER_KEY = "CUSTOMER_KEY";
        private static readonly string IS_PAYMENT_COMPLETED_SUCCESSFULLY_KEY = "IS_PAYMENT_COMPLETED_SUCCESSFULLY_KEY";

        public UserService(IDataService dataService, IJsonHelper jsonHelper)
        {
            _dataService = dataService;
            _jsonHelper = jsonHelper;
        }

        public string SessionToken
        {
            get { return _dataService.GetString(SESSION_TOKEN_KEY); }
            set { _dataService.PutString(SESSION_TOKEN_KEY, value); }
        }

        public string DeviceToken
        {
            get { return _dataService.GetString(DEVICE_TOKEN_KEY); }
            set { _dataService.PutString(DEVICE_TOKEN_KEY, value); }
        }

        public int DeviceTokenAppVersion
        {
            get
            {
                var str = _dataService.GetString(DEVICE_TOKEN_APP_VERSION_KEY);
                // int.Parse throws on a stored value that is not a whole number instead of falling
                // back to 0.
                return !string.IsNullOrEmpty(str) ? int.Parse(str, CultureInfo.InvariantCulture) : 0;
            }
            set { _dataService.PutString(DEVICE_TOKEN_APP_VERSION_KEY, value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// A new non-empty token stamps CartTokenCreatedDate with the UTC time, so the token's age
        /// counts from when the cart was created, not from its last change.
        /// </summary>
        public string CartToken
        {
            get { return _dataService.GetString(CART_TOKEN_KEY); }
            set
            {
                // Comparing with the stored token keeps the date when the same token is written
                // again; writing null or empty clears the token but leaves the old date in place.
                if (!string.IsNullOrEmpty(value) && value != CartToken)
                {
                    CartTokenCreatedDate = DateTime.UtcNow;
                }
                _dataService.PutString(CART_TOKEN_KEY, value);
            }
        }

        public DateTime CartTokenCreatedDate
        {
            get
            {
                var str = _dataService.GetString(CART_TOKEN_CREATED_DATE_KEY);
                // The format must match the one the setter writes exactly, or ParseExact throws;
                // the fixed dd/MM order keeps day and month from swapping across device cultures.
                return !string.IsNullOrEmpty(str) ? DateTime.ParseExact(str, "dd/MM/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) : DateTime.MinValue;
            }
            set { _dataService.PutString(CART_TOKEN_CREATED_DATE_KEY, value.ToString("dd/MM/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture)); }
        }

        public CustomerDTO Customer
        {
            get
            {
                var str = _dataService.GetString(CUSTOMER_KEY);
                return !string.IsNullOrEmpty(str) ? _jsonHelper.DeserializeObject<CustomerDTO>(str) : null;
            }
            // Null is stored as null, which the getter reads back as null.
            set { _dataService.PutString(CUSTOMER_KEY, value == null ? null : _jsonHelper.SerializeObject(value)); }
        }

        public bool IsPaymentCompletedSuccessfully
        {
            get
            {
                var str = _dataService.GetString(IS_PAYMENT_COMPLETED_SUCCESSFULLY_KEY);
                // bool.Parse accepts the "True" and "False" that bool.ToString writes in the
                // setter, ignoring case.
                return !string.IsNullOrEmpty(str) ? bool.Parse(str) : false;
            }
            set { _dataService.PutString(IS_PAYMENT_COMPLETED_SUCCESSFULLY_KEY, value.ToString()); }
        }
    }
}
