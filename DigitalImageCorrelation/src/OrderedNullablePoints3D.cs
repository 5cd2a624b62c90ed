/*
 * Holds a pointer to a native zs object together with managed collections of nullable 3D points
 * and of Vec3I triangles. The internal constructor sets the pointer and GetNative reads it.
 * dispose_unsafe releases it by running the native destructor and freeing the memory. It then
 * clears the field, so later GetNative calls throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using DigitalImageCorrelation_native;
using std;
using cv;

namespace DigitalImageCorrelation
{
	public partial class OrderedNullablePoints3D : IDisposable
	{
		unsafe zs* m_native;

		ICollection<PointD3D?> m_points;
		ICollection<Vec3I> m_triangles;


		//Begin by internal class methods, they are not to be exposed by DLL.
		internal unsafe OrderedNullablePoints3D(zs* instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			m_native = instance;
		}

		internal unsafe zs* GetNative()
		{
			var nativeRef = m_native;
			if (nativeRef == null) throw new ObjectDisposedException("OrderedNullablePoints3D");
			return nativeRef;
		}


		unsafe void Dispose_unsafe()
		{
			if (m_native != null)
			{
				dispose_unsafe();
			}
		}

		unsafe void dispose_unsafe()
		{
			var nativeRef = m_native;
			if (nativeRef != null)
			{
				DigitalImageCorrelation_native.Module1.dtor_OrderedNullablePoints3D(nativeRef);
				// The destructor must run before the block is freed, and clearing the field
				// afterwards makes a second Dispose do nothing.
				DigitalImageCorrelation_native.Module1.delete((void*)nativeRef);
			}
			m_native = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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

		/// <summary>
		/// Returns the stored collection itself, not a copy.
		/// </summary>
		public ICollection<PointD3D?> Points
		{
			get
			{
				return m_points;
			}
		}

		public ICollection<Vec3I> Triangles
		{
			get
			{
				return m_triangles;
			}
		}
	}
}
