/*
 * Gives Xamarin.Forms the same assigned template for every item, ignoring both the item and its
 * container.
 */
using Xamarin.Forms;

namespace QuavoRo
{
    public class FavouritedProductViewSelector : DataTemplateSelector
    {
		public DataTemplate FavouritedProductDataTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			return FavouritedProductDataTemplate;
		}
	}
}
