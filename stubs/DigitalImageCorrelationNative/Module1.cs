// Stand-in for the native thunks of the DIC engine that 002's class files call
// (DigitalImageCorrelation_native.Module1). new/delete allocate and free unmanaged memory for
// real, so WidthDetectorOptions keeps its one-byte flag as written; the destructors have
// nothing to release, since the opaque structs hold no data here.

using System;
using System.Runtime.InteropServices;

namespace DigitalImageCorrelation_native
{
	internal static unsafe class Module1
	{
		internal static void* @new(ulong size)
		{
			return (void*)Marshal.AllocHGlobal(new IntPtr((long)size));
		}

		internal static void delete(void* pointer)
		{
			if (pointer != null)
			{
				Marshal.FreeHGlobal(new IntPtr(pointer));
			}
		}

		internal static WidthDetectorOptions* ctor_WidthDetectorOptions(WidthDetectorOptions* instance)
		{
			// The native options default to not using the anchor point.
			*(byte*)instance = 0;
			return instance;
		}

		internal static void dtor_OrderedNullablePoints3D(zs* instance) { }

		internal static void dtor_SurfaceDeformation(utils_opencv.Transformation* instance) { }

		internal static void dtor_WidthDetector(WidthDetector* instance) { }

		internal static void delete_Transformation(utils_opencv.Transformation* instance, uint flags)
		{
			delete(instance);
		}

		internal static void delete_StereoCameraTriangulator(CameraCalibration.StereoCameraTriangulator* instance, uint flags)
		{
			delete(instance);
		}
	}
}
