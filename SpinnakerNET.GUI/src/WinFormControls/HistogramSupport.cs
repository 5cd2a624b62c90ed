using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;

namespace SpinnakerNET.GUI.WinFormControls
{
    /// <summary>
    /// Reads a bitmap's pixels quickly: LockBits copies them out once, GetPixel reads the copy,
    /// UnlockBits lets the bitmap go. Works on 8-bit indexed, 24-bit and 32-bit bitmaps.
    /// </summary>
    internal class LockBitmap
    {
        private readonly Bitmap _source;
        private byte[] _pixels;
        private int _stride;
        private int _bytesPerPixel;
        private Color[] _palette;

        public LockBitmap(Bitmap source)
        {
            _source = source;
        }

        public void LockBits()
        {
            Rectangle rect = new Rectangle(0, 0, _source.Width, _source.Height);
            BitmapData data = _source.LockBits(rect, ImageLockMode.ReadOnly, _source.PixelFormat);
            try
            {
                _stride = data.Stride;
                _bytesPerPixel = Image.GetPixelFormatSize(_source.PixelFormat) / 8;
                _pixels = new byte[Math.Abs(_stride) * _source.Height];
                Marshal.Copy(data.Scan0, _pixels, 0, _pixels.Length);
                _palette = _bytesPerPixel == 1 ? _source.Palette.Entries : null;
            }
            finally
            {
                _source.UnlockBits(data);
            }
        }

        public void UnlockBits()
        {
            _pixels = null;
        }

        public Color GetPixel(int x, int y)
        {
            int i = y * _stride + x * _bytesPerPixel;
            if (_bytesPerPixel == 1)
            {
                return _palette.Length > _pixels[i] ? _palette[_pixels[i]] : Color.FromArgb(_pixels[i], _pixels[i], _pixels[i]);
            }
            return Color.FromArgb(_pixels[i + 2], _pixels[i + 1], _pixels[i]);
        }
    }

    /// <summary>Minimum, maximum and running total of one channel over one row or column.</summary>
    internal class SingleChannelRecord
    {
        public uint Min = uint.MaxValue;
        public uint Max;
        public ulong Total;
    }

    /// <summary>One channel's minimum, maximum and mean for each row or column, in order.</summary>
    internal class RowColChannelStats
    {
        public ArrayList Min = new ArrayList();
        public ArrayList Max = new ArrayList();
        public ArrayList Mean = new ArrayList();
    }

    /// <summary>The row or column statistics of the grey, red, green and blue channels.</summary>
    internal class RowColStats
    {
        public RowColChannelStats Grey = new RowColChannelStats();
        public RowColChannelStats Red = new RowColChannelStats();
        public RowColChannelStats Green = new RowColChannelStats();
        public RowColChannelStats Blue = new RowColChannelStats();
    }

    /// <summary>
    /// Holds a lock shared by every histogram for as long as it is in use, waiting at most the
    /// given time for it; the calculations then do not run side by side.
    /// </summary>
    internal class SingleGlobalInstance : IDisposable
    {
        private static readonly Mutex _mutex = new Mutex(false);
        private readonly bool _hasHandle;

        public SingleGlobalInstance(int timeoutMs)
        {
            try
            {
                _hasHandle = _mutex.WaitOne(timeoutMs, false);
            }
            catch (AbandonedMutexException)
            {
                _hasHandle = true;
            }
            if (!_hasHandle)
            {
                throw new TimeoutException("Timeout waiting for the histogram lock.");
            }
        }

        public void Dispose()
        {
            if (_hasHandle)
            {
                _mutex.ReleaseMutex();
            }
        }
    }
}
