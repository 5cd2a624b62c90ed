using System;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// An 8-bit grey image handed to the correlation engine: one byte per pixel, row by row.
	/// The pixels are copied, so the image stays valid when the caller's buffer is reused.
	/// </summary>
	public class DicImage : IDisposable
	{
		byte[] m_data;

		public DicImage(int width, int height, byte[] data)
		{
			if (data == null) throw new ArgumentNullException("data");
			if (width <= 0 || height <= 0) throw new ArgumentException("The image must have a positive size.");
			if (data.Length < width * height) throw new ArgumentException("The data hold fewer than width * height pixels.", "data");

			Width = width;
			Height = height;
			m_data = new byte[width * height];
			Buffer.BlockCopy(data, 0, m_data, 0, m_data.Length);
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// The pixels, row by row (Width bytes a row).
		/// </summary>
		public byte[] Data
		{
			get
			{
				var data = m_data;
				if (data == null) throw new ObjectDisposedException("DicImage");
				return data;
			}
		}

		public void Dispose()
		{
			// Correlators that still need the pixels hold their own reference to the array.
			m_data = null;
		}
	}
}
