using Android.Graphics;

namespace QuavoRo.Droid
{
    public class ImageHelper
    {
        /// <summary>
        /// Fixes one side at its maximum and derives the other from the image's aspect ratio;
        /// bounds of zero or less return the image unchanged.
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap image, int maxWidth, int maxHeight)
        {
            if (maxHeight > 0 && maxWidth > 0)
            {
                var width = image.Width;
                var height = image.Height;

                var ratio = (float)width / height;
                var maxRatio = (float)maxWidth / maxHeight;
                int finalWidth = maxWidth;
                int finalHeight = maxHeight;

                // When the box is wider in shape than the image, the height is fixed: a 400x200
                // image in a 200x50 box becomes 100x50.
                if (maxRatio > ratio)
                {
                    finalWidth = (int)(maxHeight * ratio);
                }
                else
                {
                    finalHeight = (int)(maxWidth / ratio);
                }

                image = Bitmap.CreateScaledBitmap(image, finalWidth, finalHeight, true);
                
                return image;
            }
            else
            {
                return image;
            }
        }
    }
}
