// Stand-in for AForge.NET's imaging library (AForge.Imaging, AForge.Imaging.Filters), which no
// registry serves: only what 004's Evercam driver calls, doing the real work. UnmanagedImage wraps
// or owns image memory; BayerFilterOptimized turns an 8-bit GRBG Bayer image into a 24-bit colour image
// (bytes in B, G, R order, as AForge stores them) by averaging each colour over the 3x3
// neighbourhood; Grayscale weighs the R, G and B of a 24-bit image into an 8-bit one.
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    public class UnmanagedImage : IDisposable
    {
        private bool _ownsMemory;

        /// <summary>Wraps image memory that the caller keeps and frees.</summary>
        public UnmanagedImage(IntPtr imageData, int width, int height, int stride, PixelFormat pixelFormat)
        {
            ImageData = imageData;
            Width = width;
            Height = height;
            Stride = stride;
            PixelFormat = pixelFormat;
        }

        public IntPtr ImageData { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Stride { get; private set; }
        public PixelFormat PixelFormat { get; private set; }

        /// <summary>A new image whose memory it owns, zeroed.</summary>
        internal static UnmanagedImage Create(int width, int height, PixelFormat pixelFormat)
        {
            int bytesPerPixel = pixelFormat == PixelFormat.Format24bppRgb ? 3 : 1;
            int stride = width * bytesPerPixel;
            IntPtr data = Marshal.AllocHGlobal(stride * height);
            Marshal.Copy(new byte[stride * height], 0, data, stride * height);
            return new UnmanagedImage(data, width, height, stride, pixelFormat) { _ownsMemory = true };
        }

        public void Dispose()
        {
            if (_ownsMemory && ImageData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ImageData);
                ImageData = IntPtr.Zero;
            }
        }
    }
}

namespace AForge.Imaging.Filters
{
    /// <summary>Byte offsets of the colours in a 24-bit pixel.</summary>
    internal static class RGB
    {
        public const int R = 2, G = 1, B = 0;
    }

    /// <summary>The colour order of the 2x2 Bayer cell, row by row.</summary>
    public enum BayerPattern
    {
        GRBG,
    }

    public class BayerFilterOptimized
    {
        public BayerPattern Pattern { get; set; }

        public unsafe UnmanagedImage Apply(UnmanagedImage source)
        {
            if (source.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("The source image must be 8 bpp.", "source");

            // Colour (as a byte offset) of each position of the GRBG cell: [y % 2, x % 2].
            int[,] cell = { { RGB.G, RGB.R }, { RGB.B, RGB.G } };

            int width = source.Width, height = source.Height;
            var result = UnmanagedImage.Create(width, height, PixelFormat.Format24bppRgb);
            byte* src = (byte*)source.ImageData;
            byte* dst = (byte*)result.ImageData;
            var sums = new int[3];
            var counts = new int[3];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Array.Clear(sums, 0, 3);
                    Array.Clear(counts, 0, 3);
                    for (int ny = Math.Max(0, y - 1); ny <= Math.Min(height - 1, y + 1); ny++)
                    {
                        for (int nx = Math.Max(0, x - 1); nx <= Math.Min(width - 1, x + 1); nx++)
                        {
                            int colour = cell[ny % 2, nx % 2];
                            sums[colour] += src[ny * source.Stride + nx];
                            counts[colour]++;
                        }
                    }

                    byte* pixel = dst + y * result.Stride + x * 3;
                    int own = cell[y % 2, x % 2];
                    for (int colour = 0; colour < 3; colour++)
                    {
                        pixel[colour] = colour == own
                            ? src[y * source.Stride + x]
                            : (byte)(counts[colour] == 0 ? 0 : sums[colour] / counts[colour]);
                    }
                }
            }
            return result;
        }
    }

    public class Grayscale
    {
        private readonly double _red, _green, _blue;

        public Grayscale(double cr, double cg, double cb)
        {
            _red = cr;
            _green = cg;
            _blue = cb;
        }

        public unsafe UnmanagedImage Apply(UnmanagedImage source)
        {
            if (source.PixelFormat != PixelFormat.Format24bppRgb)
                throw new ArgumentException("The source image must be 24 bpp.", "source");

            var result = UnmanagedImage.Create(source.Width, source.Height, PixelFormat.Format8bppIndexed);
            for (int y = 0; y < source.Height; y++)
            {
                byte* src = (byte*)source.ImageData + y * source.Stride;
                byte* dst = (byte*)result.ImageData + y * result.Stride;
                for (int x = 0; x < source.Width; x++, src += 3)
                {
                    double value = _red * src[RGB.R] + _green * src[RGB.G] + _blue * src[RGB.B];
                    dst[x] = (byte)Math.Min(255, Math.Max(0, value));
                }
            }
            return result;
        }
    }
}
