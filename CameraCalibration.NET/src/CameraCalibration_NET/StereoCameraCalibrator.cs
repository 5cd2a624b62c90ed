/*
 * Wraps a native stereo calibrator pointer, exposes the number of image pairs and frees the native
 * object through the dispose pattern; GetNative throws ObjectDisposedException once the pointer
 * has been cleared.
 */
using System;
using SharedCvTypes;


namespace CameraCalibration_NET
{
    public partial class StereoCameraCalibrator : IDisposable
    {
		private unsafe global::CameraCalibration.StereoCameraCalibrator * m_native;

		/// <summary>
		/// Adopts an existing native pointer; a null pointer throws ArgumentNullException, so every
		/// constructed wrapper starts with a native object.
		/// </summary>
		private unsafe StereoCameraCalibrator(global::CameraCalibration.StereoCameraCalibrator * instance)
		{
			if (instance == null) {
				throw new global::System.ArgumentNullException(nameof (instance));
			}
			m_native = instance;
		}

		private unsafe global::CameraCalibration.StereoCameraCalibrator * GetNative()
		{
			global::CameraCalibration.StereoCameraCalibrator *result = m_native;
			if (result == null) {
				throw new global::System.ObjectDisposedException(nameof (StereoCameraCalibrator));
			}
			return result;
		}

		private unsafe void InternalDispose()
		{
			if (m_native != (global::CameraCalibration.StereoCameraCalibrator *)null) {
				InternalDisposeNative();
			}
		}

		/// <summary>
		/// Uses the same count routine as CameraCalibrator, reinterpreting the stereo pointer as a
		/// CamerasCalibrator pointer.
		/// </summary>
		public unsafe int ImagePairCount => global::Module1.CamerasCalibratorCount((global::CameraCalibration.CamerasCalibrator *)GetNative());

		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			bool disposing)
		{
			if (disposing) {
				if (m_native != (global::CameraCalibration.StereoCameraCalibrator *)null) {
					InternalDisposeNative();
				}
			} else {
				InternalDisposeNative();
			}
		}

		public void Dispose()
		{
			// Dispose(true) frees the native object, and the finalizer is then suppressed so it
			// does not run again for this instance.
			Dispose(true);
			global::System.GC.SuppressFinalize(this);
		}
    }
}
