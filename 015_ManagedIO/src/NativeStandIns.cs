// Stand-in for the parts of OpenCV and of the C++ runtime that the decompiled class files of
// ManagedIO point at: the matrix header cv::Mat (built over a locked bitmap's pixels), the video
// capture object (never made here: SimpleVideoReader decodes through ffmpeg instead), and the
// operators new/delete. Managed code reads none of it.
using System;
using System.Runtime.InteropServices;

namespace cv
{
	/// <summary>
	/// A matrix header over pixels it does not own.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct Mat
	{
		internal int rows;
		internal int cols;
		internal int type;
		internal void* data;
		internal ulong step;
	}

	/// <summary>
	/// Opaque: no part creates one.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct VideoCapture
	{
	}
}

internal static unsafe class Module1
{
	/// <summary>
	/// operator new
	/// </summary>
	internal static void* @new(ulong size)
	{
		return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
	}

	/// <summary>
	/// operator delete
	/// </summary>
	internal static void delete(void* memory)
	{
		Marshal.FreeHGlobal((IntPtr)memory);
	}

	/// <summary>
	/// cv::Mat::Mat(rows, cols, type, data, step): a header over data the caller keeps.
	/// </summary>
	internal static cv.Mat* zv(cv.Mat* mat, int rows, int cols, int type, void* data, ulong step)
	{
		mat->rows = rows;
		mat->cols = cols;
		mat->type = type;
		mat->data = data;
		mat->step = step;
		return mat;
	}

	/// <summary>
	/// cv::Mat::~Mat: a header over borrowed data frees nothing.
	/// </summary>
	internal static void zw(cv.Mat* mat)
	{
	}
}
