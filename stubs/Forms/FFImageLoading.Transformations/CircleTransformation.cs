// Stand-in for FFImageLoading.Transformations (not served): the circle crop settings an image
// carries. Nothing is drawn.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string BorderHexColor { get; set; }

        public double BorderSize { get; set; }
    }
}
