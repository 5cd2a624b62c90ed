/*
 * Wraps a native CameraCalibration.StereoCameraTriangulator pointer and releases it through
 * delete_StereoCameraTriangulator. dispose clears the field after the delete. Any later call,
 * whether from either branch of Dispose(bool) or from Dispose_unsafe, then skips the native call.
 */
using System;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace DigitalImageCorrelation
{
	public partial class StereoCameraTriangulator : IDisposable
	{
		unsafe CameraCalibration.StereoCameraTriangulator* m_triangulator;

		unsafe void dispose()
		{
			var nativeRef = m_triangulator;
			if (nativeRef != null)
			{
				DigitalImageCorrelation_native.Module1.delete_StereoCameraTriangulator(nativeRef, 1);
			}
			m_triangulator = null;
		}

		public PointD3D[] TriangulatePoints(PointD[] leftPoints, PointD[] rightPoints)
		{
			// Forwards to the three-argument overload with null as the last argument.
			return TriangulatePoints(leftPoints, rightPoints, null);
		}

		unsafe void Dispose_unsafe()
		{
			dispose();
		}


		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			if (disposing)
			{
				dispose();
			}
			else
			{
				dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
