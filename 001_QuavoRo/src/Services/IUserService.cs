/*
 * Declares read-write user state: session, device and cart tokens, the device token's app version,
 * the cart token's creation date, the customer, and a payment-completion flag.
 */
using QuavoRo.DTO;
using System;

namespace QuavoRo.Services
{
    public interface IUserService
    {
        string SessionToken { get; set; }
        string DeviceToken { get; set; }
        int DeviceTokenAppVersion { get; set; }
        string CartToken { get; set; }
        DateTime CartTokenCreatedDate { get; set; }
        CustomerDTO Customer { get; set; }
        bool IsPaymentCompletedSuccessfully { get; set; }
    }
}
