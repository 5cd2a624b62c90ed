using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using FFMpegCore;

namespace ManagedIO
{
	/// <summary>
	/// Writes bitmaps as the frames of a video. The frames gather as raw pixels in a temporary
	/// file; Dispose has ffmpeg (through FFMpegCore) encode them with the codec the FourCC names
	/// (XVID, DIVX or FMP4: MPEG-4 part 2; any other: ffmpeg's choice for the file's extension).
	/// </summary>
	public sealed class SimpleVideoWriter : IDisposable
	{
		private readonly string m_path;
		private readonly string m_fourCC;
		private readonly double m_fps;
		private readonly Size m_frameSize;
		private readonly bool m_isColor;
		private string m_rawFile;
		private FileStream m_frames;
		private int m_frameCount;

		/// <summary>
		/// Packs four characters into a codec code, the first in the lowest byte.
		/// </summary>
		public static int FourCC(sbyte c1, sbyte c2, sbyte c3, sbyte c4)
		{
			return (c1 & 255) | ((c2 & 255) << 8) | ((c3 & 255) << 16) | ((c4 & 255) << 24);
		}

		public SimpleVideoWriter(string path, int fourCC, double fps, Size frameSize, bool isColor)
		{
			m_path = path;
			m_fourCC = new string(new[] { (char)(fourCC & 255), (char)((fourCC >> 8) & 255), (char)((fourCC >> 16) & 255), (char)((fourCC >> 24) & 255) });
			m_fps = fps;
			// The encoders take whole chroma blocks only: an odd side grows by one black pixel.
			m_frameSize = new Size(frameSize.Width + frameSize.Width % 2, frameSize.Height + frameSize.Height % 2);
			m_isColor = isColor;
			m_rawFile = Path.GetTempFileName();
			m_frames = new FileStream(m_rawFile, FileMode.Create, FileAccess.Write);
		}

		/// <summary>
		/// Adds a frame. A bitmap of another size is drawn at the top left of a frame of the set
		/// size.
		/// </summary>
		public unsafe void Write(Bitmap frame)
		{
			using (var rgb = new Bitmap(m_frameSize.Width, m_frameSize.Height, PixelFormat.Format24bppRgb))
			{
				using (Graphics graphics = Graphics.FromImage(rgb))
				{
					graphics.DrawImageUnscaled(frame, 0, 0);
				}
				using (var locker = new BitmapLocker(rgb))
				{
					var row = new byte[locker.GetPixelWidth() * 3];
					for (int y = 0; y < locker.GetPixelHeight(); y++)
					{
						Marshal.Copy(new IntPtr(locker.GetData()) + y * locker.GetStride(), row, 0, row.Length);
						m_frames.Write(row, 0, row.Length);
					}
				}
			}
			m_frameCount++;
		}

		public void Dispose()
		{
			if (m_frames == null)
			{
				return;
			}
			m_frames.Dispose();
			m_frames = null;
			try
			{
				if (m_frameCount > 0)
				{
					Encode();
				}
			}
			finally
			{
				File.Delete(m_rawFile);
			}
		}

		private void Encode()
		{
			string input = string.Format(CultureInfo.InvariantCulture, "-f rawvideo -pix_fmt bgr24 -video_size {0}x{1} -framerate {2}",
				m_frameSize.Width, m_frameSize.Height, m_fps);
			string output = m_isColor ? "" : "-vf format=gray ";
			switch (m_fourCC.ToUpperInvariant())
			{
				case "XVID":
				case "DIVX":
				case "FMP4":
					output += "-c:v mpeg4 -q:v 2 -vtag " + m_fourCC.ToUpperInvariant();
					break;
			}
			FFMpegArguments.FromFileInput(m_rawFile, false, options => options.WithCustomArgument(input))
				.OutputToFile(m_path, true, options => options.WithCustomArgument(output))
				.ProcessSynchronously();
		}
	}
}
