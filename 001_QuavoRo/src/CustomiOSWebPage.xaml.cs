using Plugin.Share;
using Plugin.Share.Abstractions;
using QuavoRo.DTO;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    /// <summary>
    /// CustomWebPage
    /// 
    /// Custom "WebPage" (iOS) that holds the
    /// page to show and uses the safe area.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomiOSWebPage : ContentPage
    {
        // Page DTO property
        public static readonly BindableProperty PageProperty =
            BindableProperty.Create("Page",
                typeof(PageDTO),
                typeof(CustomiOSWebPage),
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Page property
        /// </summary>
        public PageDTO Page
        {
            get
            {
                // Null until a value is set, since the property declares no default.
                return (PageDTO)GetValue(PageProperty);
            }
            set
            {
                SetValue(PageProperty, value);
            }
        }

        /// <summary>
        /// Custom WebPage constructor
        /// </summary>
        /// <param name="page">PageDTO to LOAD</param>
        public CustomiOSWebPage(PageDTO page)
        {
            // Init
            InitializeComponent();
            // The page argument must not be null, since it is dereferenced here. The title is read
            // once, so later changes to Page leave it unchanged.
            Title = page.Title;
            // Takes effect only when this page is pushed onto a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, true);

            // Setting page to load
            Page = page;
        }
    }
}
