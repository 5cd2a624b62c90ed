using System;
using SharedCvTypes;


namespace CameraCalibration_NET
{
    public partial class DistortionsCalculator : IDisposable
    {
		/// <summary>
		/// Owned native remover. The private constructor rejects null, so null here means the
		/// object was disposed.
		/// </summary>
		private unsafe global::CameraCalibration.DistortionsRemover * m_native;

		private unsafe DistortionsCalculator(global::CameraCalibration.DistortionsRemover * instance)
		{
			if (instance == null) {
				throw new global::System.ArgumentNullException(nameof (instance));
			}
			m_native = instance;
		}

		private unsafe global::CameraCalibration.DistortionsRemover * GetNative()
		{
			global::CameraCalibration.DistortionsRemover *result = m_native;
			if (result == null) {
				throw new global::System.ObjectDisposedException(nameof (DistortionsCalculator));
			}
			return result;
		}

		private unsafe void InternalDispose()
		{
			if (m_native != (global::CameraCalibration.DistortionsRemover *)null) {
				InternalDisposeNative();
			}
		}

		private unsafe void InternalDisposeNative()
		{
			global::CameraCalibration.DistortionsRemover *native_delete = m_native;
			if (native_delete != (global::CameraCalibration.DistortionsRemover *)null) {
				// Destruction runs before the block is freed. The field is then nulled, so a
				// second Dispose does nothing.
				global::Module1.IntrinsicInfoDestroy(
					(global::CameraCalibration.IntrinsicCameraInfo *)native_delete);
				global::Module1.@delete((void *)native_delete);
			}
			m_native = null;
		}

        /// <summary>
        ///     <para>function for calculating euclidean distance map for undistorted image</para>
        /// </summary>
        /// <param name="floatImage">
        ///     <para>final euclidean distance map</para>
        /// </param>
        /// <param name="min">
        ///     <para>min value of euclidean distance map</para>
        /// </param>
        /// <param name="max">
        ///     <para>max value of euclidean distance map</para>
        /// </param>
        public void CalcUndistortEuclideanMap(float[,] floatImage, out double min, out double max)
		{
			// The caller's array is passed to the native side and receives the map. Its element
			// type selects float or double output, while min and max are always returned as
			// double.
			CalcUndistortEuclideanMapNative<float>(floatImage, out min, out max);
		}

        /// <summary>
        ///     <para>function for calculating euclidean distance map for undistorted image</para>
        /// </summary>
        /// <param name="doubleImage">
        ///     <para>final euclidean distance map</para>
        /// </param>
        /// <param name="min">
        ///     <para>min value of euclidean distance map</para>
        /// </param>
        /// <param name="max">
        ///     <para>max value of euclidean distance map</para>
        /// </param>
        public void CalcUndistortEuclideanMap(double[,] doubleImage, out double min, out double max)
		{
			// Same as the float overload, but with double-precision storage.
			CalcUndistortEuclideanMapNative<double>(doubleImage, out min, out max);
		}

		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			bool disposing)
		{
			// The disposing path checks for null first. The finalizer path relies on the null
			// check inside InternalDisposeNative, so neither path frees the object twice.
			if (disposing) {
				if (m_native != (global::CameraCalibration.DistortionsRemover *)null) {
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
