/*
 * Shows one category's icon and name from its binding context, and opens a deeper category page or
 * a product list when the category is tapped. A binding context change stores the category and
 * fills the image and label. The tap handler reads that stored category, so the view has to be
 * bound before it is tapped. Both target pages are resolved from Container, with constructor
 * arguments supplied by parameter overrides.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using QuavoRo.DTO;
using QuavoRo.Helpers;
using QuavoRo.Services;
using System;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryIconGridView : StackLayout
    {
        private ISessionService _sessionService;
        public ISessionService SessionService
        {
            get
            {
                // Resolved from Container on first read, then cached in the field.
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }

        private CategoryIconDTO _categoryIcon;

        public CategoryIconGridView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context skips the update, so the last category and its controls stay as they
            // were.
            if (BindingContext != null)
            {
                // The cast throws InvalidCastException if the context is not a CategoryIconDTO.
                _categoryIcon = (CategoryIconDTO)BindingContext;
                InitializeViewControls();
            }
        }

        public void InitializeViewControls()
        {
            if (_categoryIcon.Icon != null)
            {
                CategoryImage.Opacity = 1;
                // new Uri throws UriFormatException for a relative or malformed icon string.
                CategoryImage.Source = ImageSource.FromUri(new Uri(_categoryIcon.Icon));
            }
            else
            {
                // Without an icon URL, a bundled SVG placeholder is shown at 0.3 opacity.
                CategoryImage.Opacity = .3;
                CategoryImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("categories_icon.svg"));
            }

            ShowCategoriesNamesLabel.Text = _categoryIcon.Name;
        }

        public void OnCategoryImageTabbed(object sender, EventArgs e)
        {
            // A category with children opens another CategoriesPage one level down; a category
            // without children lists its products.
            if (_categoryIcon.HasChild)
            {
                var page = Container.Resolve<CategoriesPage>(
                  new ParameterOverride("parentCategoryID", _categoryIcon.ID),
                  new ParameterOverride("parentCategoryName", _categoryIcon.Name),
                  new ParameterOverride("isTabbedRoot", false),
                  new ParameterOverride("isFromLeftMenu", false));
                // PushAsync is not awaited, so the handler returns before navigation completes.
                Navigation.PushAsync(page);
            }
            else
            {
                var page = Container.Resolve<ProductsPage>(
                  new ParameterOverride("categoryID", _categoryIcon.ID),
                  new ParameterOverride("categoryName", _categoryIcon.Name),
                  new ParameterOverride("searchText", new InjectionParameter<string>(null)),
                  new ParameterOverride("showAll", false),
                  new ParameterOverride("isTabbedRoot", false));
                Navigation.PushAsync(page);
            }
        }
    }
}
