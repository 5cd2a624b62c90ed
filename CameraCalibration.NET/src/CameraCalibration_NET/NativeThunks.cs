// The native library's entry points that the class files of this folder call (Module1.cs, which
// would hold them, is C++/CLI start-up code and stays out of the build). Here each native object
// is a block of unmanaged memory whose cells hold GCHandles, like the handle cells Module1.cs
// keeps for managed objects: cell 0 leads to the managed object that does the work (the state
// classes in the *.Managed.cs files); a calibrator's cells 1 and 2 lead to its per-camera error
// lists, laid out like a std::vector of them.

using System;
using System.Runtime.InteropServices;
using CameraCalibration_NET;

internal static unsafe class Module1
{
	internal static void* New(ulong size)
	{
		IntPtr block = Marshal.AllocHGlobal(new IntPtr((long)size));
		var bytes = (byte*)block;
		for (ulong i = 0; i < size; i++) {
			bytes[i] = 0;
		}
		return (void*)block;
	}

	internal static void @delete(void* block)
	{
		if (block != null) {
			Marshal.FreeHGlobal(new IntPtr(block));
		}
	}

	internal static void CamerasCalibratorDestroy(CameraCalibration.CamerasCalibrator* c)
	{
		NativeObject.Release(c, CalibratorState.CellCount);
	}

	internal static int CamerasCalibratorCount(CameraCalibration.CamerasCalibrator* c)
	{
		return NativeObject.Get<CalibratorState>(c).ViewCount;
	}

	/// <summary>
	/// The calibrator's per-camera error lists (cells 1 and 2).
	/// </summary>
	internal static ContextHandle* CamerasCalibratorGetError(CameraCalibration.CamerasCalibrator* c)
	{
		return (ContextHandle*)((IntPtr*)c + 1);
	}

	/// <summary>
	/// Element index of a vector of cells.
	/// </summary>
	internal static ContextHandle* StdHpFromFe(ContextHandle* vector, ulong index)
	{
		return (ContextHandle*)((IntPtr*)vector + (long)index);
	}

	internal static double[] DoubleArrayFromStd(ContextHandle* from)
	{
		return (double[])NativeObject.Get<ErrorList>(from).Values.Clone();
	}

	internal static void IntrinsicInfoDestroy(CameraCalibration.IntrinsicCameraInfo* c)
	{
		NativeObject.Release(c, 1);
	}

	internal static int GridFinderGetMethod(CameraCalibration.GridFinder* c)
	{
		return (int)NativeObject.Get<GridFinderState>(c).Method;
	}

	internal static void GridFinderSetMethod(CameraCalibration.GridFinder* c, int method)
	{
		NativeObject.Get<GridFinderState>(c).Method = (GridFindingMethod)method;
	}

	internal static double GridFinderGetScale(CameraCalibration.GridFinder* c)
	{
		return NativeObject.Get<GridFinderState>(c).Spacing;
	}

	/// <summary>
	/// Constructs a default perspective computer in the block given.
	/// </summary>
	internal static CameraCalibration.PerspectiveCoordinateSystemComputer* PerspectiveComputerCopy(CameraCalibration.PerspectiveCoordinateSystemComputer* c)
	{
		NativeObject.Construct(c, 0, new PerspectiveComputerState());
		return c;
	}

	internal static double PerspectiveComputerGetScale(CameraCalibration.PerspectiveCoordinateSystemComputer* c)
	{
		return NativeObject.Get<PerspectiveComputerState>(c).CornersDistance;
	}

	internal static void PerspectiveTransformDestroy(CameraCalibration.PerspectiveCoordinateSystemComputer.Transform* c)
	{
		NativeObject.Release(c, 1);
	}

	internal static void MatDestroy(cv.Mat* c)
	{
		NativeObject.Release(c, 1);
	}

	internal static void CalibrationInfoDestroy(CameraCalibration.CalibrationInfo* c)
	{
		NativeObject.Release(c, 1);
	}
}

namespace CameraCalibration_NET
{
	/// <summary>
	/// Native object blocks whose cells hold GCHandles to managed objects.
	/// </summary>
	internal static unsafe class NativeObject
	{
		/// <summary>
		/// A new block of cellCount cells, cell 0 leading to target.
		/// </summary>
		internal static void* Create(object target, int cellCount = 1)
		{
			void* block = global::Module1.New((ulong)(cellCount * IntPtr.Size));
			Construct(block, 0, target);
			return block;
		}

		internal static void Construct(void* block, int cell, object target)
		{
			((IntPtr*)block)[cell] = GCHandle.ToIntPtr(GCHandle.Alloc(target));
		}

		internal static T Get<T>(void* block, int cell = 0) where T : class
		{
			return (T)GCHandle.FromIntPtr(((IntPtr*)block)[cell]).Target;
		}

		/// <summary>
		/// Frees the handles of the first cellCount cells; the block itself stays.
		/// </summary>
		internal static void Release(void* block, int cellCount)
		{
			var cells = (IntPtr*)block;
			for (int i = 0; i < cellCount; i++) {
				if (cells[i] != IntPtr.Zero) {
					GCHandle.FromIntPtr(cells[i]).Free();
					cells[i] = IntPtr.Zero;
				}
			}
		}
	}

	/// <summary>
	/// One camera's per-image errors.
	/// </summary>
	internal sealed class ErrorList
	{
		internal double[] Values = new double[0];
	}
}
