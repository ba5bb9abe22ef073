/*
 * Declares an asynchronous REST client contract with plain and secure base URLs, "New" variants of
 * both, and a timeout.
 */
using System;

namespace QuavoRo.Network
{
    public interface IRestClient
    {
        string BaseUrl { get; set; }
        string BaseSecureUrl { get; set; }
        string NewBaseUrl { get; set; }
        string NewBaseSecureUrl { get; set; }
        TimeSpan Timeout { get; set; }
        /// <summary>
        /// Results arrive through the callback, not a return value; useSecure is false when
        /// omitted.
        /// </summary>
        void ExecuteAsync<T>(RestRequest request, Action<RestResponse<T>> callback, bool useSecure = false);
    }
}
