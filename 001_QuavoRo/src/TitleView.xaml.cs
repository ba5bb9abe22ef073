/*
 * A header bar that takes a title and two hex color strings, then applies them to the controls
 * declared in the XAML markup. The header background, the title text and the back-arrow icon are
 * colored from these values. Tapping the back button pops the current page off the navigation
 * stack.
 */
using System;
using FFImageLoading.Svg.Forms;
using QuavoRo.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using System.Collections.Generic;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleView : StackLayout
    {
        string _pageTitle;
        string _headerColor;
        string _textColor;

        public TitleView(string pageTitle, string headerColor, string textColor)
        {
            // This must run before InitializeViewControls, because it creates TitleMainLayout,
            // BackButtonImage and TitleLabel.
            InitializeComponent();

            _pageTitle = pageTitle;
            _headerColor = headerColor;
            _textColor = textColor;

            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            TitleMainLayout.BackgroundColor = Color.FromHex(_headerColor);
            // The map recolors the icon by replacing each "000000" in the SVG text with
            // _textColor, so the arrow matches the title color.
            BackButtonImage.ReplaceStringMap = new Dictionary<string, string>
            {
                {"000000", _textColor},
            };
            BackButtonImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("previous_page_button.svg"));
           
            TitleLabel.Text = _pageTitle;
            TitleLabel.TextColor = Color.FromHex(_textColor);
        }

        public void OnBackButtonTapped(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the pop finishes.
            Navigation.PopAsync();
        }
    }
}
