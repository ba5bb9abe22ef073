/*
 * Builds the app-info page from its XAML, then sets a localized title, the theme's background
 * color from the session store, a logo and a localized caption.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoRo.Api;
using QuavoRo.UI;
using QuavoRo.Services;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUsPage : ContentPage
    {
        ISessionService _sessionService;
        public ISessionService SessionService
        {
            get
            {
                // Resolves the session service from Container on first use and caches it in the
                // field.
                return _sessionService ?? (_sessionService = Container.Resolve<ISessionService>());
            }
        }

        public AboutUsPage ()
        {
            // Must run first, because the controls set in InitializeViewControls come from the
            // loaded XAML.
            InitializeComponent();
            InitializeViewControls();
        }
        public void InitializeViewControls()
        {
            Title = Lang.Get(LangKey.APP_INFO);
            BackgroundColor = Color.FromHex(SessionService.Store.Theme.BackgroundColor);

            LogoImage.Source = ImageSource.FromFile("Logo.png");
            PoweredByLabel.Text = Lang.Get(LangKey.POWERED_BY); 
        }
    }
}
