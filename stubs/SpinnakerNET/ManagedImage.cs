// Stand-in for the image types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry
// serves: only the members the callers use. An image holds its pixels in unmanaged memory (DataPtr)
// until it is released or disposed; Convert makes a new image in another pixel format. Images come
// from a camera only when a test hands one to a simulated camera (ManagedCamera.DeliverImage), which
// passes it to the registered ManagedImageEvent listeners.
using System;
using System.Runtime.InteropServices;

namespace SpinnakerNET
{
	public enum PixelFormatEnums
	{
		Mono8
	}

	public enum ColorProcessingAlgorithm
	{
		NEAREST_NEIGHBOR
	}

	public enum ImageStatus
	{
		IMAGE_NO_ERROR,
		IMAGE_DATA_INCOMPLETE
	}

	public interface IManagedImage : IDisposable
	{
		uint Width { get; }
		uint Height { get; }
		IntPtr DataPtr { get; }
		ulong TimeStamp { get; }
		bool IsIncomplete { get; }
		ImageStatus ImageStatus { get; }
		PixelFormatEnums PixelFormat { get; }
		IManagedImage Convert(PixelFormatEnums format, ColorProcessingAlgorithm algorithm);
		void Release();
	}

	public class ManagedImage : IManagedImage
	{
		private IntPtr _data;
		private int _size;

		/// <summary>An image of the given size and format holding a copy of the given pixels.</summary>
		public ManagedImage(uint width, uint height, uint offsetX, uint offsetY, PixelFormatEnums pixelFormat, byte[] data)
		{
			Width = width;
			Height = height;
			PixelFormat = pixelFormat;
			_size = data.Length;
			_data = Marshal.AllocHGlobal(_size);
			Marshal.Copy(data, 0, _data, _size);
		}

		public uint Width { get; private set; }
		public uint Height { get; private set; }
		public PixelFormatEnums PixelFormat { get; private set; }
		public IntPtr DataPtr { get { return _data; } }

		/// <summary>The camera's time stamp of the frame, in nanoseconds.</summary>
		public ulong TimeStamp { get; set; }

		/// <summary>The camera's report of the transfer; anything but IMAGE_NO_ERROR is incomplete.</summary>
		public ImageStatus ImageStatus { get; set; }

		public bool IsIncomplete { get { return ImageStatus != ImageStatus.IMAGE_NO_ERROR; } }

		public IManagedImage Convert(PixelFormatEnums format, ColorProcessingAlgorithm algorithm)
		{
			if (_data == IntPtr.Zero)
				throw new SpinnakerException("The image has been released.");
			if (PixelFormat != format)
				throw new SpinnakerException("Conversion from " + PixelFormat + " to " + format + " is not supported.");
			return Copy();
		}

		internal ManagedImage Copy()
		{
			byte[] pixels = new byte[_size];
			Marshal.Copy(_data, pixels, 0, _size);
			return new ManagedImage(Width, Height, 0, 0, PixelFormat, pixels) { TimeStamp = TimeStamp, ImageStatus = ImageStatus };
		}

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
