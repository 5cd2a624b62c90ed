using System;
using System.IO;
using FFMpegCore;

namespace ManagedIO
{
	/// <summary>
	/// Reads a video frame by frame as 8-bit grey frames. On opening, ffmpeg (through FFMpegCore)
	/// decodes every frame into a temporary file of raw grey frames, which the reader then walks.
	/// </summary>
	public sealed partial class SimpleVideoReader
	{
		private string m_rawFile;
		private FileStream m_frames;
		private double m_fps;

		public SimpleVideoReader(string file)
		{
			IMediaAnalysis analysis = FFProbe.Analyse(file);
			VideoStream video = analysis.PrimaryVideoStream;
			if (video == null)
			{
				throw new ArgumentException("The file holds no video: " + file, "file");
			}
			m_fps = video.AverageFrameRate;
			m_rawFile = Path.GetTempFileName();
			try
			{
				FFMpegArguments.FromFileInput(file)
					.OutputToFile(m_rawFile, true, options => options.WithCustomArgument("-f rawvideo -pix_fmt gray"))
					.ProcessSynchronously();
				m_frames = new FileStream(m_rawFile, FileMode.Open, FileAccess.Read);
			}
			catch
			{
				Cleanup();
				throw;
			}
			// The decoder gives the frames as shown, already rotated.
			int codedWidth = video.Width.GetValueOrDefault();
			int codedHeight = video.Height.GetValueOrDefault();
			bool turned = video.Rotation % 180 != 0;
			Width = turned ? codedHeight : codedWidth;
			Height = turned ? codedWidth : codedHeight;
			FrameCount = (int)(m_frames.Length / ((long)Width * Height));
		}

		~SimpleVideoReader()
		{
			Dispose(false);
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public int FrameCount { get; private set; }

		/// <summary>
		/// Copies the next frame into grayDest (Width bytes per row). The timestamp is the frame's
		/// time from the start of the video. Returns false after the last frame.
		/// </summary>
		public bool GetNextFrame(byte[] grayDest, out int frameIndex, out DateTime timestamp)
		{
			frameIndex = m_frameNo;
			timestamp = new DateTime(0L).AddSeconds(m_fps > 0.0 ? m_frameNo / m_fps : 0.0);
			if (m_frameNo >= FrameCount)
			{
				return false;
			}
			int size = Width * Height;
			int read = 0;
			while (read < size)
			{
				read += m_frames.Read(grayDest, read, size - read);
			}
			m_frameNo++;
			return true;
		}

		private void Cleanup()
		{
			if (m_frames != null)
			{
				m_frames.Dispose();
				m_frames = null;
			}
			if (m_rawFile != null)
			{
				File.Delete(m_rawFile);
				m_rawFile = null;
			}
		}
	}
}
