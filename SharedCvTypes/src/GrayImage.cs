using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace SharedCvTypes
{
	/// <summary>
	/// 8-bit gray image read from and written to an image file; the file format follows the
	/// extension (bmp, png, jpg, tif, gif).
	/// </summary>
	public class GrayImage
	{
		private readonly int m_width;
		private readonly int m_height;
		private readonly byte[] m_data;

		private GrayImage(int width, int height, byte[] data)
		{
			m_width = width;
			m_height = height;
			m_data = data;
		}

		/// <summary>
		/// Loads an image file; colour pixels are converted to their luminance.
		/// </summary>
		public static GrayImage Load(string path)
		{
			using (var loaded = new Bitmap(path))
			using (var rgb = new Bitmap(loaded.Width, loaded.Height, PixelFormat.Format24bppRgb)) {
				using (var g = Graphics.FromImage(rgb)) {
					g.DrawImage(loaded, new Rectangle(0, 0, rgb.Width, rgb.Height));
				}
				var bits = rgb.LockBits(new Rectangle(0, 0, rgb.Width, rgb.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				try {
					var row = new byte[bits.Stride];
					var data = new byte[rgb.Width * rgb.Height];
					for (int y = 0; y < rgb.Height; y++) {
						Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, bits.Stride);
						for (int x = 0; x < rgb.Width; x++) {
							// Stored as B, G, R.
							data[y * rgb.Width + x] = (byte)((row[3 * x] * 114 + row[3 * x + 1] * 587 + row[3 * x + 2] * 299 + 500) / 1000);
						}
					}
					return new GrayImage(rgb.Width, rgb.Height, data);
				} finally {
					rgb.UnlockBits(bits);
				}
			}
		}

		/// <summary>
		/// Saves the image in the format its extension names (PNG when the extension is unknown).
		/// </summary>
		public void Save(string path)
		{
			using (var bmp = new Bitmap(m_width, m_height, PixelFormat.Format24bppRgb)) {
				var bits = bmp.LockBits(new Rectangle(0, 0, m_width, m_height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
				try {
					var row = new byte[bits.Stride];
					for (int y = 0; y < m_height; y++) {
						for (int x = 0; x < m_width; x++) {
							byte v = m_data[y * m_width + x];
							row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = v;
						}
						Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, bits.Stride);
					}
				} finally {
					bmp.UnlockBits(bits);
				}
				bmp.Save(path, FormatOf(path));
			}
		}

		private static ImageFormat FormatOf(string path)
		{
			switch ((Path.GetExtension(path) ?? "").ToLowerInvariant()) {
				case ".bmp": return ImageFormat.Bmp;
				case ".jpg":
				case ".jpeg": return ImageFormat.Jpeg;
				case ".tif":
				case ".tiff": return ImageFormat.Tiff;
				case ".gif": return ImageFormat.Gif;
				default: return ImageFormat.Png;
			}
		}
	}
}
