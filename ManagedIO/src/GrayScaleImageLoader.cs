using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ManagedIO
{
	/// <summary>
	/// Reads image files as 8-bit grey frames and writes such frames, through System.Drawing
	/// (bmp, png, jpeg, tiff, gif). Deeper images are read at 8 bits.
	/// </summary>
	public static class GrayScaleImageLoader
	{
		/// <summary>
		/// Copies the aoi of the image into dest, aoi.Width bytes per row. Parts of the aoi
		/// outside the image are left as they are.
		/// </summary>
		public static void ImageFromFile(string file, Rectangle aoi, byte[] dest)
		{
			byte[] image = null;
			int width, height;
			ImageFromFile(file, ref image, out width, out height);
			Rectangle part = Rectangle.Intersect(aoi, new Rectangle(0, 0, width, height));
			for (int y = part.Top; y < part.Bottom; y++)
			{
				Buffer.BlockCopy(image, y * width + part.Left, dest, (y - aoi.Top) * aoi.Width + part.Left - aoi.Left, part.Width);
			}
		}

		/// <summary>
		/// Reads the whole image into buffer, width bytes per row; a buffer of another size is
		/// replaced by a new one. A file that cannot be decoded throws ArgumentException.
		/// </summary>
		public static void ImageFromFile(string file, ref byte[] buffer, out int width, out int height)
		{
			// The file is opened here rather than by GDI+, so that the path is read as the
			// program's file calls read it (MONO_IOMAP maps its backslashes under Mono).
			using (var stream = File.OpenRead(file))
			{
			Bitmap bitmap;
			try
			{
				bitmap = new Bitmap(stream);
			}
			catch (OutOfMemoryException e)
			{
				// GDI+ reports an unknown image format as out of memory.
				throw new ArgumentException("The image file cannot be decoded: " + file, "file", e);
			}
			using (bitmap)
			{
				width = bitmap.Width;
				height = bitmap.Height;
				if (buffer == null || buffer.Length != width * height)
				{
					buffer = new byte[width * height];
				}
				// Every decoded format converts to 32-bit BGRA; the grey level is the colour's luma.
				BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				try
				{
					var row = new byte[width * 4];
					for (int y = 0; y < height; y++)
					{
						Marshal.Copy(locked.Scan0 + y * locked.Stride, row, 0, row.Length);
						for (int x = 0; x < width; x++)
						{
							buffer[y * width + x] = (byte)((row[4 * x + 2] * 299 + row[4 * x + 1] * 587 + row[4 * x] * 114 + 500) / 1000);
						}
					}
				}
				finally
				{
					bitmap.UnlockBits(locked);
				}
			}
			}
		}

		/// <summary>
		/// Writes height rows of width grey bytes, stride bytes apart in data, in the format the
		/// file's extension names (bmp when it names none that System.Drawing writes).
		/// </summary>
		public static void ImageToFile(string file, int width, int height, byte[] data, int stride)
		{
			ImageFormat format = FormatOf(file);
			using (Bitmap bitmap = DataToBitmapConverter.CreateGrayscaleBitmap(width, height))
			{
				DataToBitmapConverter.CopyDataToBitmap(data, stride, bitmap);
				if (format.Equals(ImageFormat.Tiff) || format.Equals(ImageFormat.Jpeg))
				{
					// These encoders take no 8-bit indexed bitmap: the frame goes as grey RGB.
					using (var rgb = new Bitmap(width, height, PixelFormat.Format24bppRgb))
					{
						using (Graphics graphics = Graphics.FromImage(rgb))
						{
							graphics.DrawImageUnscaled(bitmap, 0, 0);
						}
						Save(rgb, file, format);
					}
				}
				else
				{
					Save(bitmap, file, format);
				}
			}
		}

		/// <summary>Saves through a file stream of the program's own, as ImageFromFile reads.</summary>
		private static void Save(Image image, string file, ImageFormat format)
		{
			using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write))
			{
				image.Save(stream, format);
			}
		}

		private static ImageFormat FormatOf(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
					return ImageFormat.Png;
				case ".jpg":
				case ".jpeg":
				case ".jpe":
					return ImageFormat.Jpeg;
				case ".tif":
				case ".tiff":
					return ImageFormat.Tiff;
				case ".gif":
					return ImageFormat.Gif;
				default:
					return ImageFormat.Bmp;
			}
		}
	}
}
