/*
 * Always returns the one assigned grid template, whatever the item or container, and returns null
 * while it is unset.
 */
using Xamarin.Forms;

namespace QuavoRo
{
    public class ProductGridViewSelector : DataTemplateSelector
    {
        public DataTemplate ProductGridDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return ProductGridDataTemplate;
        }
    }
}
