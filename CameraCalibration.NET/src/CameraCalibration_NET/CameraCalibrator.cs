/*
 * Wraps a native calibrator object held by pointer, exposes its image count and per-image errors,
 * and releases it through the dispose pattern. Every accessor goes through GetNative, which turns
 * a nulled pointer into ObjectDisposedException. Disposal destroys and then deletes the native
 * object and clears the pointer, so later accesses throw and repeated Dispose calls do nothing.
 */
using System;
using SharedCvTypes;


namespace CameraCalibration_NET
{
    public partial class CameraCalibrator : IDisposable
    {
		private unsafe global::CameraCalibration.CameraCalibrator * m_native;

		/// <summary>
		/// Adopts an existing native pointer and rejects null, so a constructed wrapper always
		/// starts with an object to work on.
		/// </summary>
		private unsafe CameraCalibrator(global::CameraCalibration.CameraCalibrator * instance)
		{
			if (instance == null) {
				throw new global::System.ArgumentNullException(nameof (instance));
			}
			m_native = instance;
		}

		private unsafe global::CameraCalibration.CameraCalibrator * GetNative()
		{
			global::CameraCalibration.CameraCalibrator *result = m_native;
			if (result == null) {
				throw new global::System.ObjectDisposedException(nameof (CameraCalibrator));
			}
			return result;
		}

		private unsafe void InternalDispose()
		{
			if (m_native != (global::CameraCalibration.CameraCalibrator *)null) {
				InternalDisposeNative();
			}
		}

		private unsafe void InternalDisposeNative()
		{
			// The native destroy routine runs before the block is freed, and the field is nulled
			// afterwards so GetNative reports disposal.
			global::CameraCalibration.CameraCalibrator *native_delete = m_native;
			if (native_delete != (global::CameraCalibration.CameraCalibrator *)null) {
				global::Module1.CamerasCalibratorDestroy(
					(global::CameraCalibration.CamerasCalibrator *)native_delete);
				global::Module1.@delete((void *)native_delete);
			}
			m_native = null;
		}

		public unsafe int ImageCount => global::Module1.CamerasCalibratorCount((global::CameraCalibration.CamerasCalibrator *)GetNative());

		public unsafe double[] ImageErrors {
			get {
				// Reads the native error collection, passes it through StdHpFromFe and copies it
				// into a new managed double array on every get.
				return global::Module1.DoubleArrayFromStd(
					global::Module1.StdHpFromFe(
						global::Module1.CamerasCalibratorGetError((global::CameraCalibration.CamerasCalibrator *)GetNative()),
						0uL));
			}
		}

		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			bool disposing)
		{
			if (disposing) {
				if (m_native != (global::CameraCalibration.CameraCalibrator *)null) {
					InternalDisposeNative();
				}
			} else {
				InternalDisposeNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			global::System.GC.SuppressFinalize(this);
		}
    }
}
