// Stand-in for the image types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry
// serves: only the members the callers use. An image holds its pixels in unmanaged memory
// (DataPtr, NativeData) until it is released or disposed. It converts between the pixel formats
// named here (grey 8 and 16 bit, BGR and BGRa 8 bit; none needs demosaicing, so the colour
// processing algorithm does not change the result), computes its statistics, splits a polarized
// sensor's 2x2 cells (90/45 over 135/0 degrees) into Stokes, DoLP and AoP images, and saves itself
// as PGM, PPM, BMP, JPEG, TIFF, PNG or raw bytes (JPEG 2000 has no encoder here and throws). No
// camera is here to send images: the callers' own images are filled by ResetImage or DeepCopy.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SpinnakerNET
{
	/// <summary>The pixel formats named by the callers; the numbers keep clear of the raw codes they cast.</summary>
	public enum PixelFormatEnums
	{
		Unknown = 0,
		Mono8 = 1,
		Mono16 = 2,
		BGR8 = 5,
		BGRa8 = 6,
		BayerRG8_MONO8 = 9
	}

	public enum ColorProcessingAlgorithm
	{
		NONE,
		NO_COLOR_PROCESSING,
		NEAREST_NEIGHBOR,
		EDGE_SENSING,
		HQ_LINEAR,
		RIGOROUS,
		IPP,
		DIRECTIONAL_FILTER,
		WEIGHTED_DIRECTIONAL_FILTER
	}

	public enum ImageStatus
	{
		IMAGE_NO_ERROR
	}

	public enum PolarizationAlgorithm
	{
		DOLP,
		AOP,
		Stokes_S0,
		Stokes_S1,
		Stokes_S2,
		Stokes_S0_Normalized,
		Stokes_S1_Normalized,
		Stokes_S2_Normalized
	}

	/// <summary>Half gives one pixel per 2x2 cell; Full repeats it over the cell.</summary>
	public enum PolarizationResolution
	{
		Half,
		Full
	}

	public enum ImageFileFormat
	{
		Pgm,
		Ppm,
		Bmp,
		Jpeg,
		Jpeg2000,
		Tiff,
		Png,
		Raw
	}

	public class PgmOption { public bool binaryFile = true; }
	public class PpmOption { public bool binaryFile = true; }
	public class JpegOption { public bool progressive; public uint quality = 75; }
	public class Jpg2Option { public uint quality = 16; }
	public class PngOption { public bool interlaced; public uint compressionLevel = 6; }

	public class TiffOption
	{
		/// <summary>The callers cast their combo box index to it; the TIFF encoder here picks its own.</summary>
		public enum CompressionMethod { }

		public CompressionMethod compression;
	}

	public interface IManagedImage : IDisposable
	{
		uint Width { get; }
		uint Height { get; }
		uint OffsetX { get; }
		uint OffsetY { get; }
		uint Stride { get; }
		uint BitsPerPixel { get; }
		uint DataSize { get; }
		IntPtr DataPtr { get; }
		unsafe byte* NativeData { get; }
		ulong FrameID { get; }
		ulong TimeStamp { get; }
		bool IsIncomplete { get; }
		ImageStatus ImageStatus { get; }
		PixelFormatEnums PixelFormat { get; }
		string PixelFormatName { get; }
		ulong TLPixelFormat { get; }
		Bitmap bitmap { get; }
		IManagedImage Convert(PixelFormatEnums format);
		IManagedImage Convert(PixelFormatEnums format, ColorProcessingAlgorithm algorithm);
		IManagedImage ExtractPolarization(PolarizationAlgorithm algorithm, PolarizationResolution resolution);
		void DeepCopy(IManagedImage source);
		void ResetImage(uint width, uint height, uint offsetX, uint offsetY, PixelFormatEnums pixelFormat);
		void CalculateStatistics(ManagedImageStatistics statistics);
		void Save(string fileName);
		void Release();
	}

	public class ManagedImage : IManagedImage
	{
		private static ColorProcessingAlgorithm _defaultColorProcessing = ColorProcessingAlgorithm.NEAREST_NEIGHBOR;

		private IntPtr _data;
		private uint _size;

		/// <summary>An empty image, to be filled by DeepCopy or ResetImage.</summary>
		public ManagedImage()
		{
		}

		public static ColorProcessingAlgorithm GetDefaultColorProcessing() { return _defaultColorProcessing; }
		public static void SetDefaultColorProcessing(ColorProcessingAlgorithm algorithm) { _defaultColorProcessing = algorithm; }

		public uint Width { get; private set; }
		public uint Height { get; private set; }
		public uint OffsetX { get; private set; }
		public uint OffsetY { get; private set; }
		public PixelFormatEnums PixelFormat { get; private set; }
		public string PixelFormatName { get { return PixelFormat.ToString(); } }
		public uint BitsPerPixel { get { return BitsOf(PixelFormat); } }
		public uint Stride { get { return Width * BitsPerPixel / 8; } }
		public uint DataSize { get { return _size; } }
		public IntPtr DataPtr { get { return _data; } }
		public unsafe byte* NativeData { get { return (byte*)_data; } }

		/// <summary>The frame's number and time stamp (in nanoseconds), as the camera counts them.</summary>
		public ulong FrameID { get; private set; }
		public ulong TimeStamp { get; private set; }

		/// <summary>The camera's report of the transfer; anything but IMAGE_NO_ERROR is incomplete.</summary>
		public ImageStatus ImageStatus { get; private set; }

		public bool IsIncomplete { get { return ImageStatus != ImageStatus.IMAGE_NO_ERROR; } }

		/// <summary>The GenICam PFNC code of the pixel format.</summary>
		public ulong TLPixelFormat
		{
			get
			{
				switch (PixelFormat)
				{
					case PixelFormatEnums.Mono8: return 0x01080001;
					case PixelFormatEnums.Mono16: return 0x01100007;
					case PixelFormatEnums.BGR8: return 0x02180015;
					case PixelFormatEnums.BGRa8: return 0x02200017;
					case PixelFormatEnums.BayerRG8_MONO8: return 0x01080009;
					default: return 0;
				}
			}
		}

		private static uint BitsOf(PixelFormatEnums format)
		{
			switch (format)
			{
				case PixelFormatEnums.Mono8:
				case PixelFormatEnums.BayerRG8_MONO8: return 8;
				case PixelFormatEnums.Mono16: return 16;
				case PixelFormatEnums.BGR8: return 24;
				case PixelFormatEnums.BGRa8: return 32;
				default: return 0;
			}
		}

		public void ResetImage(uint width, uint height, uint offsetX, uint offsetY, PixelFormatEnums pixelFormat)
		{
			Release();
			Width = width;
			Height = height;
			OffsetX = offsetX;
			OffsetY = offsetY;
			PixelFormat = pixelFormat;
			_size = Stride * height;
			_data = Marshal.AllocHGlobal((int)Math.Max(_size, 1u));
			byte[] zeros = new byte[_size];
			Marshal.Copy(zeros, 0, _data, (int)_size);
		}

		public void DeepCopy(IManagedImage source)
		{
			ResetImage(source.Width, source.Height, source.OffsetX, source.OffsetY, source.PixelFormat);
			byte[] pixels = new byte[_size];
			Marshal.Copy(source.DataPtr, pixels, 0, (int)_size);
			Marshal.Copy(pixels, 0, _data, (int)_size);
			FrameID = source.FrameID;
			TimeStamp = source.TimeStamp;
			ImageStatus = source.ImageStatus;
		}

		private byte[] Pixels()
		{
			if (_data == IntPtr.Zero)
				throw new SpinnakerException("The image holds no data.");
			byte[] pixels = new byte[_size];
			Marshal.Copy(_data, pixels, 0, (int)_size);
			return pixels;
		}

		#region Conversion

		/// <summary>Pixel i as blue, green, red and a 16-bit grey value.</summary>
		private static void Read(byte[] src, PixelFormatEnums format, long i, out int b, out int g, out int r, out int grey16)
		{
			switch (format)
			{
				case PixelFormatEnums.Mono8:
				case PixelFormatEnums.BayerRG8_MONO8:
					b = g = r = src[i];
					grey16 = src[i] * 257;
					return;
				case PixelFormatEnums.Mono16:
					grey16 = src[2 * i] | (src[2 * i + 1] << 8);
					b = g = r = grey16 >> 8;
					return;
				case PixelFormatEnums.BGR8:
				case PixelFormatEnums.BGRa8:
					long p = i * (format == PixelFormatEnums.BGR8 ? 3 : 4);
					b = src[p];
					g = src[p + 1];
					r = src[p + 2];
					grey16 = Luma(r, g, b) * 257;
					return;
				default:
					throw new SpinnakerException("Pixel format " + format + " is not supported.");
			}
		}

		private static int Luma(int r, int g, int b)
		{
			return (299 * r + 587 * g + 114 * b + 500) / 1000;
		}

		public IManagedImage Convert(PixelFormatEnums format)
		{
			return Convert(format, _defaultColorProcessing);
		}

		public IManagedImage Convert(PixelFormatEnums format, ColorProcessingAlgorithm algorithm)
		{
			byte[] src = Pixels();
			if (BitsOf(format) == 0)
				throw new SpinnakerException("Conversion from " + PixelFormat + " to " + format + " is not supported.");
			ManagedImage result = new ManagedImage();
			result.ResetImage(Width, Height, OffsetX, OffsetY, format);
			byte[] dst = new byte[result._size];
			long count = (long)Width * Height;
			for (long i = 0; i < count; i++)
			{
				int b, g, r, grey16;
				Read(src, PixelFormat, i, out b, out g, out r, out grey16);
				switch (format)
				{
					case PixelFormatEnums.Mono8:
					case PixelFormatEnums.BayerRG8_MONO8:
						dst[i] = (byte)(grey16 >> 8);
						break;
					case PixelFormatEnums.Mono16:
						dst[2 * i] = (byte)grey16;
						dst[2 * i + 1] = (byte)(grey16 >> 8);
						break;
					default:
						long p = i * (format == PixelFormatEnums.BGR8 ? 3 : 4);
						dst[p] = (byte)b;
						dst[p + 1] = (byte)g;
						dst[p + 2] = (byte)r;
						if (format == PixelFormatEnums.BGRa8)
							dst[p + 3] = 255;
						break;
				}
			}
			Marshal.Copy(dst, 0, result._data, dst.Length);
			result.FrameID = FrameID;
			result.TimeStamp = TimeStamp;
			result.ImageStatus = ImageStatus;
			return result;
		}

		/// <summary>The image as a bitmap: 8-bit grey with a grey palette, or 24/32-bit colour.</summary>
		public Bitmap bitmap
		{
			get
			{
				if (PixelFormat == PixelFormatEnums.Mono16)
					return ((ManagedImage)Convert(PixelFormatEnums.Mono8)).bitmap;
				byte[] pixels = Pixels();
				System.Drawing.Imaging.PixelFormat format =
					PixelFormat == PixelFormatEnums.BGR8 ? System.Drawing.Imaging.PixelFormat.Format24bppRgb :
					PixelFormat == PixelFormatEnums.BGRa8 ? System.Drawing.Imaging.PixelFormat.Format32bppRgb :
					System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
				Bitmap bmp = new Bitmap((int)Width, (int)Height, format);
				if (format == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
				{
					ColorPalette palette = bmp.Palette;
					for (int i = 0; i < 256; i++)
						palette.Entries[i] = Color.FromArgb(i, i, i);
					bmp.Palette = palette;
				}
				BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, format);
				for (int y = 0; y < Height; y++)
					Marshal.Copy(pixels, (int)(y * Stride), bd.Scan0 + y * bd.Stride, (int)Stride);
				bmp.UnlockBits(bd);
				return bmp;
			}
		}

		#endregion

		#region Statistics

		public void CalculateStatistics(ManagedImageStatistics statistics)
		{
			byte[] src = Pixels();
			statistics.Reset(PixelFormat == PixelFormatEnums.Mono16 ? 65536u : 256u);
			long count = (long)Width * Height;
			for (long i = 0; i < count; i++)
			{
				int b, g, r, grey16;
				Read(src, PixelFormat, i, out b, out g, out r, out grey16);
				statistics.Add(PixelFormat == PixelFormatEnums.Mono16 ? grey16 : grey16 >> 8, r, g, b);
			}
		}

		#endregion

		#region Polarization

		public IManagedImage ExtractPolarization(PolarizationAlgorithm algorithm, PolarizationResolution resolution)
		{
			if (PixelFormat != PixelFormatEnums.Mono8)
				throw new SpinnakerException("Polarization needs a Mono8 polarized sensor image, not " + PixelFormat + ".");
			byte[] src = Pixels();
			uint cellsX = Width / 2, cellsY = Height / 2;
			uint outW = resolution == PolarizationResolution.Half ? cellsX : cellsX * 2;
			uint outH = resolution == PolarizationResolution.Half ? cellsY : cellsY * 2;
			ManagedImage result = new ManagedImage();
			result.ResetImage(outW, outH, OffsetX, OffsetY, PixelFormatEnums.Mono8);
			byte[] dst = new byte[result._size];
			for (uint cy = 0; cy < cellsY; cy++)
			{
				for (uint cx = 0; cx < cellsX; cx++)
				{
					long top = 2 * cy * Width + 2 * cx, bottom = top + Width;
					double i90 = src[top], i45 = src[top + 1], i135 = src[bottom], i0 = src[bottom + 1];
					double s0 = (i0 + i45 + i90 + i135) / 2, s1 = i0 - i90, s2 = i45 - i135;
					double v;
					switch (algorithm)
					{
						case PolarizationAlgorithm.DOLP: v = s0 > 0 ? Math.Min(1, Math.Sqrt(s1 * s1 + s2 * s2) / s0) * 255 : 0; break;
						case PolarizationAlgorithm.AOP: v = (0.5 * Math.Atan2(s2, s1) / Math.PI + 0.5) * 255; break;
						case PolarizationAlgorithm.Stokes_S0: v = s0 / 2; break;
						case PolarizationAlgorithm.Stokes_S1: v = (s1 + 255) / 2; break;
						case PolarizationAlgorithm.Stokes_S2: v = (s2 + 255) / 2; break;
						case PolarizationAlgorithm.Stokes_S0_Normalized: v = s0 > 0 ? 255 : 0; break;
						case PolarizationAlgorithm.Stokes_S1_Normalized: v = s0 > 0 ? (s1 / s0 + 1) * 127.5 : 127.5; break;
						default: v = s0 > 0 ? (s2 / s0 + 1) * 127.5 : 127.5; break;
					}
					byte value = (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
					if (resolution == PolarizationResolution.Half)
					{
						dst[cy * outW + cx] = value;
					}
					else
					{
						long p = 2 * cy * outW + 2 * cx;
						dst[p] = dst[p + 1] = dst[p + outW] = dst[p + outW + 1] = value;
					}
				}
			}
			Marshal.Copy(dst, 0, result._data, dst.Length);
			return result;
		}

		#endregion

		#region Saving

		/// <summary>Saves in the format the file name's extension names.</summary>
		public void Save(string fileName)
		{
			switch (Path.GetExtension(fileName).ToLowerInvariant())
			{
				case ".pgm": Save(fileName, new PgmOption()); break;
				case ".ppm": Save(fileName, new PpmOption()); break;
				case ".bmp": SaveBitmap(fileName, ImageFormat.Bmp, null); break;
				case ".jpg":
				case ".jpeg": Save(fileName, new JpegOption()); break;
				case ".jp2":
				case ".jpeg2000": Save(fileName, new Jpg2Option()); break;
				case ".tif":
				case ".tiff": Save(fileName, new TiffOption()); break;
				case ".png": Save(fileName, new PngOption()); break;
				case ".raw": File.WriteAllBytes(fileName, Pixels()); break;
				default: throw new SpinnakerException("Unknown image file format: " + fileName);
			}
		}

		public void Save(string fileName, PgmOption option)
		{
			ManagedImage grey = PixelFormat == PixelFormatEnums.Mono16 ? this : (ManagedImage)Convert(PixelFormatEnums.Mono8);
			SaveNetpbm(WithExtension(fileName, ".pgm"), grey, false, option.binaryFile);
		}

		public void Save(string fileName, PpmOption option)
		{
			SaveNetpbm(WithExtension(fileName, ".ppm"), (ManagedImage)Convert(PixelFormatEnums.BGR8), true, option.binaryFile);
		}

		public void Save(string fileName, JpegOption option)
		{
			EncoderParameters parameters = new EncoderParameters(1);
			parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)option.quality);
			SaveBitmap(WithExtension(fileName, ".jpg"), ImageFormat.Jpeg, parameters);
		}

		public void Save(string fileName, Jpg2Option option)
		{
			throw new SpinnakerException("JPEG 2000 cannot be written here.");
		}

		/// <summary>As 24-bit colour: libgdiplus writes no 8-bit indexed TIFF.</summary>
		public void Save(string fileName, TiffOption option)
		{
			using (ManagedImage bgr = (ManagedImage)Convert(PixelFormatEnums.BGR8))
				bgr.SaveBitmap(WithExtension(fileName, ".tiff"), ImageFormat.Tiff, null);
		}

		public void Save(string fileName, PngOption option)
		{
			SaveBitmap(WithExtension(fileName, ".png"), ImageFormat.Png, null);
		}

		private static string WithExtension(string fileName, string extension)
		{
			return Path.HasExtension(fileName) ? fileName : fileName + extension;
		}

		private void SaveBitmap(string fileName, ImageFormat format, EncoderParameters parameters)
		{
			using (Bitmap bmp = bitmap)
			{
				ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == format.Guid);
				if (parameters != null && codec != null)
					bmp.Save(fileName, codec, parameters);
				else
					bmp.Save(fileName, format);
			}
		}

		/// <summary>
		/// PGM or PPM, in binary or as text: 8-bit grey, 16-bit grey (big-endian, as the format
		/// wants) or RGB.
		/// </summary>
		private static void SaveNetpbm(string fileName, ManagedImage image, bool colour, bool binary)
		{
			byte[] src = image.Pixels();
			bool wide = image.PixelFormat == PixelFormatEnums.Mono16;
			int perRow = (int)image.Width * (colour ? 3 : 1);
			int[] samples = new int[perRow * (int)image.Height];
			for (int i = 0; i < samples.Length; i++)
				samples[i] = colour ? src[i + 2 - 2 * (i % 3)] : wide ? src[2 * i] | (src[2 * i + 1] << 8) : src[i];
			using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
			{
				string magic = "P" + ((colour ? 3 : 2) + (binary ? 3 : 0));
				writer.Write(Encoding.ASCII.GetBytes(string.Format("{0}\n{1} {2}\n{3}\n", magic, image.Width, image.Height, wide ? 65535 : 255)));
				for (int i = 0; i < samples.Length; i++)
				{
					if (!binary)
						writer.Write(Encoding.ASCII.GetBytes(samples[i] + ((i + 1) % perRow == 0 ? "\n" : " ")));
					else if (wide)
						writer.Write(new[] { (byte)(samples[i] >> 8), (byte)samples[i] });
					else
						writer.Write((byte)samples[i]);
				}
			}
		}

		#endregion

		/// <summary>Gives the image's buffer back; the pixels are gone afterwards.</summary>
		public void Release()
		{
			if (_data != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_data);
				_data = IntPtr.Zero;
				_size = 0;
			}
		}

		public void Dispose()
		{
			Release();
		}
	}

	/// <summary>The base of an image listener: a camera calls OnImageEvent for each image it acquires.</summary>
	public abstract class ManagedImageEvent
	{
		protected internal abstract void OnImageEvent(ManagedImage image);
	}
}
