/*
 * Builds a title bar for a products page from a title, a hex header color and a hex text color,
 * and handles taps on its back button. The constructor stores its arguments before calling
 * InitializeViewControls, which reads them, and the back handler uses the stored left-menu flag.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using QuavoRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPageTitleView: StackLayout
    {

        #region private class variable(s)
 
        string _pageTitle;
        string _headerColor;
        string _textColor;
        bool _isFromLeftMenu;

        #endregion        

        #region public class constructor

        public ProductsPageTitleView(string pageTitle, string headerColor, string textColor, bool isFromLeftMenu)
        {
            InitializeComponent();

            _pageTitle = pageTitle;
            _headerColor = headerColor;
            _textColor = textColor;
            _isFromLeftMenu = isFromLeftMenu;
 
            // Must come after the field assignments, because it reads those fields.
            InitializeViewControls();
        }
        #endregion


        #region public class method(s)
        public void InitializeViewControls()
        {
            TitleMainLayout.BackgroundColor = Color.FromHex(_headerColor);
            // Replaces the text 000000 in the SVG with the text color, so the back arrow matches
            // the title text.
            BackButtonImage.ReplaceStringMap = new Dictionary<string, string>{{"000000", _textColor}};
            BackButtonImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("previous_page_button.svg"));
            TitleLabel.Text = _pageTitle;
            TitleLabel.TextColor = Color.FromHex(_textColor);
        }
             
        #endregion


        #region public class method(s)
        public void OnBackButtonTapped (object sender, EventArgs e)
        {
            if (_isFromLeftMenu)
            {
                // When opened from the left menu, the second tab is selected before the page is
                // popped.
                MainTabbedPage.Instance.CurrentPage = MainTabbedPage.Instance.Children[1];
            }
            Navigation.PopAsync ();
        }
        #endregion
    }
}
