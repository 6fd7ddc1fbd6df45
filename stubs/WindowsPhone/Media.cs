// Stand-in of Silverlight's media for the phone: colours, brushes, bitmaps (decoded and encoded
// with StbImageSharp and StbImageWriteSharp) and the UI thread's timer, driven by phone time.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using StbImageSharp;
using StbImageWriteSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }

    public class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get; }
    }

    public class ImageSource { }

    public class Transform { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        internal byte[] Rgba = Array.Empty<byte>();

        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        public void SetSource(Stream streamSource)
        {
            var image = ImageResult.FromStream(streamSource, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            (PixelWidth, PixelHeight, Rgba) = (image.Width, image.Height, image.Data);
        }

        // The pixels stretched to width x height.
        internal byte[] Stretched(int width, int height)
        {
            var pixels = new byte[width * height * 4];
            for (int y = 0; y < height && PixelHeight > 0; y++)
                for (int x = 0; x < width; x++)
                    Array.Copy(Rgba, ((y * PixelHeight / height) * PixelWidth + x * PixelWidth / width) * 4, pixels, (y * width + x) * 4, 4);
            return pixels;
        }
    }

    public class BitmapImage : BitmapSource { }

    public class WriteableBitmap : BitmapSource
    {
        internal WriteableBitmap() { }

        // Draws the element, an Image, at its Width x Height.
        public WriteableBitmap(UIElement element, Transform transform)
        {
            // Only an Image can be drawn, with its Source stretched to its Width x Height, and the
            // transform is ignored; Silverlight renders any element with the transform applied.
            var image = (Image)element;
            (PixelWidth, PixelHeight) = ((int)image.Width, (int)image.Height);
            Rgba = ((BitmapSource)image.Source).Stretched(PixelWidth, PixelHeight);
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            new ImageWriter().WriteJpg(bitmap.Stretched(targetWidth, targetHeight), targetWidth, targetHeight,
                StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, targetStream, quality);
        }
    }
}

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        static readonly List<DispatcherTimer> started = new();
        static TimeSpan now;
        TimeSpan due;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            due = now + Interval;
            started.Add(this);
        }

        // Phone time passes: each started timer ticks, on this (the UI) thread, as often as it is due.
        public static void Pass(TimeSpan time)
        {
            // Timers advance only when Pass is called; Silverlight's timers tick on wall-clock
            // time through the dispatcher.
            var end = now + time;
            for (var next = started.MinBy(t => t.due); next != null && next.due <= end; next = started.MinBy(t => t.due))
            {
                now = next.due;
                next.due += next.Interval;
                next.Tick?.Invoke(next, EventArgs.Empty);
            }
            now = end;
        }
    }
}
