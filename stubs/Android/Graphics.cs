// Stand-in for the Android platform (see Android.csproj): colours, bitmaps (their bytes and size,
// read from the PNG or JPEG header), drawables, locations, the media store and cursors. Nothing is
// drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Content;
using Android.Graphics;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b) : this(255 << 24 | r << 16 | g << 8 | b)
        {
        }

        public static Color Black => new Color(0, 0, 0);

        /// <summary>
        /// Reads "#RRGGBB" or "#AARRGGBB"; anything else throws, as on Android.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red" throw here, whereas Android's parseColor also accepts a
            // set of names.
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                throw new ArgumentException("Unknown color: " + colorString);
            }
            return new Color(unchecked((int)(colorString.Length == 7 ? 0xff000000 | value : value)));
        }

        public static explicit operator int(Color color) => color._argb;

        public override string ToString() => "#" + _argb.ToString("X8");
    }

    [Flags]
    public enum PaintFlags
    {
        StrikeThruText = 16
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// An image as its encoded bytes and its size.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }

        private byte[] _data;

        public Bitmap(byte[] data, int width, int height)
        {
            _data = data;
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Only the size changes; the source's encoded bytes are kept as they are, not resampled as
        /// on Android.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(src._data, dstWidth, dstHeight);

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The stored bytes are written whatever the format and quality, whereas Android
            // encodes the pixels in the format asked for.
            stream.Write(_data, 0, _data.Length);
            return true;
        }

        public void Recycle()
        {
            // After this, Compress writes nothing and still returns true; Android refuses to
            // compress a recycled bitmap.
            _data = new byte[0];
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// A bitmap of the bytes; null when they are no PNG or JPEG image, as Android answers.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            // Only PNG and JPEG are recognised here; Android also decodes formats such as GIF, BMP
            // and WebP, which give null in this stub.
            if (length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P')
            {
                return new Bitmap(bytes, BigEndian(bytes, 16), BigEndian(bytes, 20));
            }
            for (var i = 2; length >= 4 && bytes[0] == 0xff && bytes[1] == 0xd8 && i + 9 < length; i += 2 + (bytes[i + 2] << 8 | bytes[i + 3]))
            {
                if (bytes[i + 1] >= 0xc0 && bytes[i + 1] <= 0xc2)
                {
                    return new Bitmap(bytes, bytes[i + 7] << 8 | bytes[i + 8], bytes[i + 5] << 8 | bytes[i + 6]);
                }
            }
            return null;
        }

        private static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            // The mode is ignored; only the colour is kept.
            ColorFilter = color;
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) : this(bitmap)
        {
        }

        public Bitmap Bitmap { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public float CornerRadius { get; private set; }

        public Color StrokeColor { get; private set; }

        public void SetColor(int argb)
        {
            Color = argb;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public void SetStroke(int width, Color color)
        {
            // The width is ignored; only the colour is kept.
            StrokeColor = color;
        }
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int defaultColor)
        {
            DefaultColor = defaultColor;
        }

        public int DefaultColor { get; }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        void Close();
    }

    /// <summary>
    /// A cursor over rows of named string columns.
    /// </summary>
    public class RowCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<string[]> _rows;
        private int _position = -1;

        public RowCursor(string[] columns, List<string[]> rows)
        {
            _columns = columns;
            _rows = rows;
        }

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public string GetString(int columnIndex) => _rows[_position][columnIndex];

        public void Close()
        {
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Images
        {
            public static class ImageColumns
            {
                public const string DisplayName = "_display_name";
            }

            public static class Media
            {
                /// <summary>
                /// The image a content or file URI names on the device.
                /// </summary>
                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    var bytes = File.ReadAllBytes(ContentResolver.FileOf(url));
                    return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length) ?? throw new IOException("Not an image: " + url);
                }
            }
        }
    }
}
