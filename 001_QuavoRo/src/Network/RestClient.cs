/*
 * Sends requests to the web API on a background task and catches failures of the call itself,
 * reporting them in the RestResponse rather than as exceptions. The public ExecuteAsync picks the
 * base URL and hands off to the private overload, which builds a query string or form body, runs
 * the call under a per-call cancellation timer, then fills Data, status and message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo.Network
{
    /// <summary>
    /// IRestClient over HttpClient. The URL is the base URL plus the request's resource; the
    /// setting QUAVORO_API_BASE_URL, when set, replaces the base URLs. The callback runs on a
    /// worker thread once the answer is read; a null callback is not called.
    /// </summary>
    public class RestClient : IRestClient
    {
        public static readonly string BASE_URL_SETTING = "QUAVORO_API_BASE_URL";

        /// <summary>
        /// Shared by every instance; its own timeout is off, so each call's Timeout, applied
        /// through the token below, bounds the request instead.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private IJsonHelper _jsonHelper;

        public string BaseUrl { get; set; }
        public string BaseSecureUrl { get; set; }
        public string NewBaseUrl { get; set; }
        public string NewBaseSecureUrl { get; set; }
        public TimeSpan Timeout { get; set; }

        public RestClient(PlatformInfo platformInfo, IJsonHelper jsonHelper)
        {
            _jsonHelper = jsonHelper;
            Timeout = platformInfo.SocketTimeout;
        }

        public void ExecuteAsync<T>(RestRequest request, Action<RestResponse<T>> callback, bool useSecure = false)
        {
            // Read on every call, so a change to the setting applies to the next request.
            var baseUrl = Environment.GetEnvironmentVariable(BASE_URL_SETTING);
            if (string.IsNullOrEmpty(baseUrl))
            {
                baseUrl = useSecure ? BaseSecureUrl : BaseUrl;
            }
            // Resource is appended as it stands: base "B/" and resource "cart" give "B/cart", with
            // no slash added or removed.
            Task.Run(() => ExecuteAsync<T>(baseUrl + request.Resource, request, callback));
        }

        private async Task ExecuteAsync<T>(string url, RestRequest request, Action<RestResponse<T>> callback)
        {
            var response = new RestResponse<T>();
            // Null values are left out, so the server sees them as absent.
            var parameters = request.Parameters.Where(x => x.Value != null)
                .Select(x => new KeyValuePair<string, string>(x.Key, Convert.ToString(x.Value, CultureInfo.InvariantCulture)))
                .ToList();
            // The timer starts here, so Timeout counts from before the request is sent.
            using (var cancellation = new CancellationTokenSource(Timeout))
            {
                try
                {
                    HttpResponseMessage message;
                    if (request.Method == HttpMethod.GET)
                    {
                        // Keys and values are percent-escaped; with no parameters, no "?" is
                        // added.
                        var query = string.Join("&", parameters.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));
                        message = await _httpClient.GetAsync(query.Length > 0 ? url + "?" + query : url, cancellation.Token).ConfigureAwait(false);
                    }
                    else
                    {
                        message = await _httpClient.PostAsync(url, new FormUrlEncodedContent(parameters), cancellation.Token).ConfigureAwait(false);
                    }
                    var body = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
                    response.IsSuccessStatusCode = message.IsSuccessStatusCode;
                    // Data is read whatever the status code, as refusals carry a body too; a body
                    // that does not parse ends in the general catch as Error.
                    response.Data = _jsonHelper.DeserializeObject<T>(body);
                    response.ResponseStatus = RestResponseStatus.Completed;
                }
                catch (OperationCanceledException)
                {
                    // No other token is passed, so a cancellation is taken as the timer firing.
                    response.ResponseStatus = RestResponseStatus.TimedOut;
                    response.Message = "The request timed out.";
                }
                catch (Exception e)
                {
                    response.ResponseStatus = RestResponseStatus.Error;
                    response.Message = e.Message;
                }
            }
            callback?.Invoke(response);
        }
    }
}
