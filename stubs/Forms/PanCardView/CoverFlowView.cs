// Stand-in for PanCardView (CardsView package, not served): the cover-flow view keeps its items,
// selection and template, and holds its child views; the processors keep their factors. No
// animation is done.
using System.Collections;
using Xamarin.Forms;

namespace PanCardView
{
    public class CoverFlowView : AbsoluteLayout
    {
        public IList ItemsSource { get; set; }

        public int SelectedIndex { get; set; }

        public bool IsCyclical { get; set; }

        public double PositionShiftValue { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public object FrontViewProcessor { get; set; }

        public object BackViewProcessor { get; set; }
    }
}

namespace PanCardView.Processors
{
    public class BaseCoverFlowFrontViewProcessor
    {
        public double ScaleFactor { get; set; }

        public double OpacityFactor { get; set; }
    }

    public class BaseCoverFlowBackViewProcessor
    {
        public double ScaleFactor { get; set; }

        public double OpacityFactor { get; set; }
    }
}

namespace PanCardView.Controls
{
    public class LeftArrowControl : ContentView
    {
        public ImageSource ImageSource { get; set; }
    }

    public class RightArrowControl : ContentView
    {
        public ImageSource ImageSource { get; set; }
    }
}
