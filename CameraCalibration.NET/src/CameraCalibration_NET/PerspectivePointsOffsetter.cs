/*
 * Owns a native offsetter pointer and releases it through the dispose pattern, with no separate
 * disposed check, because InternalDisposeNative tests for null itself.
 */
using System;
using SharedCvTypes;

namespace CameraCalibration_NET
{
    public partial class PerspectivePointsOffsetter : IDisposable
    {
		private unsafe global::CameraCalibration.PerspectivePointsOffsetter * m_offseter;

		private void InternalDispose()
		{
			InternalDisposeNative();
		}

		private unsafe void InternalDisposeNative()
		{
			global::CameraCalibration.PerspectivePointsOffsetter * native_delete = m_offseter;
			if (native_delete != null) {
				// The pointer goes to the Mat destroy routine before the block is deleted;
				// clearing the field afterwards makes any repeat disposal do nothing.
				global::Module1.MatDestroy((global::cv.Mat *)native_delete);
				global::Module1.@delete((void *)native_delete);
			}
			m_offseter = null;
		}

		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			bool disposing)
		{
			if (disposing) {
				InternalDisposeNative();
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
