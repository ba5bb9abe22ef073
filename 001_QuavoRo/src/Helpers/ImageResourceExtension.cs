using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo.Helpers
{
    /// <summary>
    /// XAML: {helper:ImageResource Source=name.png} gives the embedded image of that name.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Source == null ? null : ImageSource.FromResource(ImageResourcePath.GetImageResourcePath(Source), typeof(ImageResourceExtension).Assembly);
        }
    }
}
