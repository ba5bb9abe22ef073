using System;
using System.Globalization;
using System.Threading;
using QuavoRo.UI;
using Xunit;

namespace QuavoRo.Tests
{
    public class LangTests
    {
        [Fact]
        public void Every_key_has_a_turkish_and_an_english_text()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                foreach (LangKey key in Enum.GetValues(typeof(LangKey)))
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("tr");
                    var turkish = Lang.Get(key);
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                    var english = Lang.Get(key);
                    Assert.False(string.IsNullOrWhiteSpace(turkish) || turkish == "MISSING_LANG", key.ToString());
                    Assert.False(string.IsNullOrWhiteSpace(english) || english == "MISSING_LANG", key.ToString());
                }
                Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
                Assert.Equal("Sepetim", Lang.Get(LangKey.MY_CART));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal("My Cart", Lang.Get(LangKey.MY_CART));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
