/*
 * Wraps a pointer to a native utils_opencv.Transformation and presents it as an ITransformation.
 * The internal constructor refuses null, and GetNative returns the pointer or throws
 * ObjectDisposedException after disposal. dispose_unsafe frees the object with a single
 * delete_Transformation call, then clears the field, so a second Dispose finds null and releases
 * nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using utils_opencv;
using std;
using cv;

namespace DigitalImageCorrelation
{
	public partial class XYDeformation : ITransformation, IDisposable
	{
		unsafe utils_opencv.Transformation* m_native;

		//Begin by internal class methods, they are not to be exposed by DLL.
		internal unsafe XYDeformation(utils_opencv.Transformation* instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			m_native = instance;
		}

		internal unsafe utils_opencv.Transformation* GetNative()
		{
			var nativeRef = m_native;
			if (nativeRef == null) throw new ObjectDisposedException("XYDeformation");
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
				// One call both destroys and frees the object, unlike the separate dtor and delete
				// calls used for SurfaceDeformation.
				DigitalImageCorrelation_native.Module1.delete_Transformation(nativeRef,1);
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
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}
