/*
 * Bridges managed calibration types and their native counterparts, and runs the load, unload and
 * exit bookkeeping for a mixed managed and native module. Conversion helpers fill caller-supplied
 * native buffers from managed points, vectors, sizes, rectangles and camera parameters, and return
 * the same buffer so calls can be nested; reverse helpers read native elements back into managed
 * values and arrays. Destroy helpers tear down native objects and free their storage only when bit
 * 0 of the flag argument is set. Handle cells keep a 64-bit GCHandle in their first eight bytes,
 * which the alloc, copy, target and free helpers read and overwrite. Module start and stop code
 * shares the static progress fields, a startup depth counter guarding a lock object, an app-domain
 * count, and exit-callback lists.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CrtImplementationDetails;
using detail;
using SharedCvTypes;

internal partial class Module1
{
	/// <summary>
	/// Marked FixedAddressValueType so the field keeps one address for its lifetime; the other
	/// state fields below carry the same attribute.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State UnloadProgress;

	[FixedAddressValueType]
	internal static bool IsUnloadPending;

	[FixedAddressValueType]
	internal static Progress.State LoadProgress;

	[FixedAddressValueType]
	internal static Progress.State InitProgress;

	[FixedAddressValueType]
	internal static int UnloadHandlerFlag;

	[FixedAddressValueType]
	internal static int UnloadHandlerCount;

	[FixedAddressValueType]
	internal static Progress.State ExitProgress;

	/// <summary>
	/// Capacity in entries of the app-domain exit list, set to 32 by _initatexit_app_domain.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit list, stored as the EncodePointer result, so it must pass
	/// through DecodePointer before being dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End of the filled part of the exit list; it starts equal to __onexitbegin_app_domain,
	/// meaning the list is empty.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Nesting depth of startup sections; the lock object is created when it first rises and
	/// released when it returns to zero.
	/// </summary>
	[FixedAddressValueType]
	internal static int StartupDepth;

	/// <summary>
	/// Raw GCHandle value read by ManagedHandleValueGet; null means no handle is held.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* ManagedHandleSlot;

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public static extern unsafe void* EncodePointer(void* Ptr);

	/// <summary>
	/// Identity conversion, so bool values can go through the same ToNative call shape as the
	/// struct conversions.
	/// </summary>
	internal static bool ToNative(bool from)
	{
		return from;
	}

	/// <summary>
	/// Identity conversion; the Matx34d reader below sends every element through it.
	/// </summary>
	internal static double ToManaged(double from)
	{
		return from;
	}

	/// <summary>
	/// Frees the GCHandle held in the sink's first eight bytes and zeroes that slot.
	/// </summary>
	internal unsafe static void TextWriterSinkDestroy(TextWriterSink* c)
	{
		GcHandleFree((ObjectHandleCell*)c);
	}

	internal unsafe static void TextReaderSourceDestroy(TextReaderSource* c)
	{
		TextReaderHandleFree((TextHandleCell*)c);
	}

	/// <summary>
	/// Fills the caller-supplied native point in place and returns the same pointer, so the result
	/// can be passed straight into another native call; the overloads below follow the same
	/// pattern.
	/// </summary>
	internal unsafe static cv.Point2d* ToNative(cv.Point2d* c, PointD src)
	{
		CvFrFromPoint(c, src.X, src.Y);
		return c;
	}

	internal unsafe static cv.Point2f* ToNative(cv.Point2f* c, PointF src)
	{
		CvFsFromPoint(c, src.X, src.Y);
		return c;
	}

	internal unsafe static cv.Point3d* ToNative(cv.Point3d* c, PointD3D src)
	{
		CvErFromPoint3(c, src.X, src.Y, src.Z);
		return c;
	}

	internal unsafe static cv.Point3f* ToNative(cv.Point3f* c, SharedCvTypes.Point3F src)
	{
		CvFtFromPoint3(c, src.X, src.Y, src.Z);
		return c;
	}

	/// <summary>
	/// Element pointers are fetched from index 2 down to 0, but the managed vector is built as (x,
	/// y, z) = elements (0, 1, 2).
	/// </summary>
	internal unsafe static Vec3D ToManaged(cv.Vec3d* vec)
	{
		double* z = CvFvElement(vec, 2);
		double* y = CvFvElement(vec, 1);
		double* x = CvFvElement(vec, 0);
		return new Vec3D(*x, *y, *z);
	}

	internal unsafe static cv.Vec2d* ToNative(cv.Vec2d* c, Vec2D vec)
	{
		CvFwFromVec2(c, vec.X, vec.Y);
		return c;
	}

	internal unsafe static cv.Vec3d* ToNative(cv.Vec3d* c, Vec3D vec)
	{
		CvFvFromVec3(c, vec.X, vec.Y, vec.Z);
		return c;
	}

	/// <summary>
	/// Reads eight elements row by row, (0,0) through (2,1), and passes them in that order; element
	/// (2,2) is never read.
	/// </summary>
	internal unsafe static SharedCvTypes.Transformation ToManaged(utils_opencv.Transformation* t)
	{
		double* ptr = TransformationGetElement(t, 2, 1);
		double* ptr2 = TransformationGetElement(t, 2, 0);
		double* ptr3 = TransformationGetElement(t, 1, 2);
		double* ptr4 = TransformationGetElement(t, 1, 1);
		double* ptr5 = TransformationGetElement(t, 1, 0);
		double* ptr6 = TransformationGetElement(t, 0, 2);
		double* ptr7 = TransformationGetElement(t, 0, 1);
		return new SharedCvTypes.Transformation(*TransformationGetElement(t, 0, 0), *ptr7, *ptr6, *ptr5, *ptr4, *ptr3, *ptr2, *ptr);
	}

	/// <summary>
	/// Copies the 3x4 matrix row by row into a managed array; for example, element (1,3) lands at
	/// array[1,3]. The bounds are constants, so the bottom-tested loops run exactly 12 times.
	/// </summary>
	internal unsafe static Transformation3D ToManaged(cv.Matx34d* t)
	{
		double[,] array = new double[3, 4];
		int num = 0;
		while (true)
		{
			int num2 = 0;
			while (true)
			{
				double* ptr = CvFxElement(t, num, num2);
				array[num, num2] = ToManaged(*ptr);
				if (++num2 >= 4)
				{
					break;
				}
			}
			if (++num >= 3)
			{
				break;
			}
		}
		return new Transformation3D(array);
	}

	/// <summary>
	/// Hands width, height and depth to UtilsFzScale, in that order, as the vector's three
	/// components.
	/// </summary>
	internal unsafe static Vector3F* ToNative(Vector3F* c, Size3F size)
	{
		UtilsFzScale(c, size.Width, size.Height, size.Depth);
		return c;
	}

	internal unsafe static cv.Size2i* ToNative(cv.Size2i* c, Size src)
	{
		CvEpFromSize(c, src.Width, src.Height);
		return c;
	}

	internal unsafe static cv.Rect2i* ToNative(cv.Rect2i* c, Rectangle src)
	{
		CvGbFromRect(c, src.X, src.Y, src.Width, src.Height);
		return c;
	}

	internal unsafe static cv.Rect2f* ToNative(cv.Rect2f* c, RectangleF src)
	{
		CvGcFromRectF(c, src.X, src.Y, src.Width, src.Height);
		return c;
	}

	/// <summary>
	/// Runs teardown through the CamerasCalibrator routine; with A_0 = 1 the storage is deleted as
	/// well, while with A_0 = 0 only the contents are destroyed. Either way the original pointer is
	/// returned. The other DestroyFree helpers follow this flag rule.
	/// </summary>
	internal unsafe static void* CameraCalibratorDestroy(CameraCalibration.CameraCalibrator* c, uint A_0)
	{
		CamerasCalibratorDestroy((CameraCalibration.CamerasCalibrator*)c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	/// <summary>
	/// Teardown only; the caller keeps ownership of the memory.
	/// </summary>
	internal unsafe static void CameraCalibratorDestroyNoFree(CameraCalibration.CameraCalibrator* c)
	{
		CamerasCalibratorDestroy((CameraCalibration.CamerasCalibrator*)c);
	}

	internal unsafe static void* DistortionsRemoverDestroy(CameraCalibration.DistortionsRemover* c, uint A_0)
	{
		IntrinsicInfoDestroy((CameraCalibration.IntrinsicCameraInfo*)c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void DistortionsRemoverDestroyNoFree(CameraCalibration.DistortionsRemover* c)
	{
		IntrinsicInfoDestroy((CameraCalibration.IntrinsicCameraInfo*)c);
	}

	internal unsafe static void* PerspectiveTransformDestroyFree(CameraCalibration.PerspectiveCoordinateSystemComputer* c, uint A_0)
	{
		PerspectiveTransformDestroy((CameraCalibration.PerspectiveCoordinateSystemComputer.Transform*)c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void PerspectiveTransformDestroyNoFree(CameraCalibration.PerspectiveCoordinateSystemComputer* c)
	{
		PerspectiveTransformDestroy((CameraCalibration.PerspectiveCoordinateSystemComputer.Transform*)c);
	}

	internal unsafe static void* TransformationDestroyFree(utils_opencv.Transformation* c, uint A_0)
	{
		TransformationDestroy(c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void* PerspectivePointsOffsetterDestroyFree(CameraCalibration.PerspectivePointsOffsetter* c, uint A_0)
	{
		MatDestroy((cv.Mat*)c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void PerspectivePointsOffsetterDestroyNoFree(CameraCalibration.PerspectivePointsOffsetter* c)
	{
		MatDestroy((cv.Mat*)c);
	}

	/// <summary>
	/// Passes nine values in the order fx, skew, cx, 0, fy, cy, 0, 0, 1, which gives the usual
	/// pinhole matrix with skew fixed at zero.
	/// </summary>
	internal unsafe static cv.Matx33d* ToNative(cv.Matx33d* c, CameraCalibration_NET.CameraMatrix managed)
	{
		double skew = 0.0;
		CvEnFromMatrix(c, managed.FocalLengthX, skew, managed.CenterX, 0.0, managed.FocalLengthY, managed.CenterY, 0.0, 0.0, 1.0);
		return c;
	}

	/// <summary>
	/// Passes the values in OpenCV's five-coefficient order k1, k2, p1, p2, k3; the two tangential
	/// slots are set to zero because the managed type carries only radial terms.
	/// </summary>
	internal unsafe static cv.Matx15d* ToNative(cv.Matx15d* c, CameraCalibration_NET.RadialDistortionCoefficients managed)
	{
		double p = 0.0;
		double p2 = 0.0;
		CvEoFromDistortion(c, managed.K1, managed.K2, p, p2, managed.K3);
		return c;
	}

	internal unsafe static void SoliGeDestroy(soli.TargetViewsMap* c)
	{
		StdJxDestroy((TimerHandle*)c);
	}

	/// <summary>
	/// The buffer's first eight bytes hold the allocated pointer; the cell owns that memory until
	/// MsclrBufferRelease hands it out.
	/// </summary>
	internal unsafe static msclr.interop.details.CharBuffer* MsclrBufferAllocate(msclr.interop.details.CharBuffer* c, ulong _size)
	{
		*(long*)c = new IntPtr(AllocateMemory(_size)).ToInt64();
		return c;
	}

	/// <summary>
	/// Frees the held pointer but leaves the slot unchanged.
	/// </summary>
	internal unsafe static void MsclrBufferFree(msclr.interop.details.CharBuffer* c)
	{
		FreeMemory((void*)(*(long*)c));
	}

	/// <summary>
	/// Returns the held pointer without giving up ownership.
	/// </summary>
	internal unsafe static sbyte* MsclrBufferGet(msclr.interop.details.CharBuffer* c)
	{
		return (sbyte*)(*(long*)c);
	}

	/// <summary>
	/// Zeroes the slot before returning the pointer, so the cell no longer owns it and the caller
	/// becomes responsible for freeing it.
	/// </summary>
	internal unsafe static sbyte* MsclrBufferRelease(msclr.interop.details.CharBuffer* c)
	{
		long num = *(long*)c;
		*(long*)c = 0L;
		return (sbyte*)num;
	}

	/// <summary>
	/// Converts the stored 64-bit value back to a GCHandle, frees it, and then zeroes the slot so
	/// the cell no longer refers to the freed handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void GcHandleFree(ObjectHandleCell* c)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)c);
		gCHandle.Free();
		*(long*)c = 0L;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void TextReaderHandleFree(TextHandleCell* c)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)c);
		gCHandle.Free();
		*(long*)c = 0L;
	}

	internal unsafe static void* ScenePointMapper2DDestroyFree(CameraCalibration.ScenePointMapper2D* c, uint A_0)
	{
		ScenePointMapper2DDestroy(c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	/// <summary>
	/// The native size is cast to int and sizes the array, so an empty source yields an empty array
	/// and skips the loop; num2 (array index) and num3 (native index) advance in step.
	/// </summary>
	internal unsafe static RectangleF[] RectangleFArrayFromStd(SessionHandle* from)
	{
		int num = (int)StdHwSize(from);
		RectangleF[] array = new RectangleF[num];
		int num2 = 0;
		if (num2 < num)
		{
			ulong num3 = 0uL;
			while (true)
			{
				RectangleF r = ToManaged(StdHwGetItem(from, num3));
				(array)[num2] = r;
				if (++num2 < num)
				{
					num3++;
					continue;
				}
				break;
			}
		}
		return array;
	}

	/// <summary>
	/// Same shape as RectangleFArrayFromStd, but each element is read through a data pointer rather
	/// than converted.
	/// </summary>
	internal unsafe static double[] DoubleArrayFromStd(ContextHandle* from)
	{
		int num = (int)StdHpSize(from);
		double[] array = new double[num];
		int num2 = 0;
		if (num2 < num)
		{
			ulong num3 = 0uL;
			while (true)
			{
				double num4 = *StdHpData(from, num3);
				(array)[num2] = num4;
				if (++num2 < num)
				{
					num3++;
					continue;
				}
				break;
			}
		}
		return array;
	}

	internal unsafe static TextWriterSink* TextWriterSinkAssign(TextWriterSink* c, TextWriterSink* A_0)
	{
		ObjectHandleCellCopy((ObjectHandleCell*)c, (ObjectHandleCell*)A_0);
		return c;
	}

	internal unsafe static TextReaderSource* TextReaderSourceAssign(TextReaderSource* c, TextReaderSource* A_0)
	{
		TextHandleCellCopy((TextHandleCell*)c, (TextHandleCell*)A_0);
		return c;
	}

	/// <summary>
	/// Allocates a new GCHandle to the object targeted by the source cell's handle, so both cells
	/// hold separate handles to one object and each can be freed on its own.
	/// </summary>
	internal unsafe static ObjectHandleCell* ObjectHandleCellCopy(ObjectHandleCell* c, ObjectHandleCell* A_1)
	{
		void* ptr = GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr(new IntPtr(*(long*)A_1)).Target)).ToPointer();
		*(long*)c = (long)ptr;
		return c;
	}

	internal unsafe static TextHandleCell* TextHandleCellCopy(TextHandleCell* c, TextHandleCell* A_1)
	{
		void* ptr = GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr(new IntPtr(*(long*)A_1)).Target)).ToPointer();
		*(long*)c = (long)ptr;
		return c;
	}

	internal unsafe static boost.iostreams.detail.WriterHandleCell* IostreamsQrAssign(boost.iostreams.detail.WriterHandleCell* c, boost.iostreams.detail.WriterHandleCell* A_0)
	{
		ObjectHandleCellCopy((ObjectHandleCell*)c, (ObjectHandleCell*)A_0);
		return c;
	}

	internal unsafe static boost.iostreams.detail.ReaderHandleCell* IostreamsQsAssign(boost.iostreams.detail.ReaderHandleCell* c, boost.iostreams.detail.ReaderHandleCell* A_0)
	{
		TextHandleCellCopy((TextHandleCell*)c, (TextHandleCell*)A_0);
		return c;
	}

	internal unsafe static void* ExtrinsicInfoDestroyFree(std.ExtrinsicInfoVector* c, uint A_0)
	{
		StdEyDestroy(c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void* MatDestroyFree(cv.Mat* c, uint A_0)
	{
		MatDestroy(c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void* BoostJwDestroyFree(boost.OptionalPoint* c, uint A_0)
	{
		BoostJwDestroy(c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void* StdHpDestroyFree(ContextHandle* c, uint A_0)
	{
		StdHpDestroy(c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	/// <summary>
	/// Returns the destination unchanged; nothing is copied from the second argument.
	/// </summary>
	internal unsafe static CameraCalibration.ITargetViews* TargetViewsInterfaceAssign(CameraCalibration.ITargetViews* c, CameraCalibration.ITargetViews* _param0)
	{
		return c;
	}

	internal unsafe static void CvZeDestroy(cv.MatWrapper* c)
	{
		MatDestroy((cv.Mat*)c);
	}

	internal unsafe static void* StereoTriangulatorDestroyFree(CameraCalibration.StereoCameraTriangulator* c, uint A_0)
	{
		CalibrationInfoDestroy((CameraCalibration.CalibrationInfo*)c);
		if ((A_0 & 1) != 0)
		{
			delete(c);
		}
		return c;
	}

	internal unsafe static void StereoTriangulatorDestroyNoFree(CameraCalibration.StereoCameraTriangulator* c)
	{
		CalibrationInfoDestroy((CameraCalibration.CalibrationInfo*)c);
	}

	/// <summary>
	/// Returns false only while the recorded DllMain reason still holds uint.MaxValue.
	/// </summary>
	internal static bool IsNativeStarted()
	{
		return ((__native_dllmain_reason != uint.MaxValue) ? true : false) != false;
	}

	/// <summary>
	/// Reason 1 is the Windows process-attach notification and reason 0 is process-detach.
	/// </summary>
	internal static bool IsNativeProcessAttach()
	{
		return (__native_dllmain_reason == 1) ? true : false;
	}

	internal static bool IsNativeProcessDetach()
	{
		return (__native_dllmain_reason == 0) ? true : false;
	}

	/// <summary>
	/// Returns true before any reason is recorded, or for any reason other than attach or detach;
	/// it returns false only during attach or detach.
	/// </summary>
	internal static bool IsNativeThreadStateValid()
	{
		if ((__native_dllmain_reason == uint.MaxValue) ? true : false)
		{
			return true;
		}
		if (((!(__native_dllmain_reason == 1)) ? true : false) && ((!(__native_dllmain_reason == 0)) ? true : false))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Carries both the failure that stopped the load and the later failure raised while cleaning
	/// up after it.
	/// </summary>
	internal static void ThrowNestedModuleLoadError(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadError(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadError(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	internal static void RegisterUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[SecuritySafeCritical]
	internal unsafe static int ModuleCookieKeepAlive(void* cookie)
	{
		GC.KeepAlive(2147483647);
		return 0;
	}

	[SecuritySafeCritical]
	internal static bool IsNativeStartupPending()
	{
		// Pending means the per-process part exists but has not been initialized, or the native
		// part exists, is not initialized, and its startup state is still uninitialized.
		if (((HasPerProcess() && !IsPerProcessInitialized) || (HasNative() && !IsNativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized)) ? true : false)
		{
			return true;
		}
		return false;
	}

	internal static bool IsNativeStartupDone()
	{
		return IsEntered;
	}

	internal static void ResetUnloadHandlerCount()
	{
		UnloadHandlerCount = 0;
	}

	internal static void ResetUnloadHandlerFlag()
	{
		UnloadHandlerFlag = 0;
	}

	internal static void ResetUnloadPending()
	{
		IsUnloadPending = false;
	}

	internal static void ResetUnloadProgress()
	{
		UnloadProgress = Progress.State.NotStarted;
	}

	internal static void ResetInitProgress()
	{
		InitProgress = Progress.State.NotStarted;
	}

	internal static void ResetExitProgress()
	{
		ExitProgress = Progress.State.NotStarted;
	}

	internal static void ResetLoadProgress()
	{
		LoadProgress = Progress.State.NotStarted;
	}

	[SecuritySafeCritical]
	internal unsafe static void LanguageSupportInitAppDomain(LanguageSupport* c)
	{
		// Stores the stage message first, so a failure during default-domain setup reports this
		// text.
		ManagedHandleSetTarget((LanguageSupportHandleCell*)c, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultAppDomain();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void LanguageSupportRegisterUnload(LanguageSupport* c)
	{
		ManagedHandleSetTarget((LanguageSupportHandleCell*)c, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUninitializer(ModuleUnloadHandler);
	}

	[SecurityCritical]
	internal static void AppExitCallbackInvoke()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Clears the per-process flag unconditionally, but runs _cexit and resets the native startup
	/// state only when native initialization was started from the static constructor; it always
	/// returns 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int ModuleExitHandler(void* cookie)
	{
		_exit_callback();
		IsPerProcessInitialized = false;
		if (IsNativeInitializedFromCctor)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			IsNativeInitializedFromCctor = false;
		}
		IsNativeInitialized = false;
		return 0;
	}

	[PrePrepareMethod]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void ModuleUnloadHandler(object source, EventArgs arguments)
	{
		// Runs only when handlers are registered and this caller is the first to swap
		// UnloadHandlerFlag from 0 to 1, so concurrent unload events do the work once. The domain
		// that drops AppDomainCount to zero also uninitializes the default domain, after the exit
		// callbacks have run.
		if (UnloadHandlerCount != 0 && Interlocked.Exchange(ref UnloadHandlerFlag, 1) == 0)
		{
			bool num = Interlocked.Decrement(ref AppDomainCount) == 0;
			AppExitCallbackInvoke();
			if (num)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void LanguageSupportRelease(LanguageSupport* c, Exception innerException)
	{
		try
		{
			// Mirrors the unload path; any exception here is wrapped together with the original
			// load failure.
			bool flag = Interlocked.Decrement(ref AppDomainCount) == 0;
			AppExitCallbackInvoke();
			if (flag)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadError(innerException, nestedException);
		}
	}

	[SecurityCritical]
	internal unsafe static LanguageSupport* LanguageSupportInit(LanguageSupport* c)
	{
		// Allocates the GCHandle that later holds the stage message reported on load failure.
		ManagedHandleAlloc((LanguageSupportHandleCell*)c);
		return c;
	}

	[SecurityCritical]
	internal unsafe static void LanguageSupportDestroy(LanguageSupport* c)
	{
		ManagedHandleFree((LanguageSupportHandleCell*)c);
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void LanguageSupportLoad(LanguageSupport* c)
	{
		// Records whether AppDomainCount was raised, so the catch block undoes the increment only
		// if it actually happened.
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Each stage overwrites the message in the cell, so the text thrown below names the
			// stage whose message was stored last.
			ManagedHandleSetTarget((LanguageSupportHandleCell*)c, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Performed in the finally block of an empty try inside a constrained region, so
				// the increment and the flag update are not separated by an asynchronous
				// interruption.
				Interlocked.Increment(ref AppDomainCount);
				flag = true;
			}
			InitializeModule(c);
		}
		catch (Exception innerException)
		{
			if (flag)
			{
				LanguageSupportRelease(c, innerException);
			}
			// Reads the current message from the cell, so it must run before
			// LanguageSupportDestroy frees the handle.
			ThrowModuleLoadError(ManagedHandleGetTarget((LanguageSupportHandleCell*)c), innerException);
		}
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static LanguageSupportHandleCell* ManagedHandleAlloc(LanguageSupportHandleCell* c)
	{
		*(long*)c = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
		return (LanguageSupportHandleCell*)c;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void ManagedHandleFree(LanguageSupportHandleCell* c)
	{
		GCHandle gCHandle = (GCHandle)(nint)new IntPtr(*(long*)c);
		gCHandle.Free();
		*(long*)c = 0L;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static LanguageSupportHandleCell* ManagedHandleSetTarget(LanguageSupportHandleCell* c, string message)
	{
		GCHandle gCHandle = (GCHandle)(nint)new IntPtr(*(long*)c);
		gCHandle.Target = message;
		return (LanguageSupportHandleCell*)c;
	}

	[SecuritySafeCritical]
	internal unsafe static string ManagedHandleGetTarget(LanguageSupportHandleCell* c)
	{
		GCHandle gCHandle = (GCHandle)(nint)new IntPtr(*(long*)c);
		// The cast assumes the target was set by ManagedHandleSetTarget; it yields null while the
		// target is still the null set at allocation.
		return (string)gCHandle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ValueType ManagedHandleValueGet()
	{
		if (ManagedHandleSlot != null)
		{
			// Returns the handle boxed as a value type, or null when the slot is empty.
			return (ValueType)GCHandle.FromIntPtr(new IntPtr(ManagedHandleSlot));
		}
		return null;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void ManagedHandleValueSet(object value)
	{
		// Clears the slot before ManagedHandleStore records the new value.
		ManagedHandleSlot = null;
		ManagedHandleStore(value);
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static bool HasManagedHandle()
	{
		return ((GetLockObject() != null) ? true : false) != false;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void IncrementStartupDepth()
	{
		// When no lock object exists, one is created and the depth restarts from 0; for example,
		// two nested calls leave the depth at 2.
		if (!HasManagedHandle())
		{
			ManagedHandleValueSet(new object());
			StartupDepth = 0;
		}
		StartupDepth++;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void DecrementStartupDepth()
	{
		// The lock object is released only when the depth returns to zero, so two increments need
		// two decrements.
		StartupDepth--;
		if (StartupDepth == 0)
		{
			ReleaseLockObject();
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterManagedLock()
	{
		// Requires that a lock object exists; the Try variants below check for it first.
		Monitor.Enter(GetLockObject());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitManagedLock()
	{
		Monitor.Exit(GetLockObject());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static bool TryEnterManagedLock()
	{
		bool result = false;
		// Returns false without locking when no lock object exists, so the caller must exit only
		// if this returned true.
		if (HasManagedHandle())
		{
			EnterManagedLock();
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static bool TryExitManagedLock()
	{
		bool result = false;
		if (HasManagedHandle())
		{
			ExitManagedLock();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static bool InitStartupDepthCheck()
	{
		// Raises the depth, creating the lock object if needed, and then reports whether a lock
		// object is present.
		IncrementStartupDepth();
		return HasManagedHandle();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseStartupDepth()
	{
		DecrementStartupDepth();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		if (InitStartupDepthCheck())
		{
			// Allocates 256 bytes, room for 32 entries of 8 bytes each, and stores the start
			// pointer encoded; the end pointer equal to the start marks an empty list.
			__onexitbegin_m = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32uL;
			// Returns 1 when the list was set up and 0 when no lock object was available.
			return 1;
		}
		return 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		// Uses the same layout as _initatexit_m, but for the app-domain exit list.
		if (InitStartupDepthCheck())
		{
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetCurrentModuleHandle()
	{
		// Uses the module that defines ThisModule, which is the module containing this code.
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		// Treats the pointer's value as a metadata token, truncated to int, resolves it to a
		// method in this module and returns that method's native entry point.
		return (delegate*<void*>)GetCurrentModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer().ToPointer();
	}
}
