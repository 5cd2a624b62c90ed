using System;
using System.Linq;
using SharedCvTypes;


namespace CameraCalibration_NET
{
    public partial class StereoCameraTriangulator : IDisposable
    {
		/// <summary>
		/// Owned native triangulator, released through CalibrationInfoDestroy and then delete.
		/// </summary>
		private unsafe global::CameraCalibration.StereoCameraTriangulator * m_triangulator;

		private void InternalDispose()
		{
			InternalDisposeNative();
		}

        /// <summary>
        ///     <para>from two arrays of points in left and right images function calculates the scene 3D</para>
        /// </summary>
        /// <param name="leftPoints">
        ///     <para>left points array</para>
        /// </param>
        /// <param name="rightPoints">
        ///     <para>right points array</para>
        /// </param>
        /// <returns>
        ///     <para>3D points</para>
        /// </returns>
        public PointD3D[] TriangulatePoints(PointD[] leftPoints, PointD[] rightPoints)
		{
			// Forwards to the full overload with null as its third argument.
			return TriangulatePoints(leftPoints, rightPoints, null);
		}

		private unsafe void InternalDisposeNative()
		{
			global::CameraCalibration.StereoCameraTriangulator *native_delete = m_triangulator;
			if (native_delete != (global::CameraCalibration.StereoCameraTriangulator *)null) {
				// The destructor runs before the memory is freed. The field is then nulled, so a
				// second Dispose does nothing.
				global::Module1.CalibrationInfoDestroy(
					(global::CameraCalibration.CalibrationInfo *)native_delete);
				global::Module1.@delete((void *)native_delete);
			}
			m_triangulator = null;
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
			// Suppressed after the release, so the finalizer does not repeat it.
			global::System.GC.SuppressFinalize(this);
		}
    }
}
