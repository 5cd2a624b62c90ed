/*
 * Wraps a native perspective coordinate-system computer that is either created here or adopted
 * from an existing pointer. It exposes the distance between the coordinate-system corners and
 * accepts keypoints tagged with a KeypointType. All member access goes through GetNative. Disposal
 * runs the native destroy routine, frees the block and nulls the pointer, after which accessors
 * throw ObjectDisposedException.
 */
using System;
using System.Drawing;
using SharedCvTypes;


namespace CameraCalibration_NET
{
    public partial class PerspectiveCoordinateSystemComputer : IDisposable
    {
		/// <summary>
		/// Several names share a value: X_KEYPOINT_ROTATE equals X_KEYPOINT (1) and Y_KEYPOINT_FLIP
		/// equals Y_KEYPOINT (2), so these pairs cannot be told apart once stored, and XY_KEYPOINT
		/// (3) is X_KEYPOINT OR Y_KEYPOINT.
		/// </summary>
		public enum KeypointType
		{
			ZERO_KEYPOINT = 0,
			X_KEYPOINT = 1,
			Y_KEYPOINT = 2,
			X_KEYPOINT_FLIP = 4,
			X_KEYPOINT_ROTATE = 1,
			Y_KEYPOINT_FLIP = 2,
			Y_KEYPOINT_ROTATE = 5,
			XY_KEYPOINT = 3,
			GENERAL = 6
		}

		private unsafe global::CameraCalibration.PerspectiveCoordinateSystemComputer * m_native;

		public unsafe PerspectiveCoordinateSystemComputer()
		{
			var _m_native_tmp = (global::CameraCalibration.PerspectiveCoordinateSystemComputer *)
				global::Module1.New(112uL);

			bool _m_native_new_tmp_context = false;
			try {
				// If Module1.New returns null, m_native stays null and the first member access
				// throws ObjectDisposedException; otherwise m_native takes the result of
				// PerspectiveComputerCopy on the new block.
				m_native = (_m_native_tmp == null)
					? null
					: global::Module1.PerspectiveComputerCopy(_m_native_tmp);
				// The flag is set only after the copy returns, so if PerspectiveComputerCopy
				// throws, the finally block deletes the temporary block instead of leaving it
				// unreferenced.
				_m_native_new_tmp_context = true;
			} finally {
				if (!_m_native_new_tmp_context) {
					// a C++ exception is being thrown, and we need to delete because the reference will be lost
					global::Module1.@delete((void *)_m_native_tmp);
				}
			}
		}

		private unsafe PerspectiveCoordinateSystemComputer(
			global::CameraCalibration.PerspectiveCoordinateSystemComputer * instance)
		{
			if (instance == null) {
				throw new global::System.ArgumentNullException(nameof (instance));
			}
			m_native = instance;
		}

		private unsafe global::CameraCalibration.PerspectiveCoordinateSystemComputer * GetNative()
		{
			global::CameraCalibration.PerspectiveCoordinateSystemComputer *result = m_native;
			if (result == null) {
				throw new global::System.ObjectDisposedException(nameof (PerspectiveCoordinateSystemComputer));
			}
			return result;
		}

		private unsafe void InternalDispose()
		{
			if (m_native != (global::CameraCalibration.PerspectiveCoordinateSystemComputer *)null) {
				InternalDisposeNative();
			}
		}

		private unsafe void InternalDisposeNative()
		{
			global::CameraCalibration.PerspectiveCoordinateSystemComputer *native_delete = m_native;
			if (native_delete != (global::CameraCalibration.PerspectiveCoordinateSystemComputer *)null) {
				global::Module1.PerspectiveTransformDestroy(
					(global::CameraCalibration.PerspectiveCoordinateSystemComputer.Transform *)native_delete);
				global::Module1.@delete((void *)native_delete);
			}
			m_native = null;
		}

		public unsafe double CoordSystemCornersDistance => global::Module1.PerspectiveComputerGetScale(GetNative());

		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetCoordSystemKeypoint(global::System.Drawing.PointF pt, PerspectiveCoordinateSystemComputer.KeypointType type)
		{
			// Forwards to the three-argument overload, passing a default PointF of (0, 0) as the
			// third point.
			PointF pointF;
			pointF = default(global::System.Drawing.PointF);
			return SetCoordSystemKeypoint(pt, type, pointF);
		}

		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			bool disposing)
		{
			if (disposing) {
				if (m_native != (global::CameraCalibration.PerspectiveCoordinateSystemComputer *)null) {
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
