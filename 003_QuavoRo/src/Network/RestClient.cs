/*
 * Contract for a REST client with plain and secure base URLs and a timeout, plus the status
 * reported with each response. The city/town screen treats only Completed with ErrorCode 0 as
 * success.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using QuavoRo.Network.Cookie;
using Square.OkHttp;
using Android.OS;
using Java.Net;

namespace QuavoRo.Network
{
    public interface IRestClient
    {
        string BaseUrl { get; set; }
        string BaseSecureUrl { get; set; }
        TimeSpan Timeout { get; set; }

        void ExecuteAsync<T>(RestRequest request, Action<RestResponse<T>> callback, bool useSecure = false);
    }

    public enum RestResponseStatus
    {
        None = 0,
        Completed = 1,
        Error = 2,
        TimedOut = 3,
        Aborted = 4
    }
}
