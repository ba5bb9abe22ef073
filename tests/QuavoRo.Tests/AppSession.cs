using System;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using QuavoRo.ShopApi;
using Xunit;

namespace QuavoRo.Tests
{
    /// <summary>
    /// The app on a fresh device, talking to its own shop API started in this process; the test
    /// drives it through the device API.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public Shop Shop { get; }

        public string BaseUrl { get; }

        private readonly WebApplication _api;

        public AppSession(Action<Shop> setup = null, string launcher = "SplashActivity")
        {
            (_api, Shop, BaseUrl) = ShopApiHost.Start();
            setup?.Invoke(Shop);
            Environment.SetEnvironmentVariable("QUAVORO_API_BASE_URL", BaseUrl);
            typeof(App).Assembly.GetTypes();
            Phone.Reset();
            if (launcher != null)
            {
                Phone.Launch(launcher);
            }
        }

        /// <summary>
        /// The screen, after checking the app has not crashed.
        /// </summary>
        public static string Screen()
        {
            var screen = Phone.Screen();
            Assert.DoesNotContain("CRASH", screen);
            return screen;
        }

        public static string Tap(string target)
        {
            Phone.Tap(target);
            return Screen();
        }

        public static string Type(string target, string text)
        {
            Phone.Type(target, text);
            return Screen();
        }

        public static string Pick(string target, string value)
        {
            Phone.Pick(target, value);
            return Screen();
        }

        public static string Back()
        {
            Phone.Back();
            return Screen();
        }

        /// <summary>
        /// Logs in as the seeded customer from the More tab.
        /// </summary>
        public static string Login(string email = "ayse@example.com", string password = "Demo1234")
        {
            Tap("Daha Fazla");
            Tap("Giriş Yap");
            Type("EmailEntry", email);
            Type("PasswordEntry", password);
            return Tap("LoginFrame");
        }

        public void Dispose()
        {
            _api.StopAsync().GetAwaiter().GetResult();
        }
    }
}
