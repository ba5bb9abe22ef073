namespace QuavoRo.Services
{
    /// <summary>
    /// The store this app belongs to: its ID on the web API, its default language and the colour
    /// behind the splash image.
    /// </summary>
    public class StoreService : IStoreService
    {
        public string StoreID { get { return "637"; } }

        public string LanguageCode { get { return "tr"; } }

        public string SplashBackgroundColor { get { return "#FFFFFF"; } }
    }
}
