// Stand-in for Xamarin.Forms.PancakeView (not served): a content view with a gradient background
// whose stops and points it keeps. Nothing is drawn.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public GradientStopCollection BackgroundGradientStops { get; set; } = new GradientStopCollection();

        public Point BackgroundGradientStartPoint { get; set; }

        public Point BackgroundGradientEndPoint { get; set; }
    }

    public class GradientStop
    {
        public Color Color { get; set; }

        public float Offset { get; set; }
    }

    public class GradientStopCollection : ObservableCollection<GradientStop>
    {
    }
}
