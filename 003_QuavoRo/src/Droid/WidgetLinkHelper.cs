/*
 * Opens the screen that a tapped widget points to, chosen by WidgetLinkType. Category links open a
 * subcategory list when the category has children and its product list otherwise; product links
 * open the detail screen; search links open search with preset text. Web links become a Url-type
 * PageDTO passed as JSON to PageScreen. A null link or an unhandled type does nothing.
 */
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    public class WidgetLinkHelper
    {
        public static void Navigate(Context context, WidgetLinkDTO widgetLink)
        {
            if (widgetLink == null) return;
            switch (widgetLink.WidgetLinkType)
            {
                case WidgetLinkType.Category:
                    // Intents are built on the application context but started from the caller's
                    // context; the category list receives this category under its parent keys.
                    Intent categoryIntent = new Intent(Application.Context, typeof(CategoryListScreen));
                    categoryIntent.PutExtra("parentCategoryID", widgetLink.CategoryWidgetLink.CategoryID);
                    categoryIntent.PutExtra("parentCategoryName", widgetLink.CategoryWidgetLink.Name);
                    // Example: for a category with HasChild false, the subcategory intent is built
                    // but never started, and the id and name go to the product list under
                    // categoryID and categoryName instead.
                    if (widgetLink.CategoryWidgetLink.HasChild)
                    {
                        context.StartActivity(categoryIntent);
                    }
                    else {
                        Intent productIntent = new Intent(Application.Context, typeof(ProductListScreen));
                        productIntent.PutExtra("categoryID", widgetLink.CategoryWidgetLink.CategoryID);
                        productIntent.PutExtra("categoryName", widgetLink.CategoryWidgetLink.Name);
                        context.StartActivity(productIntent);
                    }
                    break;
                case WidgetLinkType.Product:
                    Intent productDetailIntent = new Intent(Application.Context, typeof(ProductDetailScreen));
                    productDetailIntent.PutExtra("productID", widgetLink.ProductWidgetLink.ProductID);
                    productDetailIntent.PutExtra("productName", widgetLink.ProductWidgetLink.Name);
                    context.StartActivity(productDetailIntent);
                    break;
                case WidgetLinkType.Search:
                    // Search and web links are skipped silently when their payload is null.
                    if (widgetLink.SearchWidgetLink != null)
                    {
                        Intent productSearchIntent = new Intent(Application.Context, typeof(ProductSearchScreen));
                        productSearchIntent.PutExtra("searchText", widgetLink.SearchWidgetLink.SearchText);
                        context.StartActivity(productSearchIntent);
                    }
                    break;
                case WidgetLinkType.WebLink:
                    if (widgetLink.WebWidgetLink != null)
                    {
                        // The web link is wrapped in a page object because PageScreen reads a
                        // serialized PageDTO from its "page" extra, and the Url type marks it as a
                        // link to load.
                        var page = new PageDTO()
                        {
                            Title = widgetLink.WebWidgetLink.Title,
                            PageType = PageType.Url,
                            Url = widgetLink.WebWidgetLink.WebLink
                        };
                        Intent webIntent = new Intent(Application.Context, typeof(PageScreen));
                        webIntent.PutExtra("page", JsonConvert.SerializeObject(page));
                        context.StartActivity(webIntent);
                    }
                    break;
                default:break;
            }
        }
    }
}
