using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Network;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuavoRo.Tests
{
    /// <summary>
    /// The app's RestClient against a loopback listener: how parameters travel and how answers,
    /// refusals and failures map to RestResponse.
    /// </summary>
    public class RestClientTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _baseUrl;
        /// <summary>
        /// Kept so Dispose can put the process-wide setting back, removing it again if it was
        /// unset.
        /// </summary>
        private readonly string _savedSetting = Environment.GetEnvironmentVariable(RestClient.BASE_URL_SETTING);

        public RestClientTests()
        {
            // Port 0 lets the system choose a free port; the probe is stopped at once so the
            // listener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _baseUrl = "http://127.0.0.1:" + port + "/v1/";
            _listener.Prefixes.Add(_baseUrl);
            _listener.Start();
            // This setting is process-wide, which is why the assembly runs its tests one at a
            // time.
            Environment.SetEnvironmentVariable(RestClient.BASE_URL_SETTING, _baseUrl);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(RestClient.BASE_URL_SETTING, _savedSetting);
            _listener.Close();
        }

        private static RestResponse<T> Execute<T>(RestRequest request, TimeSpan timeout)
        {
            // Requests still reach the listener, so the setting from the constructor decides the
            // address, not this BaseUrl.
            var client = new RestClient(new PlatformInfo { SocketTimeout = timeout }, new JsonHelper()) { BaseUrl = "http://unused.example/" };
            // The callback becomes a task with a 20 second bound, so a callback that never fires
            // fails the test instead of hanging it.
            var done = new TaskCompletionSource<RestResponse<T>>();
            client.ExecuteAsync<T>(request, done.SetResult);
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)));
            return done.Task.Result;
        }

        private Task<string> Answer(int status, string body, int delayMilliseconds = 0)
        {
            return Task.Run(() =>
            {
                var context = _listener.GetContext();
                // A GET with no body leaves a trailing space after the path.
                string received = context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + new StreamReader(context.Request.InputStream).ReadToEnd();
                Thread.Sleep(delayMilliseconds);
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                // The client may have given up after its timeout, so a failed write is ignored
                // rather than faulting the task.
                try
                {
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (HttpListenerException)
                {
                }
                return received;
            });
        }

        [Fact]
        public void Parameters_go_in_the_query_for_get_and_as_a_form_for_post_in_invariant_form_without_nulls()
        {
            var culture = CultureInfo.CurrentCulture;
            // Turkish culture, so culture-dependent formatting of a parameter would show in the
            // expected strings.
            CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                var get = new RestRequest("Product/Search", HttpMethod.GET);
                get.AddParameter("searchText", "kırmızı elma&");
                get.AddParameter("categoryID", null);
                get.AddParameter("isAll", true);
                get.AddParameter("deviceType", (byte)DeviceType.Android);
                var received = Answer(200, "{\"ErrorCode\":0}");
                Assert.Equal(RestResponseStatus.Completed, Execute<BaseResponse>(get, TimeSpan.FromSeconds(10)).ResponseStatus);
                // The space goes as %20, the ampersand as %26 so it cannot split the query, and
                // each ı as its two UTF-8 bytes; null categoryID is left out.
                Assert.Equal("GET /v1/Product/Search?searchText=k%C4%B1rm%C4%B1z%C4%B1%20elma%26&isAll=True&deviceType=2 ", received.Result);

                var post = new RestRequest("Cart/Add", HttpMethod.POST);
                post.AddParameter("quantity", 1.5m.ToString(CultureInfo.InvariantCulture));
                post.AddParameter("pageCount", 40);
                post.AddParameter("postcode", null);
                received = Answer(200, "{\"ErrorCode\":0,\"CartToken\":\"c1\"}");
                Assert.Equal("c1", Execute<CartResponse>(post, TimeSpan.FromSeconds(10)).Data.CartToken);
                Assert.Equal("POST /v1/Cart/Add quantity=1.5&pageCount=40", received.Result);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void A_refusal_is_completed_with_its_body_and_message_while_silence_times_out_and_no_server_is_an_error()
        {
            Answer(400, "{\"ErrorCode\":11,\"Message\":\"E-mail taken\"}");
            var refused = Execute<RegisterResponse>(new RestRequest("Account/Register", HttpMethod.POST), TimeSpan.FromSeconds(10));
            // A 400 with a body still completes: IsSuccessStatusCode carries the refusal, and Data
            // and Message come from the body.
            Assert.Equal(RestResponseStatus.Completed, refused.ResponseStatus);
            Assert.False(refused.IsSuccessStatusCode);
            Assert.Equal(11, refused.Data.ErrorCode);
            Assert.Equal("E-mail taken", refused.Message);

            Answer(200, "{}", 3000);
            var slow = Execute<BaseResponse>(new RestRequest("Store/Detail", HttpMethod.GET), TimeSpan.FromMilliseconds(500));
            Assert.Equal(RestResponseStatus.TimedOut, slow.ResponseStatus);
            Assert.Null(slow.Data);

            // With the listener closed the connection fails, which must come back as Error with a
            // message, not as a timeout.
            _listener.Close();
            var failed = Execute<BaseResponse>(new RestRequest("Store/Detail", HttpMethod.GET), TimeSpan.FromSeconds(10));
            Assert.Equal(RestResponseStatus.Error, failed.ResponseStatus);
            Assert.False(string.IsNullOrEmpty(failed.Message));
        }
    }
}
