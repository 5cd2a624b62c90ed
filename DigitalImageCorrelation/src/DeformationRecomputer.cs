/*
 * Wraps a pointer to a native IDeformationRecomputer and ties its release to the IDisposable
 * pattern. The constructor rejects a null pointer, GetNative hands the pointer to callers or
 * throws ObjectDisposedException while it is null, and Dispose goes through Dispose(bool) to
 * dispose_unsafe.
 */
using System;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.InteropServices;

using DigitalImageCorrelation_native;

namespace DigitalImageCorrelation
{
	public partial class DeformationRecomputer : IDisposable
	{
		unsafe IDeformationRecomputer* m_native;

		//Begin by internal class methods, they are not to be exposed by DLL.
		unsafe DeformationRecomputer(IDeformationRecomputer* instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			m_native = instance;
		}

		unsafe IDeformationRecomputer* GetNative()
		{
			var nativeRef = m_native;
			// Reading the field once into a local means the null check and the return use the same
			// value.
			if (nativeRef == null) throw new ObjectDisposedException("DeformationRecomputer");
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
			GC.SuppressFinalize(this);
		}
	}
}
