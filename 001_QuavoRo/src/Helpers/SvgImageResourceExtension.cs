using System;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo.Helpers
{
    /// <summary>
    /// XAML: {helper:SvgImageResource Source=name.svg} gives the embedded SVG of that name.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class SvgImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Source == null ? null : SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath(Source), typeof(SvgImageResourceExtension).Assembly);
        }
    }
}
