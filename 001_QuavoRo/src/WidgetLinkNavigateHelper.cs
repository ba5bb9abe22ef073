/*
 * Maps a widget link to a page resolved from the container, with constructor arguments overridden
 * by name, then pushes that page on the given page's navigation stack. Where a case has no value
 * for a string argument, it passes null wrapped in InjectionParameter<string>. A Search or WebLink
 * case whose link part is missing leaves no target, so nothing is pushed.
 */
using QuavoRo.DTO;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;

namespace QuavoRo
{
    /// <summary>
    /// Opens the page a home widget's link points at, on top of the given page: a product's
    /// detail, a category's sub-categories or products (by HasChild), a search's results, or a
    /// web page.
    /// </summary>
    public class WidgetLinkNavigateHelper
    {
        public void Navigate(WidgetLinkDTO widgetLink, Page page)
        {
            // A null link or page does nothing, and so does a link type with no case below.
            if (widgetLink == null || page == null) return;
            Page target = null;
            switch (widgetLink.WidgetLinkType)
            {
                case WidgetLinkType.Product:
                    // Only productID is overridden here; the container supplies anything else the
                    // page needs.
                    target = Container.Resolve<ProductDetailPage>(new ParameterOverride("productID", widgetLink.ProductWidgetLink.ProductID));
                    break;
                case WidgetLinkType.Category:
                    // A category with children opens its sub-category list and one without opens
                    // its products, so a category whose HasChild is false goes straight to
                    // ProductsPage with showAll false.
                    if (widgetLink.CategoryWidgetLink.HasChild)
                    {
                        target = Container.Resolve<CategoriesPage>(
                            new ParameterOverride("parentCategoryID", widgetLink.CategoryWidgetLink.CategoryID),
                            new ParameterOverride("parentCategoryName", widgetLink.CategoryWidgetLink.Name),
                            new ParameterOverride("isTabbedRoot", false),
                            new ParameterOverride("isFromLeftMenu", false));
                    }
                    else
                    {
                        // The null search text is wrapped in InjectionParameter<string>, which
                        // gives the container the value's type along with the null.
                        target = Container.Resolve<ProductsPage>(
                            new ParameterOverride("categoryID", widgetLink.CategoryWidgetLink.CategoryID),
                            new ParameterOverride("categoryName", widgetLink.CategoryWidgetLink.Name),
                            new ParameterOverride("searchText", new InjectionParameter<string>(null)),
                            new ParameterOverride("showAll", false),
                            new ParameterOverride("isTabbedRoot", false));
                    }
                    break;
                case WidgetLinkType.Search:
                    if (widgetLink.SearchWidgetLink != null)
                    {
                        // A search opens the same products page with no category and the link's
                        // search text.
                        target = Container.Resolve<ProductsPage>(
                            new ParameterOverride("categoryID", new InjectionParameter<string>(null)),
                            new ParameterOverride("categoryName", new InjectionParameter<string>(null)),
                            new ParameterOverride("searchText", widgetLink.SearchWidgetLink.SearchText),
                            new ParameterOverride("showAll", false),
                            new ParameterOverride("isTabbedRoot", false));
                    }
                    break;
                case WidgetLinkType.WebLink:
                    if (widgetLink.WebWidgetLink != null)
                    {
                        // The page gets only a title, the URL type and the address; Cookies and
                        // Body stay unset.
                        var webPage = new PageDTO
                        {
                            Title = widgetLink.WebWidgetLink.Title,
                            PageType = PageType.Url,
                            Url = widgetLink.WebWidgetLink.WebLink
                        };
                        target = Container.Resolve<WebPage>(new ParameterOverride("page", webPage));
                    }
                    break;
            }
            if (target != null)
            {
                // The push is started but not awaited, so Navigate returns before the page
                // appears.
                page.Navigation.PushAsync(target);
            }
        }
    }
}
