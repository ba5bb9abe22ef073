/*
 * Fills one side-menu row from its MasterPageItem binding context. It shows the item's title in
 * the theme's menu text colour. When the settings enable category icons, it also shows the
 * category's remote icon or, if there is none, a bundled SVG recoloured to match the text. The
 * session service is resolved on first use and reused for every later rebind.
 */
using FFImageLoading.Svg.Forms;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemViewCell : ViewCell
    {
        private ISessionService _sessionService;
        public ISessionService SessionService
        {
            get
            {
                if(_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }
                return _sessionService;
            }
        }

        public MenuItemViewCell() {
            InitializeComponent ();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context leaves the views as they were.
            if (BindingContext != null)
            {
                // Direct cast: a context that is not a MasterPageItem throws InvalidCastException.
                var menuData = (MasterPageItem)BindingContext;

                if (SessionService.Store.Settings.ShowCategoryIcon)
                {
                    IconStackLayout.IsVisible = true;
                    // The theme's primary colour is prefixed with "#" to build the border hex
                    // value.
                    ImageCircleTransformation.BorderHexColor = "#" + SessionService.Store.Theme.PrimaryColor;

                    if (menuData.Category.Icon != null)
                    {
                        CategoryImage.IsVisible = true;
                        CategoryDefaultImage.IsVisible = false;
                        // The icon string must be an absolute URI, or the Uri constructor throws.
                        CategoryImage.Source = ImageSource.FromUri(new System.Uri(menuData.Category.Icon));
                    } else
                    {
                        // Swaps the SVG's black "000000" fill for the menu text colour so the
                        // default icon matches the label.
                        CategoryDefaultImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", SessionService.Store.Theme.MenuTextColor } };
                        CategoryDefaultImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("categories_icon.svg"));
                        CategoryImage.IsVisible = false;
                        CategoryDefaultImage.IsVisible = true;
                    }
                } else
                {
                    IconStackLayout.IsVisible = false;
                }
                
                MenuIconLabel.Text = menuData.Title;
                MenuIconLabel.TextColor = Color.FromHex(SessionService.Store.Theme.MenuTextColor);
            }
        }
    }
}
