// Stand-in for the parts of OpenCV and of the C++ runtime that the decompiled class files of
// ManagedIO point at: the matrix header cv::Mat (opaque: nothing reads it), the video
// capture object (never made here: SimpleVideoReader decodes through ffmpeg instead), and the
// operators new/delete. Managed code reads none of it.
using System;
using System.Runtime.InteropServices;

namespace cv
{
	/// <summary>
	/// Opaque: a matrix header over pixels it does not own, which nothing reads.
	/// </summary>
	internal struct Mat
	{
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
	/// cv::Mat::Mat(rows, cols, type, data, step): a header over data the caller keeps; no
	/// managed code reads it, so it stays opaque.
	/// </summary>
	internal static cv.Mat* zv(cv.Mat* mat, int rows, int cols, int type, void* data, ulong step)
	{
		return mat;
	}

	/// <summary>
	/// cv::Mat::~Mat: a header over borrowed data frees nothing.
	/// </summary>
	internal static void zw(cv.Mat* mat)
	{
	}
}
