/*
 * Owns a native WidthDetector pointer handed to the constructor, which throws
 * ArgumentNullException on null. GetNative returns the pointer, or throws ObjectDisposedException
 * after disposal. dispose_unsafe runs dtor_WidthDetector, then delete, then nulls the field, so
 * disposing twice releases the native object only once.
 */
using System;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.InteropServices;

using DigitalImageCorrelation_native;

namespace DigitalImageCorrelation
{
	public partial class WidthDetector : IDisposable
	{
		unsafe DigitalImageCorrelation_native.WidthDetector* m_native;

		//Begin by internal class methods, they are not to be exposed by DLL.
		unsafe WidthDetector(DigitalImageCorrelation_native.WidthDetector* instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			m_native = instance;
		}

		unsafe DigitalImageCorrelation_native.WidthDetector* GetNative()
		{
			var nativeRef = m_native;
			if (nativeRef == null) throw new ObjectDisposedException("WidthDetector");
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
			// Copying the field to a local keeps the null check and both native calls on the same
			// pointer.
			var nativeRef = m_native;
			if (nativeRef != null)
			{
				DigitalImageCorrelation_native.Module1.dtor_WidthDetector(nativeRef);
				DigitalImageCorrelation_native.Module1.delete((void*)nativeRef);
			}
			m_native = null;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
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
			// SuppressFinalize runs only once Dispose(true) has returned without throwing.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
