using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ManagedIO
{
	/// <summary>
	/// Makes 8-bit grey bitmaps and fills them with tightly packed grey frames.
	/// </summary>
	public static class DataToBitmapConverter
	{
		/// <summary>
		/// An 8-bit indexed bitmap whose palette maps index i to grey level i.
		/// </summary>
		public static Bitmap CreateGrayscaleBitmap(int width, int height)
		{
			var bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			// The palette property returns a copy; it takes effect only when set back.
			ColorPalette palette = bitmap.Palette;
			for (int i = 0; i < 256; i++)
			{
				palette.Entries[i] = Color.FromArgb(i, i, i);
			}
			bitmap.Palette = palette;
			return bitmap;
		}

		/// <summary>
		/// Copies rows of width bytes each into the 8-bit bitmap, whose own rows may be padded.
		/// </summary>
		public static void CopyDataToBitmap(int width, byte[] data, Bitmap bmp)
		{
			CopyDataToBitmap(data, width, bmp);
		}

		/// <summary>
		/// Copies bmp.Height rows of bmp.Width bytes, stride bytes apart in data.
		/// </summary>
		internal static void CopyDataToBitmap(byte[] data, int stride, Bitmap bmp)
		{
			var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
			BitmapData locked = bmp.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
			try
			{
				for (int y = 0; y < bmp.Height; y++)
				{
					Marshal.Copy(data, y * stride, locked.Scan0 + y * locked.Stride, bmp.Width);
				}
			}
			finally
			{
				bmp.UnlockBits(locked);
			}
		}
	}
}
