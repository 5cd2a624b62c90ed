/*
 * Abstract base for grid finders that holds a native finder pointer, exposes its detection method
 * and corner spacing, and frees it through the dispose pattern. GetNative is internal so derived
 * wrappers in the assembly reach the same pointer, and it throws ObjectDisposedException once that
 * pointer has been cleared.
 */
using System;
using SharedCvTypes;


namespace CameraCalibration_NET
{
    public abstract partial class GridFinder : IDisposable
    {
		private unsafe global::CameraCalibration.GridFinder * m_native;

		internal unsafe GridFinder(global::CameraCalibration.GridFinder * instance)
		{
			if (instance == null) {
				throw new global::System.ArgumentNullException(nameof (instance));
			}
			m_native = instance;
		}

		internal unsafe global::CameraCalibration.GridFinder * GetNative()
		{
			global::CameraCalibration.GridFinder *result = m_native;
			if (result == null) {
				throw new global::System.ObjectDisposedException(nameof (GridFinder));
			}
			return result;
		}

		private unsafe void InternalDispose()
		{
			if (m_native != (global::CameraCalibration.GridFinder *)null) {
				InternalDisposeNative();
			}
		}

		public unsafe GridFindingMethod Method {
			get {
				// The native integer is cast straight to the enum, so a value with no matching
				// member yields an unnamed GridFindingMethod rather than an error.
				return (GridFindingMethod)global::Module1.GridFinderGetMethod(GetNative());
			}
			set {
				global::Module1.GridFinderSetMethod(GetNative(), (int)value);
			}
		}

        /// <summary>
        ///     <para>distance between two neighbouring corners in grid</para>
        /// </summary>
        public unsafe double Spacing {
			get {
				// Read-only, so spacing can be read here but not set; the value comes from the
				// native scale getter.
				return global::Module1.GridFinderGetScale(GetNative());
			}
		}

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing) {
				if (m_native != (global::CameraCalibration.GridFinder *)null) {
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
