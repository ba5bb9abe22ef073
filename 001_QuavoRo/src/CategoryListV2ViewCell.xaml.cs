/*
 * Shows one category as a list row and opens the next page when the row is tapped. When the
 * binding context is set, it shows or hides an icon according to the store settings, colours it
 * from the theme, and sets the name label. On tap it pushes either a subcategory page or a product
 * page. The session service is resolved on first use and then reused. The tap handler reads the
 * category stored at binding time.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryListV2ViewCell : StackLayout
    {
        private ISessionService _sessionService;
        private CategoryDTO _category;

        public ISessionService SessionService
        {
            get
            {
                // Resolved from the container on first access only, then cached in the field.
                if(_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }

        public CategoryListV2ViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context changes nothing, so the row keeps whatever it showed before.
            if (BindingContext != null)
            {
                // The cast throws if the context is not a CategoryDTO. The category is kept for
                // the tap handler.
                _category = (CategoryDTO)BindingContext;

                if (SessionService.Store.Settings.ShowCategoryIcon)
                {
                    IconStackLayout.IsVisible = true;

                    if (_category.Icon != null)
                    {
                        // Both image flags are set in each branch, so exactly one of the two
                        // images is visible.
                        CategoryImage.IsVisible = true;
                        CategoryDefaultImage.IsVisible = false;
                        CategoryImage.Source = ImageSource.FromUri(new Uri(_category.Icon));

                    }
                    else
                    {
                        CategoryImage.IsVisible = false;
                        CategoryDefaultImage.IsVisible = true;
                        // Before the source is assigned, black ("000000") in the SVG is mapped to
                        // the theme's menu text colour.
                        CategoryDefaultImage.ReplaceStringMap = new Dictionary<string, string>
                        {
                            { "000000", SessionService.Store.Theme.MenuTextColor }
                        };
                        CategoryDefaultImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("categories_icon.svg"));
                    }
                }
                
                else
                {
                    IconStackLayout.IsVisible = false;
                }

                NameLabel.Text = _category.Name;
                NameLabel.TextColor = Color.FromHex(SessionService.Store.Theme.PrimaryColor);
            }
        }

        public void OnCategoryTabbed(object sender, EventArgs e)
        {
            // A category with children opens a non-root CategoriesPage for that category. Any
            // other category opens a ProductsPage for it.
            if(_category.HasChild)
            {
                // Unity matches each override by constructor parameter name, so these strings must
                // match the page constructor's parameter names.
                var page = Container.Resolve<CategoriesPage>(
                    new ParameterOverride("parentCategoryID", _category.ID),
                    new ParameterOverride("parentCategoryName", _category.Name),
                    new ParameterOverride("isTabbedRoot", false),
                    new ParameterOverride("isFromLeftMenu", false));

                // The push is not awaited, so the handler returns before navigation finishes.
                Navigation.PushAsync(page);
            }
            else
            {
                var page = Container.Resolve<ProductsPage>(
                    new ParameterOverride("categoryID", _category.ID),
                    new ParameterOverride("categoryName", _category.Name),
                    new ParameterOverride("searchText", new Unity.Injection.InjectionParameter<string>(null)),
                    new ParameterOverride("showAll", false),
                    new ParameterOverride("isTabbedRoot", false));

                Navigation.PushAsync(page);
            }
        }
    }
}
