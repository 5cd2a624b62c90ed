/*
 * Wraps a native SurfaceDeformation as an ITransformation whose lifetime this object controls. The
 * internal constructor takes ownership of a non-null pointer, and GetNative exposes it until
 * disposal. dispose_unsafe destroys and frees the object, then clears the field, so GetNative
 * throws ObjectDisposedException and repeated disposal does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using cv;
using std;
using utils_opencv;

namespace DigitalImageCorrelation
{
	public partial class SurfaceDeformation : ITransformation, IDisposable
	{
		unsafe DigitalImageCorrelation_native.SurfaceDeformation* m_native;

		//Begin by internal class methods, they are not to be exposed by DLL.
		internal unsafe SurfaceDeformation(DigitalImageCorrelation_native.SurfaceDeformation* instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			m_native = instance;
		}

		internal unsafe DigitalImageCorrelation_native.SurfaceDeformation* GetNative()
		{
			var nativeRef = m_native;
			if (nativeRef == null) throw new ObjectDisposedException("SurfaceDeformation");
			return nativeRef;
		}

		unsafe void Dispose_unsafe()
		{
			if (m_native != null)
			{
				dispose_unsafe();
			}
		}

		unsafe void dispose_unsafe()
		{
			var nativeRef = m_native;
			if (nativeRef != null)
			{
				// The destructor is reached through the pointer cast to
				// utils_opencv.Transformation*, and it runs before delete frees the raw block.
				DigitalImageCorrelation_native.Module1.dtor_SurfaceDeformation((utils_opencv.Transformation*)nativeRef);
				DigitalImageCorrelation_native.Module1.delete((void*)nativeRef);
			}
			m_native = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (m_native != null)
				{
					dispose_unsafe();
				}
			}
			else
			{
				dispose_unsafe();
			}
		}

		public void Dispose()
		{
			// Dispose(true) checks the pointer before calling dispose_unsafe.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
