// Stand-in for FFImageLoading.Svg.Forms (Xamarin.FFImageLoading.Svg.Forms, not served): the SVG
// image view and the SVG source that reads an embedded resource. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        public Dictionary<string, string> ReplaceStringMap { get; set; }
    }

    /// <summary>
    /// An SVG read from an embedded resource; FromResource fails when the resource is missing.
    /// </summary>
    public class SvgImageSource : StreamImageSource
    {
        public string Resource { get; private set; }

        public Dictionary<string, string> ReplaceStringMap { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SvgImageSource FromResource(string resource, Assembly resolvingAssembly = null, int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true, Dictionary<string, string> replaceStringMap = null)
        {
            var assembly = resolvingAssembly ?? Assembly.GetCallingAssembly();
            byte[] data;
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("No embedded resource " + resource + " in " + assembly.GetName().Name);
                }
                data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
            }
            return new SvgImageSource
            {
                Resource = resource,
                ReplaceStringMap = replaceStringMap,
                Stream = token => Task.FromResult<Stream>(new MemoryStream(data))
            };
        }

        public override string ToString()
        {
            return Resource;
        }
    }
}
