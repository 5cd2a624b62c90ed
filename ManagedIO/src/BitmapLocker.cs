/*
 * Locks a Bitmap's pixels for read-write access and builds a native Mat from the locked buffer's
 * pointer, stride, width and height, so native code can reach the pixels through GetMat or
 * GetData. The constructor accepts three pixel formats, locks the full image, then allocates the
 * Mat. The lock is held until disposal, when ReleaseNative unlocks the bitmap and frees the Mat,
 * so neither pointer should be used after Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using cv;

namespace ManagedIO
{
	internal unsafe class BitmapLocker : IDisposable
	{
		
		public BitmapLocker(Bitmap bitmap)
		{
			
			this.m_managedBitmap = bitmap;
			int cvMatType;
			checked
			{
				if (bitmap == null)
				{
					throw new ArgumentNullException("bitmap");
				}
				PixelFormat pixelFormat = bitmap.PixelFormat;
				PixelFormat pixelFormat2 = pixelFormat;
				// Any format other than 24bpp RGB, 8bpp indexed or 32bpp ARGB throws here, before
				// LockBits runs, so nothing is left to release.
				if (pixelFormat2 != PixelFormat.Format24bppRgb)
				{
					if (pixelFormat2 != PixelFormat.Format8bppIndexed)
					{
						if (pixelFormat2 != PixelFormat.Format32bppArgb)
						{
							throw new ArgumentException("unsupported bitmap type.");
						}
						cvMatType = 24;
					}
					else
					{
						cvMatType = 0;
					}
				}
				else
				{
					cvMatType = 16;
				}
				Rectangle rectangle = new Rectangle(0, 0, this.m_managedBitmap.Width, this.m_managedBitmap.Height);
				// The bitmap is locked in its own pixel format, so the buffer layout matches the
				// type code chosen above.
				this.m_managedData = this.m_managedBitmap.LockBits(rectangle, ImageLockMode.ReadWrite, this.m_managedBitmap.PixelFormat);
			}
			// If a later call throws, the catch frees this 96-byte allocation and rethrows, so it
			// is not leaked.
			Mat* ptr = (Mat*)Module1.@new(96uL);
			Mat* nativeBitmap;
			try
			{
				// A null allocation leaves m_nativeBitmap null, and ReleaseNative then does
				// nothing.
				if (ptr != null)
				{
					int stride = checked(this.m_managedData.Stride);
					IntPtr scan = this.m_managedData.Scan0;
					void* scan2 = scan.ToPointer();
					checked
					{
						int width = this.m_managedData.Width;
						int height = this.m_managedData.Height;
						nativeBitmap = Module1.zv(ptr, height, width, cvMatType, scan2, (ulong)stride);
					}
				}
				else
				{
					nativeBitmap = null;
				}
			}
			catch
			{
				Module1.delete((void*)ptr);
				throw;
			}
			this.m_nativeBitmap = nativeBitmap;
		}

		
		public int GetPixelWidth()
		{
			return this.m_managedData.Width;
		}

		
		public int GetPixelHeight()
		{
			return this.m_managedData.Height;
		}

		
		public int GetStride()
		{
			return this.m_managedData.Stride;
		}

		
		/// <summary>
		/// Returns null after disposal or when the allocation failed.
		/// </summary>
		public Mat* GetMat()
		{
			return this.m_nativeBitmap;
		}

		
		/// <summary>
		/// Points at the first locked row and is valid only while the bits stay locked.
		/// </summary>
		public void* GetData()
		{
			IntPtr scan0 = this.m_managedData.Scan0;
			return scan0.ToPointer();
		}

		
		private void DisposeManaged()
		{
			ReleaseNative();
			GC.SuppressFinalize(this);
		}

		
		private void ReleaseNative()
		{
			unsafe
			{
				// Setting the field to null afterwards makes repeated calls, from Dispose and the
				// finalizer path, do nothing.
				if (this.m_nativeBitmap != null)
				{
					this.m_managedBitmap.UnlockBits(this.m_managedData);
					
					Mat* nativeBitmap = this.m_nativeBitmap;
					if (nativeBitmap != null)
					{
						Module1.zw(nativeBitmap);
						Module1.delete((void*)nativeBitmap);
					}
					this.m_nativeBitmap = null;
				}
			}
		}

		
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// A false argument releases native state but leaves finalization in place.
			if (!A_0)
			{
				ReleaseNative();
				return;
			}
			ReleaseNative();
			GC.SuppressFinalize(this);
		}

		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		
		private unsafe Mat* m_nativeBitmap;

		
		private Bitmap m_managedBitmap;

		
		private BitmapData m_managedData;
	}
}
