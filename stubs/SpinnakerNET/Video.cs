// Stand-in for the video recorder of the FLIR Spinnaker .NET SDK (SpinnakerNET.Video), which no
// registry serves: only the members the callers use. It writes AVI files, uncompressed (24-bit
// bottom-up DIB frames) or Motion JPEG (each frame JPEG-encoded by System.Drawing); no H.264 encoder
// is here, so opening an H.264 video throws. With a maximum file size set, a full file is closed
// and the next frames go to a new one named with a running number.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SpinnakerNET.Video
{
	public class AviOption { public float frameRate = 15; }
	public class MJPGOption { public float frameRate = 15; public int quality = 75; }
	public class H264Option { public float frameRate = 15; public int bitrate = 1000000; public int width; public int height; }

	public class ManagedSpinVideo
	{
		private string _basePath;
		private float _frameRate;
		private int _quality = -1;
		private uint _maxFileSizeMB;
		private int _fileIndex;
		private FileStream _file;
		private BinaryWriter _writer;
		private long _moviStart;
		private readonly List<int> _frameSizes = new List<int>();
		private int _width, _height;

		/// <summary>The size in megabytes after which a new file is started; 0 keeps one file.</summary>
		public void SetMaximumFileSize(uint sizeMB)
		{
			_maxFileSizeMB = sizeMB;
		}

		public void Open(string fileName, AviOption option)
		{
			Open(fileName, option.frameRate, -1);
		}

		public void Open(string fileName, MJPGOption option)
		{
			Open(fileName, option.frameRate, Math.Max(1, Math.Min(100, option.quality)));
		}

		public void Open(string fileName, H264Option option)
		{
			throw new SpinnakerException("H.264 video cannot be written here.");
		}

		private void Open(string fileName, float frameRate, int quality)
		{
			Close();
			_basePath = fileName.EndsWith(".avi", StringComparison.OrdinalIgnoreCase) ? fileName.Substring(0, fileName.Length - 4) : fileName;
			_frameRate = frameRate > 0 ? frameRate : 15;
			_quality = quality;
			_fileIndex = 0;
		}

		public void Append(IManagedImage image)
		{
			if (_basePath == null)
				throw new SpinnakerException("No video is open.");
			byte[] frame = Encode(image);
			if (_file != null && _maxFileSizeMB > 0 && _file.Length + frame.Length > (long)_maxFileSizeMB * 1024 * 1024)
				Finish();
			if (_file == null)
				Start((int)image.Width, (int)image.Height);
			_writer.Write(Encoding.ASCII.GetBytes(_quality < 0 ? "00db" : "00dc"));
			_writer.Write(frame.Length);
			_writer.Write(frame);
			if (frame.Length % 2 == 1)
				_writer.Write((byte)0);
			_frameSizes.Add(frame.Length);
		}

		public void Close()
		{
			Finish();
			_basePath = null;
		}

		private byte[] Encode(IManagedImage image)
		{
			using (ManagedImage bgr = (ManagedImage)image.Convert(PixelFormatEnums.BGR8))
			{
				if (_quality >= 0)
				{
					using (Bitmap bmp = bgr.bitmap)
					using (MemoryStream ms = new MemoryStream())
					{
						EncoderParameters parameters = new EncoderParameters(1);
						parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)_quality);
						bmp.Save(ms, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
						return ms.ToArray();
					}
				}
				int stride = (int)bgr.Stride, padded = (stride + 3) & ~3, height = (int)bgr.Height;
				byte[] dib = new byte[padded * height];
				for (int y = 0; y < height; y++)
					Marshal.Copy(bgr.DataPtr + y * stride, dib, (height - 1 - y) * padded, stride);
				return dib;
			}
		}

		private void Start(int width, int height)
		{
			_width = width;
			_height = height;
			string path = _fileIndex == 0 ? _basePath + ".avi" : string.Format("{0}-{1:0000}.avi", _basePath, _fileIndex);
			_fileIndex++;
			_file = File.Create(path);
			_writer = new BinaryWriter(_file);
			_frameSizes.Clear();
			WriteHeaders();
			_moviStart = _file.Position;
			_writer.Write(Encoding.ASCII.GetBytes("LIST"));
			_writer.Write(0);
			_writer.Write(Encoding.ASCII.GetBytes("movi"));
		}

		/// <summary>RIFF, the header list (main header, one video stream) with the counts written at Finish.</summary>
		private void WriteHeaders()
		{
			bool mjpg = _quality >= 0;
			int frameBytes = ((_width * 3 + 3) & ~3) * _height;
			_writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			_writer.Write(0);
			_writer.Write(Encoding.ASCII.GetBytes("AVI LIST"));
			_writer.Write(4 + 8 + 56 + 12 + 8 + 56 + 8 + 40);
			_writer.Write(Encoding.ASCII.GetBytes("hdrlavih"));
			_writer.Write(56);
			_writer.Write((int)(1000000 / _frameRate));
			_writer.Write((int)(frameBytes * _frameRate));
			_writer.Write(0);
			_writer.Write(0x10); // AVIF_HASINDEX
			_writer.Write(0); // total frames, at Finish
			_writer.Write(0);
			_writer.Write(1);
			_writer.Write(frameBytes);
			_writer.Write(_width);
			_writer.Write(_height);
			_writer.Write(new byte[16]);
			_writer.Write(Encoding.ASCII.GetBytes("LIST"));
			_writer.Write(4 + 8 + 56 + 8 + 40);
			_writer.Write(Encoding.ASCII.GetBytes("strlstrh"));
			_writer.Write(56);
			_writer.Write(Encoding.ASCII.GetBytes(mjpg ? "vidsMJPG" : "vidsDIB "));
			_writer.Write(0);
			_writer.Write(0);
			_writer.Write(0);
			_writer.Write(1000);
			_writer.Write((int)(_frameRate * 1000));
			_writer.Write(0);
			_writer.Write(0); // length, at Finish
			_writer.Write(frameBytes);
			_writer.Write(-1);
			_writer.Write(0);
			_writer.Write((short)0);
			_writer.Write((short)0);
			_writer.Write((short)_width);
			_writer.Write((short)_height);
			_writer.Write(Encoding.ASCII.GetBytes("strf"));
			_writer.Write(40);
			_writer.Write(40);
			_writer.Write(_width);
			_writer.Write(_height);
			_writer.Write((short)1);
			_writer.Write((short)24);
			_writer.Write(mjpg ? BitConverter.ToInt32(Encoding.ASCII.GetBytes("MJPG"), 0) : 0);
			_writer.Write(frameBytes);
			_writer.Write(new byte[16]);
		}

		/// <summary>Writes the index and the sizes and counts that were unknown while recording.</summary>
		private void Finish()
		{
			if (_file == null)
				return;
			long moviEnd = _file.Position;
			_writer.Write(Encoding.ASCII.GetBytes("idx1"));
			_writer.Write(16 * _frameSizes.Count);
			int offset = 4;
			foreach (int size in _frameSizes)
			{
				_writer.Write(Encoding.ASCII.GetBytes(_quality < 0 ? "00db" : "00dc"));
				_writer.Write(0x10); // AVIIF_KEYFRAME
				_writer.Write(offset);
				_writer.Write(size);
				offset += 8 + size + size % 2;
			}
			long end = _file.Position;
			Patch(4, (int)(end - 8));
			Patch(_moviStart + 4, (int)(moviEnd - _moviStart - 8));
			Patch(48, _frameSizes.Count);
			Patch(140, _frameSizes.Count);
			_writer.Dispose();
			_file = null;
			_writer = null;
		}

		private void Patch(long position, int value)
		{
			_file.Position = position;
			_writer.Write(value);
			_file.Position = _file.Length;
		}
	}
}
