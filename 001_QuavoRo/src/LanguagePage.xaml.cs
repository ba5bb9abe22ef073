/*
 * A language picker page that offers Turkish and English and marks the current choice. It marks
 * Turkish when the session code is "tr" and English otherwise. Tapping the unmarked option swaps
 * the check images, stores the new code in the session and calls InitializeISOCode on the page's
 * Lang instance. It then replaces the application's main page with a newly resolved SplashPage, so
 * the app restarts from the splash screen. Tapping the option that is already marked does nothing.
 */
using QuavoRo.Services;
using QuavoRo.UI;
using System;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePage : ContentPage
    {
        ISessionService _sessionService;
        Lang _lang;
        public LanguagePage()
        {
            InitializeComponent();
            _sessionService = Container.Resolve<ISessionService>();
            _lang = new Lang();
            InitializeViewControls();
        }
        public void InitializeViewControls()
        {
            // The theme colour is a hex string, so Color.FromHex parses it here.
            BackgroundColor = Color.FromHex(_sessionService.Store.Theme.BackgroundColor);
            Title = Lang.Get(LangKey.LANGUAGE);
            NavigationPage.SetBackButtonTitle(this, Lang.Get(LangKey.BACK));
            TurkishTitleLabel.Text = Lang.Get(LangKey.TURKISH);
            EnglishTitleLabel.Text = Lang.Get(LangKey.ENGLISH);
            // Any code other than "tr", null included, shows English as the marked option.
            if (_sessionService.LanguageISOCode == "tr")
            {
                TurkiskCheckedRectangleImage.IsVisible = true;
                TurkishRectangleImage.IsVisible = false;
                EnglishCheckedRectangleImage.IsVisible = false;
                EnglisRectangleImage.IsVisible = true;
            }
            else
            {
                TurkiskCheckedRectangleImage.IsVisible = false;
                TurkishRectangleImage.IsVisible = true;
                EnglishCheckedRectangleImage.IsVisible = true;
                EnglisRectangleImage.IsVisible = false;
            }
        }
        public void TurkishLabelTapped(object sender, EventArgs e)
        {
            // This guard keeps a tap on the language already in use from restarting the app.
            if (!TurkiskCheckedRectangleImage.IsVisible)
            {
                TurkishCheckEvent();
            }
        }
        public void EnglishLabelTapped(object sender, EventArgs e)
        {
            if (!EnglishCheckedRectangleImage.IsVisible)
            {
                EnglishCheckEvent();
            }
        }
        public void TurkishCheckEvent()
        {
            TurkiskCheckedRectangleImage.IsVisible = true;
            TurkishRectangleImage.IsVisible = false;
            EnglishCheckedRectangleImage.IsVisible = false;
            EnglisRectangleImage.IsVisible = true;

            _sessionService.LanguageISOCode = "tr";

            _lang.InitializeISOCode();
            // Unity's ParameterOverride sets the SplashPage constructor argument named
            // pushNotification to null, so this restart carries no notification.
            Application.Current.MainPage = Container.Resolve<SplashPage>(new ParameterOverride("pushNotification", new InjectionParameter<string>(null)));
        }
        public void EnglishCheckEvent()
        {
            TurkiskCheckedRectangleImage.IsVisible = false;
            TurkishRectangleImage.IsVisible = true;
            EnglishCheckedRectangleImage.IsVisible = true;
            EnglisRectangleImage.IsVisible = false;
            
            _sessionService.LanguageISOCode = "en";

            _lang.InitializeISOCode();
            // This mirrors the Turkish path with the English code.
            Application.Current.MainPage = Container.Resolve<SplashPage>(new ParameterOverride("pushNotification", new InjectionParameter<string>(null)));
        }
    }
}
