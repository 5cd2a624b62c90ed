/*
 * Exposes one boolean option stored in the first byte of a native WidthDetectorOptions block, with
 * designer attributes for property grids. The public constructor allocates and constructs that
 * block itself, while the internal one adopts an existing pointer. The property getter and setter,
 * Equals and GetHashCode all read or write that byte directly. Clone builds a fresh native-backed
 * instance and copies the flag across.
 */
using System;
using System.ComponentModel;
using SharedCvTypes;
using CameraCalibration;
using System.Runtime.InteropServices;

using DigitalImageCorrelation_native;

namespace DigitalImageCorrelation
{
	public class WidthDetectorOptions : IDisposable
	{
		unsafe DigitalImageCorrelation_native.WidthDetectorOptions* m_native;

		public unsafe WidthDetectorOptions()
		{
			DigitalImageCorrelation_native.WidthDetectorOptions* nativeRef = (DigitalImageCorrelation_native.WidthDetectorOptions*)DigitalImageCorrelation_native.Module1.@new(1);
			// faulted becomes true only once the constructor call has returned, so the finally
			// block deletes the raw allocation only when ctor_WidthDetectorOptions threw.
			Boolean faulted = false;
			try
			{
				// A null allocation leaves m_native null without calling the native constructor.
				m_native = nativeRef == null ? null : DigitalImageCorrelation_native.Module1.ctor_WidthDetectorOptions(nativeRef);
				faulted = true;
			}
			finally
			{
				if(!faulted)
				{
					DigitalImageCorrelation_native.Module1.delete((void*)nativeRef);
				}
			}
		}

		//Begin by internal class methods, they are not to be exposed by DLL.
		internal unsafe WidthDetectorOptions(DigitalImageCorrelation_native.WidthDetectorOptions* instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			m_native = instance;
		}

		internal unsafe DigitalImageCorrelation_native.WidthDetectorOptions* GetNative()
		{
			var nativeRef = m_native;
			if (nativeRef == null) throw new ObjectDisposedException("WidthDetectorOptions");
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
			DigitalImageCorrelation_native.Module1.delete((void*)m_native);
			m_native = null;
		}

		public unsafe WidthDetectorOptions Clone()
		{
			var clone = new WidthDetectorOptions();
			clone.UseAnchorPointToGetPerpendicularLocation = UseAnchorPointToGetPerpendicularLocation;
			return clone;
		}

		[TypeConverter(typeof(YesNoBooleanConverter))]
		[DicLocalizedDisplayName("WidthDetectorOptions_UseAnchorDn")]
		[DicLocalizedDescription("WidthDetectorOptions_UseAnchor")]
		public unsafe bool UseAnchorPointToGetPerpendicularLocation
		{
			get
			{
				// Any nonzero byte reads as true.
				return *(byte*)m_native != 0;
			}
			set
			{
				*(bool*)m_native = value;
			}
		}


		public override string ToString()
		{
			// Yields the empty string whatever the flag is.
			return String.Empty;
		}
		
		[return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
		public unsafe override Boolean Equals(Object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			var other = (WidthDetectorOptions)obj;
			// Compares the raw bytes, so two instances are equal exactly when their flag bytes
			// match.
			return *(byte*)m_native == *(byte*)other.m_native;
		}
		
		public unsafe override int GetHashCode()
		{
			// Boolean hashes to 1 or 0, which gives 10 for true and 7 for false.
			return (UseAnchorPointToGetPerpendicularLocation.GetHashCode() * 3 + 7);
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
