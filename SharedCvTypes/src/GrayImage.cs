using ManagedIO;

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
			byte[] data = null;
			GrayScaleImageLoader.ImageFromFile(path, ref data, out int width, out int height);
			return new GrayImage(width, height, data);
		}

		/// <summary>
		/// Saves the image in the format its extension names.
		/// </summary>
		public void Save(string path)
		{
			GrayScaleImageLoader.ImageToFile(path, m_width, m_height, m_data, m_width);
		}
	}
}
