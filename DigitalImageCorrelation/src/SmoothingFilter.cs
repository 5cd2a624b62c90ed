/*
 * Owns a pointer to a native zv object for the lifetime of this wrapper. The constructor refuses a
 * null pointer, and GetNative throws ObjectDisposedException while the field is null. Both the
 * public Dispose and the disposing=false branch of Dispose(bool) reach dispose_unsafe.
 */
using System;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.InteropServices;

using DigitalImageCorrelation_native;

namespace DigitalImageCorrelation
{
	public partial class SmoothingFilter : IDisposable
	{
		unsafe DigitalImageCorrelation_native.zv* m_native;

		//Begin by internal class methods, they are not to be exposed by DLL.
		unsafe SmoothingFilter(DigitalImageCorrelation_native.zv* instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			m_native = instance;
		}

		unsafe DigitalImageCorrelation_native.zv* GetNative()
		{
			var nativeRef = m_native;
			if (nativeRef == null) throw new ObjectDisposedException("SmoothingFilter");
			return nativeRef;
		}
		unsafe void Dispose_unsafe()
		{
			if (m_native != null)
			{
				dispose_unsafe();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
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
			// SuppressFinalize is called only after Dispose(true) returns, so if that call throws,
			// the object stays registered for finalization.
			GC.SuppressFinalize(this);
		}
	}
}
