/*
 * Binds managed code to native point cloud, normal, search, registration and triangulation
 * routines through extern declarations, and supplies the small pointer helpers those routines
 * need. Most helpers treat a native object as a block whose first 8-byte word holds a pointer:
 * they read, move, swap, zero or free that word, or test it against zero to report whether
 * something is present. Fixed-shape matrix helpers return constant row and column counts and copy
 * coefficients through the CopyCoefficient externs. The last part runs module startup and
 * shutdown: Initialize increments the shared counter fet before calling gxe and unwinds through
 * Cleanup on failure, and OnDomainUnload runs the exit callbacks once. A reference-counted lock
 * and two exit lists, each held as an encoded 256-byte buffer, are set up by the _initatexit
 * methods.
 */
using d;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using boost;
using boost.detail;
using Eigen;
using Eigen.@internal;
using msclr.interop.details;
using pcl;
using pcl.detail;
using pcl.registration;
using pcl.search;
using std;

internal partial class Module1
{
	/// <summary>
	/// Progress marker for one startup stage; ResetVtablesProgress returns it to Uninitialized.
	/// FixedAddressValueType keeps the static at one address for its whole lifetime, so a pointer
	/// taken to it stays valid.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State vtablesProgress;

	/// <summary>
	/// Starts false, and ResetDefaultDomain sets it back to false; like the other fixed-address
	/// statics here, its address does not move.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isDefaultDomain = false;

	/// <summary>
	/// Progress marker for the per-process stage; ResetPerProcessProgress returns it to
	/// Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State perProcessProgress;

	/// <summary>
	/// Progress marker for the native stage; ResetNativeProgress returns it to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State nativeProgress;

	/// <summary>
	/// Holds 0 until OnDomainUnload swaps in 1 with Interlocked.Exchange; only the caller that sees
	/// the old 0 runs the exit callbacks, so repeated or concurrent unload events run them once.
	/// ResetUninitializeStarted puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int uninitializeStarted;

	/// <summary>
	/// While this is 0, OnDomainUnload returns without doing anything; ResetInitializedFlag clears
	/// it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int initializedFlag;

	/// <summary>
	/// Progress marker for the per-appdomain stage; ResetPerAppDomainProgress returns it to
	/// Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State perAppDomainProgress;

	/// <summary>
	/// Slot capacity of the app-domain exit list. _initatexit_app_domain sets it to 32 for a
	/// 256-byte buffer, which gives 256 / 32 = 8 bytes per slot, the width of one function pointer
	/// as read through the 8-byte long casts used throughout this class.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit list, kept only in EncodePointer form; it has to pass through
	/// DecodePointer before anything is read or written through it.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Set equal to the begin pointer when the list is created, so at that point begin == end marks
	/// an empty list; it is stored encoded like the begin pointer.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Counts InitializeLock calls not yet matched by ReleaseLock. AddLockReference resets it to 0
	/// whenever it creates a fresh lock object, and RemoveLockReference calls gxw when it falls to
	/// 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockReferenceCount;

	/// <summary>
	/// Raw value of a GCHandle for the lock. GetLockHandle rebuilds the handle from it and returns
	/// null while it is null; SetLockObject clears it before handing the new object to gxu.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Windows API that reverses EncodePointer. Any pointer stored encoded, such as the exit-list
	/// buffers, is only a usable address after it has been passed through this.
	/// </summary>
	[DllImport("KERNEL32.dll")]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	public unsafe static extern void* DecodePointer(void* Ptr);

	/// <summary>
	/// Windows API that transforms a pointer with a per-process secret so the stored value is not
	/// the raw address. _initatexit_m and _initatexit_app_domain keep their buffer pointers only in
	/// this encoded form.
	/// </summary>
	[DllImport("KERNEL32.dll")]
	[PreserveSig]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	public unsafe static extern void* EncodePointer(void* Ptr);

	/// <summary>
	/// MethodImplOptions.Unmanaged marks this as a native method body in the same module rather
	/// than a DllImport, so the call goes straight into native code; the externs down to
	/// MaxAllocationSize and the later non-DllImport ones follow the same pattern.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyIndicesPointer(cr* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyBoostHolder(cy* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyDynamicMatrixA(cz* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyDoubleStorage(db* self);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyDynamicMatrixB(da* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyFloatStorage(dc* self);

	/// <summary>
	/// Appends one point built from six floats, three position and three normal components, passed
	/// by value; only the cloud itself is passed by pointer.
	/// </summary>
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AddPointNormal(dd* cloud, float x, float y, float z, float normalX, float normalY, float normalZ);

	/// <summary>
	/// Constructs at the storage self points to and returns a pointer of the same type; callers
	/// pair it with DestroyIntVector.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern dj* ConstructIntVector(dj* self);

	/// <summary>
	/// Runs teardown on the object at self without releasing the memory itself: DeleteIntVector and
	/// DeleteIntVectorWithFlags call delete as a separate later step.
	/// </summary>
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyIntVector(dj* self);

	/// <summary>
	/// The count is an unsigned 64-bit value; the C# readers of this vector narrow sizes back to
	/// int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ResizeIntVector(dj* self, ulong count);

	/// <summary>
	/// Takes the value by address, so the int must stay alive and unchanged until the call returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void PushBackInt(dj* self, int* value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyPointCloudXYZ(ds* self);

	/// <summary>
	/// Returns an unsigned 64-bit point count; GetPointXYZAt does no check here, so callers must
	/// keep index below this size.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern ulong GetPointCloudXYZSize(ds* self);

	/// <summary>
	/// Returns a pointer into the cloud's own element, not a copy; writes through it change the
	/// cloud.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern PointXYZ* GetPointXYZAt(ds* self, ulong index);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyNormalCloud(dt* self);

	/// <summary>
	/// Unsigned 64-bit count of normals; GetNormalAt indices must stay below it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong GetNormalCloudSize(dt* self);

	/// <summary>
	/// Returns the address of the stored normal at index, so the pointer is only meaningful while
	/// the cloud keeps that element.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Normal* GetNormalAt(dt* self, ulong index);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyPointNormalCloud(dd* self);

	/// <summary>
	/// Unsigned 64-bit count; GetPointNormalAt indices must stay below it.
	/// </summary>
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong GetPointNormalCloudSize(dd* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern PointNormal* GetPointNormalAt(dd* self, ulong index);

	/// <summary>
	/// The point is passed by address and read during the call.
	/// </summary>
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void PushBackPointNormal(dd* self, PointNormal* point);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern dw* AssignStdValue(dw* self, dw* other);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ds* ConstructPointCloudXYZ(ds* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void PushBackPointXYZ(ds* self, PointXYZ* point);

	/// <summary>
	/// Returns raw memory of the requested size; ulong lets the size exceed what an int could hold.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocatePointXYZArray(ulong size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreePointXYZArrayA(void* pointer);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreePointXYZArrayB(void* pointer);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern dt* ConstructNormalCloud(dt* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void PushBackNormal(dt* self, Normal* normal);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateNormalArray(ulong size);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeNormalArrayA(void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void FreeNormalArrayB(void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern dd* ConstructPointNormalCloud(dd* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocatePointNormalArray(ulong size);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void FreePointNormalArrayA(void* pointer);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreePointNormalArrayB(void* pointer);

	/// <summary>
	/// ConstructFirstPointNormal calls this on the address held in a point-normal array holder,
	/// constructing the first element where it already lies.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern PointNormal* ConstructPointNormal(PointNormal* self);

	/// <summary>
	/// result is storage supplied by the caller for the output; HasXYZCloud and IsXYZCloudMissing
	/// test the first word of such storage.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern es* ExtractXYZCloud(bt* source, es* result);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern et* ExtractNormalCloud(bu* source, et* result);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern eu* ExtractPointNormalCloud(bv* source, eu* result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AddPointXYZ(ds* cloud, float x, float y, float z);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AddNormal(dt* cloud, float normalX, float normalY, float normalZ);

	/// <summary>
	/// Takes the position cloud and the normal cloud as separate inputs and writes the combined
	/// cloud into result, which the caller provides.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void ConcatenateFields(ds* points, dt* normals, dd* result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyIntVectorRange(dj** first, dj** last);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AssignMatrix4(hb* self, fq* other, false_type* tag);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AssignPacketA(ahv* self, long index, hw* source);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void AssignPacketB(ahx* self, long index, hz* source);

	/// <summary>
	/// Returns the address of one of its two arguments rather than a value, so the result is only
	/// valid as long as both longs are.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long* MaxIndex(long* first, long* second);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CopyCoefficientA(jj* kernel, long row, long col, qi* other);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void CopyCoefficientB(fr* kernel, long row, long col, io* other);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void CopyCoefficientC(jj* kernel, long row, long col, ja* other);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CopyCoefficientD(jk* kernel, long row, long col, lw* other);

	/// <summary>
	/// __m128d holds two doubles, so one call writes 16 bytes starting at to; StoreDoublePacket
	/// computes that address.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void StorePacketDouble(double* to, __m128d* from);

	/// <summary>
	/// __m128 holds four floats, so one call writes 16 bytes starting at to; StoreFloatPacket
	/// computes that address.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void StorePacketFloat(float* to, __m128* from);

	/// <summary>
	/// Shared limit behind GetPointXYZMaxSize, GetNormalMaxSize, GetPointNormalMaxSize and
	/// GetCorrespondenceMaxSize, which all return it regardless of element type.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong MaxAllocationSize();

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyStdValue(dw* self);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void* malloc(ulong p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bad_alloc* ConstructBadAlloc(bad_alloc* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cn* AssignString(cn* self, cn* other);

	/// <summary>
	/// C free; it ignores a null pointer, which the helpers that read a stored word and free it
	/// without a zero test rely on for empty holders.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void free(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(ulong p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern int __CxxQueryExceptionSize();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxDetectRethrow(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(ulong p0, void* p1);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern _Iostream_error_category* ConstructIostreamCategory(_Iostream_error_category* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyIostreamCategory(_Iostream_error_category* self);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void hap(void* pointer);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void haq(std.exception* self);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.exception* har(std.exception* self, std.exception* other);

	/// <summary>
	/// Native C++ throw primitive: p0 is the exception object and p1 describes its type for the
	/// catch matching in native code.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	/// <summary>
	/// Releases memory for objects whose teardown has already run; DeleteIntVector, the *WithFlags
	/// helpers and DeletePointFieldWithFlags call it only after their Destroy step.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyUIntVector(bob* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bok* ConstructBoostObjectA(bok* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bol* ConstructBoostObjectB(bol* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bom* ConstructBoostObjectC(bom* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bon* ConstructBoostObjectD(bon* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern boo* ConstructBoostObjectE(boo* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bop* ConstructBoostObjectF(bop* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern boq* ConstructBoostObjectG(boq* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bor* ConstructBoostObjectH(bor* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern bos* ConstructBoostObjectI(bos* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bou* ConstructPclEstimator(bou* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyPclEstimator(bou* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateEstimator(ulong size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeEstimator(void* pointer);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyNormalEstimation(bmc* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyPclBaseXYZ(bt* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroySearcher(bov* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void FreeSearcher(void* pointer);

	/// <summary>
	/// Installs the searcher held at searcher into the estimator at self; GetSearchMethod writes
	/// the current one into caller-provided result.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetSearchMethod(bmc* self, bmd* searcher);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern bmd* GetSearchMethod(bmc* self, bmd* result);

	/// <summary>
	/// Sets the neighbour count as an int; GetKSearch reads it back.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void SetKSearch(bmc* self, int count);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetKSearch(bmc* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void FreeMemoryA(void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void FreeMemoryB(void* pointer);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeMemoryC(void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void FreeMemoryD(void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroySharedCountHolder(bqi* self);

	/// <summary>
	/// Writes the computed normals into output, which the caller supplies and owns.
	/// </summary>
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void ComputeNormals(bmc* self, dt* output);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyXYZCloudRange(ds** first, ds** last);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroySearcherRange(bov** first, bov** last);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroySearchTreeXYZ(bsk* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeMemoryE(void* pointer);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void FreeMemoryF(void* pointer);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyIntVectorRangeB(dj** first, dj** last);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void CopyCoefficientE(bzv* kernel, long row, long col, bvs* other);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern bry* AssignStdPair(bry* self, bry* other);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyStdList(dk* self);

	/// <summary>
	/// Unsigned 64-bit count of correspondences; GetCorrespondenceAt indices must stay below it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong GetCorrespondenceCount(cda* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cda* ConstructCorrespondences(cda* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyCorrespondences(cda* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern Correspondence* GetCorrespondenceAt(cda* self, ulong index);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyRegistrationA(ccl* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern es* GetRegistrationAInputSource(ccl* self, es* result);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void SetRegistrationAIndices(ccl* self, cr* indices);

	/// <summary>
	/// The bool is marshalled as one byte (UnmanagedType.U1) to match a one-byte native boolean
	/// rather than the four-byte default.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void SetRegistrationASearchTarget(ccl* self, ccr* tree, [MarshalAs(UnmanagedType.U1)] bool flag);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetRegistrationASearchSource(ccl* self, ccr* tree, [MarshalAs(UnmanagedType.U1)] bool flag);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateRegistration(ulong size);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyRegistrationB(ccm* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern eu* GetRegistrationBInputSource(ccm* self, eu* result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetRegistrationBIndices(ccm* self, cr* indices);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void SetRegistrationBSearchTarget(ccm* self, cct* tree, [MarshalAs(UnmanagedType.U1)] bool flag);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetRegistrationBSearchSource(ccm* self, cct* tree, [MarshalAs(UnmanagedType.U1)] bool flag);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyPclBasePointNormal(bv* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateObject(ulong size);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeObject(void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern cdd* ConstructEstimationA(cdd* self);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyEstimationA(cdd* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cdf* ConstructEstimationB(cdf* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyEstimationB(cdf* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern ccn* ConstructRejectorA(ccn* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyRejectorA(ccn* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetRejectorANormals(ccn* self, et* normals);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern et* GetRejectorANormals(ccn* self, et* result);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteRejectorA(ccn* self, uint flags);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cco* ConstructRejectorB(cco* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyRejectorB(cco* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetRejectorBNormals(cco* self, eu* normals);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern eu* GetRejectorBNormals(cco* self, eu* result);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DeleteRejectorB(cco* self, uint flags);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern ccp* ConstructRejectorC(ccp* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyRejectorC(ccp* self);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void SetRejectorCNormals(ccp* self, et* normals);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern et* GetRejectorCNormals(ccp* self, et* result);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DeleteRejectorC(ccp* self, uint flags);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern ccq* ConstructRejectorD(ccq* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyRejectorD(ccq* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void SetRejectorDNormals(ccq* self, eu* normals);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern eu* GetRejectorDNormals(ccq* self, eu* result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteRejectorD(ccq* self, uint flags);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern dk* AssignStdList(dk* self, dk* other);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void FreeMemoryG(void* pointer);

	/// <summary>
	/// The result is marshalled as one byte; text is a pointer to narrow characters compared
	/// against the string at self.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool StringEquals(cn* self, sbyte* text);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void SetRegistrationAInputSource(ccl* self, es* cloud);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void SetRegistrationBInputSource(ccm* self, eu* cloud);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroySearchTreeRangeA(bsl** first, bsl** last);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyPointNormalCloudRange(dd** first, dd** last);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroySearchTreeRangeB(cdb** first, cdb** last);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyNormalCloudRange(dt** first, dt** last);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bv* hdw(bv* self, bv* other);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bt* hdx(bt* self, bt* other);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cn* ConstructString(cn* self, cn* other);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyString(cn* self);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cn* ConstructString(cn* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern dm* ConstructFloatVector(dm* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyFloatVector(dm* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong GetFloatVectorSize(dm* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern float* GetFloatAt(dm* self, ulong index);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern ulong GetIntVectorSize(dj* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int* GetIntAt(dj* self, ulong index);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroySearchTreeRangeC(cdc** first, cdc** last);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cdb* heh(cdb* self, [MarshalAs(UnmanagedType.U1)] bool flag);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern bsl* hei(bsl* self, [MarshalAs(UnmanagedType.U1)] bool flag);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern locale.id* hej(locale.id* self, ulong value);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern _Generic_error_category* ConstructGenericCategory(_Generic_error_category* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyGenericCategory(_Generic_error_category* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern _System_error_category* ConstructSystemCategory(_System_error_category* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroySystemCategory(_System_error_category* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyBoostException(boost.exception* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyCloneBase(boost.exception_detail.clone_base* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern _Ignore* ConstructIgnore(_Ignore* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyCloneImpl(boost.exception_detail.clo* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern boost.exception_detail.clo* CopyCloneImpl(boost.exception_detail.clo* self, boost.exception_detail.clo* other);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyExceptionDetailA(boost.exception_detail.cqa* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyExceptionDetailB(boost.exception_detail.cpz* self);

	/// <summary>
	/// Windows API converting UTF-16 text to a multi-byte code page; called with multiByteCount 0
	/// it returns the number of bytes needed, which lets a caller size a buffer before a second
	/// converting call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int WideCharToMultiByte(uint codePage, uint flags, char* wideChars, int wideCharCount, sbyte* multiBytes, int multiByteCount, sbyte* defaultChar, int* usedDefaultChar);

	/// <summary>
	/// InitializeCharBuffer stores the address returned here in the first word of its holder.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateCharBuffer(ulong size);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern dj* CopyIntVector(dj* self, dj* other);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern int* GetIntReferenceAt(dj* self, ulong index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint* GetUIntAt(bob* self, ulong index);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern csb* ConstructPolygonVector(csb* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyPolygonVector(csb* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern ulong GetPolygonCount(csb* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern Vertices* GetPolygonAt(csb* self, ulong index);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern crw* ConstructTriangulation(crw* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void SetTriangulationParameterA(crw* self, double value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double GetTriangulationParameterA(crw* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetNeighborLimit(crw* self, int value);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int GetNeighborLimit(crw* self);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void SetTriangulationParameterB(crw* self, double value);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern double GetTriangulationParameterB(crw* self);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetTriangulationParameterC(crw* self, double value);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern double GetTriangulationParameterC(crw* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetTriangulationParameterD(crw* self, double value);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern double GetTriangulationParameterD(crw* self);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void SetTriangulationParameterE(crw* self, double value);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern double GetTriangulationParameterE(crw* self);

	/// <summary>
	/// The flag is passed as a single byte through UnmanagedType.U1, and GetConsistencyFlag reads
	/// it back the same way.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetConsistencyFlag(crw* self, [MarshalAs(UnmanagedType.U1)] bool value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool GetConsistencyFlag(crw* self);

	/// <summary>
	/// Fills result, which the caller supplies, and returns a pointer of that type.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern dj* GetPointStateList(crw* self, dj* result);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroyPolygonMesh(csf* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyOctreeWrapper(csg* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetOctreePointer(csg* self, ccs* octree);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern ccs* GetOctreePointer(csg* self, ccs* result);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyOctree(cdc* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyStdObjectA(cst* self);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DestroyStdObjectB(csu* self);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void DestroySearchObject(ctv* self);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeMemoryH(void* pointer);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeMemoryI(void* pointer);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void* _getFiberPtrId();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _amsg_exit(int p0);

	/// <summary>
	/// C runtime routine that sets up the stack buffer-overrun check value before protected native
	/// code runs.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void __security_init_cookie();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	/// <summary>
	/// C runtime cleanup that runs exit-time processing without ending the process;
	/// DomainExitCallback calls it once per startup, guarded by ffb.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void terminate();

	/// <summary>
	/// Reads the first 8-byte word of the holder at self and reinterprets it as the vector pointer;
	/// a zero word comes back as null, and nothing is checked.
	/// </summary>
	internal unsafe static dj* GetIndicesVector(cr* self)
	{
		return (dj*)*(long*)self;
	}

	/// <summary>
	/// Frees the buffer whose address sits in the first word; C free does nothing for null, so an
	/// empty storage object passes through.
	/// </summary>
	internal unsafe static void FreeFloatStorage(dn* self)
	{
		free((void*)*(long*)self);
	}

	/// <summary>
	/// Same as FreeFloatStorage but for the double storage: the first word is the buffer address
	/// passed to free.
	/// </summary>
	internal unsafe static void FreeDoubleStorage(dp* self)
	{
		free((void*)*(long*)self);
	}

	internal unsafe static void DeletePointXYZArray(bl* self)
	{
		// The stored word is read as unsigned so it can be tested against zero before it is used
		// as an address.
		ulong num;
		num = (ulong)*(long*)self;
		// A zero word means the holder owns nothing, for example after its pointer was moved out,
		// so free is skipped.
		if (num != 0)
		{
			free((void*)num);
		}
	}

	internal unsafe static void DeleteNormalArray(bm* self)
	{
		ulong num;
		num = (ulong)*(long*)self;
		if (num != 0)
		{
			free((void*)num);
		}
	}

	/// <summary>
	/// Moves ownership between two holders: the source word is copied, then zeroed, then stored in
	/// self. Example: self holds 0 and _Right holds P; afterwards self holds P and _Right holds 0,
	/// so only a DeletePointNormalArray on self frees P.
	/// </summary>
	internal unsafe static bn* AssignPointNormalArray(bn* self, bn* _Right)
	{
		long pointer = *(long*)_Right;
		*(long*)_Right = 0L;
		*(long*)self = pointer;
		return self;
	}

	/// <summary>
	/// Frees the array only when the stored word is non-zero, matching the zero left behind by
	/// AssignPointNormalArray and ReleasePointNormalArray.
	/// </summary>
	internal unsafe static void DeletePointNormalArray(bn* self)
	{
		ulong num;
		num = (ulong)*(long*)self;
		if (num != 0)
		{
			free((void*)num);
		}
	}

	/// <summary>
	/// Constructs a point-normal in place at the address stored in the holder, i.e. at the array's
	/// first element.
	/// </summary>
	internal unsafe static PointNormal* ConstructFirstPointNormal(bn* self)
	{
		return ConstructPointNormal((PointNormal*)*(long*)self);
	}

	/// <summary>
	/// The holder's first word is the cloud address; this and the Const variant return the same
	/// value.
	/// </summary>
	internal unsafe static ds* GetXYZCloud(bo* self)
	{
		return (ds*)*(long*)self;
	}

	internal unsafe static ds* GetXYZCloudConst(bo* self)
	{
		return (ds*)*(long*)self;
	}

	/// <summary>
	/// Reads the first word as the normal cloud address; GetNormalCloudConst is identical.
	/// </summary>
	internal unsafe static dt* GetNormalCloud(bp* self)
	{
		return (dt*)*(long*)self;
	}

	internal unsafe static dt* GetNormalCloudConst(bp* self)
	{
		return (dt*)*(long*)self;
	}

	/// <summary>
	/// Reads the first word as the point-normal cloud address; GetPointNormalCloudConst is
	/// identical.
	/// </summary>
	internal unsafe static dd* GetPointNormalCloud(bq* self)
	{
		return (dd*)*(long*)self;
	}

	internal unsafe static dd* GetPointNormalCloudConst(bq* self)
	{
		return (dd*)*(long*)self;
	}

	/// <summary>
	/// Pure pointer reinterpretation with no offset, so the base view starts at the same address as
	/// the object.
	/// </summary>
	internal unsafe static cs* ToMatrixBase(ez* self)
	{
		return (cs*)self;
	}

	/// <summary>
	/// Returns 1 for any storage, so this storage is always one column wide and its length equals
	/// its row count.
	/// </summary>
	internal unsafe static long GetFloatStorageCols(dc* self)
	{
		return 1L;
	}

	internal static void CheckFloatStorage()
	{
	}

	internal unsafe static long GetDoubleStorageCols(db* self)
	{
		return 1L;
	}

	internal static void CheckDoubleStorage()
	{
	}

	/// <summary>
	/// Returns the stored array address without changing ownership, unlike ReleasePointNormalArray
	/// which also clears the word.
	/// </summary>
	internal unsafe static PointXYZ* GetPointXYZArray(bl* self)
	{
		return (PointXYZ*)*(long*)self;
	}

	/// <summary>
	/// The deleter argument is not used; the buffer is released with free alone.
	/// </summary>
	internal unsafe static void DeletePointXYZBuffer(fs* deleter, PointXYZ* _Ptr)
	{
		free(_Ptr);
	}

	/// <summary>
	/// The deleter lives at the start of the holder, so a plain cast gives its address.
	/// </summary>
	internal unsafe static fs* GetPointXYZDeleter(ft* self)
	{
		return (fs*)self;
	}

	internal unsafe static Normal* GetNormalArray(bm* self)
	{
		return (Normal*)*(long*)self;
	}

	internal unsafe static void DeleteNormalBuffer(fu* deleter, Normal* _Ptr)
	{
		free(_Ptr);
	}

	internal unsafe static fu* GetNormalDeleter(fv* self)
	{
		return (fu*)self;
	}

	internal unsafe static PointNormal* GetPointNormalArray(bn* self)
	{
		return (PointNormal*)*(long*)self;
	}

	/// <summary>
	/// Hands the pointer to the caller and zeroes the holder, so a later DeletePointNormalArray on
	/// the holder frees nothing and the caller becomes responsible for the memory.
	/// </summary>
	internal unsafe static PointNormal* ReleasePointNormalArray(bn* self)
	{
		PointNormal* result = (PointNormal*)*(long*)self;
		*(long*)self = 0L;
		return result;
	}

	internal unsafe static void DeletePointNormalBuffer(bw* deleter, PointNormal* _Ptr)
	{
		free(_Ptr);
	}

	/// <summary>
	/// Stores the pointer in the first word; the deleter passed by value is not stored anywhere.
	/// </summary>
	internal unsafe static fw* InitializePointNormalHolder(fw* self, PointNormal* _Ptr, bw _Dt)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	internal unsafe static bw* GetPointNormalDeleter(fw* self)
	{
		return (bw*)self;
	}

	/// <summary>
	/// True when the first word is non-zero, i.e. the handle refers to a cloud; IsXYZCloudMissing
	/// is its exact opposite.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasXYZCloud(es* self)
	{
		return *(long*)self != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasNormalCloud(et* self)
	{
		return *(long*)self != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasPointNormalCloud(eu* self)
	{
		return *(long*)self != 0;
	}

	internal unsafe static void DestroyAllocatorA(gd* allocator)
	{
	}

	/// <summary>
	/// Returns its argument unchanged; every Derived overload in this class does the same for its
	/// own pointer type, so such calls change only the static type.
	/// </summary>
	internal unsafe static gl* Derived(gl* self)
	{
		return self;
	}

	/// <summary>
	/// The coefficients are stored inline at offset 0 of the object, unlike GetFloatStorageData,
	/// which reads a separate buffer address from the first word.
	/// </summary>
	internal unsafe static float* GetVectorData(gn* self)
	{
		return (float*)self;
	}

	internal static void CheckMatrixA()
	{
	}

	internal unsafe static fq* ToMatrix4Base(hc* self)
	{
		return (fq*)self;
	}

	internal unsafe static hd* Derived(hd* self)
	{
		return self;
	}

	/// <summary>
	/// A stride of 1 means consecutive coefficients are adjacent in memory.
	/// </summary>
	internal static long InnerStrideOfMap()
	{
		return 1L;
	}

	internal unsafe static he* Derived(he* self)
	{
		return self;
	}

	internal static long InnerStrideOfBlock()
	{
		return 1L;
	}

	internal unsafe static void DestroyPointNormalAllocator(hf* allocator)
	{
	}

	internal unsafe static void DestroyAllocatorC(hj* allocator)
	{
	}

	internal unsafe static void DestroyAllocatorD(hm* allocator)
	{
	}

	internal unsafe static hr* Derived(hr* self)
	{
		return self;
	}

	internal unsafe static hs* Derived(hs* self)
	{
		return self;
	}

	internal unsafe static hu* Derived(hu* self)
	{
		return self;
	}

	/// <summary>
	/// Together with ColsOfMatrix4 this fixes a 4 by 4 shape: 16 floats, with coefficient i at byte
	/// offset 4 * i from GetMatrix4Data.
	/// </summary>
	internal static long RowsOfMatrix4()
	{
		return 4L;
	}

	internal static long ColsOfMatrix4()
	{
		return 4L;
	}

	/// <summary>
	/// Data starts at offset 0 of the matrix object itself.
	/// </summary>
	internal unsafe static float* GetMatrix4Data(hv* self)
	{
		return (float*)self;
	}

	internal unsafe static hw* Derived(hw* self)
	{
		return self;
	}

	internal unsafe static hz* Derived(hz* self)
	{
		return self;
	}

	internal unsafe static ic* Derived(ic* self)
	{
		return self;
	}

	internal unsafe static void DestroyPointXYZAllocator(ic* allocator)
	{
	}

	internal unsafe static ii* Derived(ii* self)
	{
		return self;
	}

	internal unsafe static void DestroyNormalAllocator(ii* allocator)
	{
	}

	internal unsafe static hf* Derived(hf* self)
	{
		return self;
	}

	internal unsafe static io* Derived(io* self)
	{
		return self;
	}

	internal unsafe static ip* Derived(ip* self)
	{
		return self;
	}

	/// <summary>
	/// Both allocator and count are ignored: free releases the whole block from its address alone,
	/// so the count need not match anything.
	/// </summary>
	internal unsafe static void DeallocatePointXYZ(ic* allocator, PointXYZ* p, ulong count)
	{
		free(p);
	}

	/// <summary>
	/// Ignores allocator and count and frees the block by address, like DeallocatePointXYZ.
	/// </summary>
	internal unsafe static void DeallocateNormal(ii* allocator, Normal* p, ulong count)
	{
		free(p);
	}

	/// <summary>
	/// Ignores allocator and count and frees the block by address.
	/// </summary>
	internal unsafe static void DeallocatePointNormal(hf* allocator, PointNormal* p, ulong count)
	{
		free(p);
	}

	internal unsafe static float* GetVector4Data(iv* self)
	{
		return (float*)self;
	}

	internal unsafe static ix* Derived(ix* self)
	{
		return self;
	}

	internal unsafe static ja* Derived(ja* self)
	{
		return self;
	}

	internal unsafe static jd* Derived(jd* self)
	{
		return self;
	}

	internal unsafe static int* AddressOfInt(int* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// size is not used; free releases the block from its address alone.
	/// </summary>
	internal unsafe static void FreeAlignedFloat(float* ptr, ulong size)
	{
		free(ptr);
	}

	internal unsafe static void FreeAlignedDouble(double* ptr, ulong size)
	{
		free(ptr);
	}

	/// <summary>
	/// Returns the pointer it is given; the Forward*, Move*, AddressOf*, ConstAddressOf* and
	/// Unfancy* helpers all do the same for their own types, so passing through them never copies
	/// or moves the pointee.
	/// </summary>
	internal unsafe static bw* ForwardDeleter(bw* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PointNormal* AddressOfPointNormal(PointNormal* _Val)
	{
		return _Val;
	}

	internal unsafe static PointNormal* ConstAddressOfPointNormal(PointNormal* _Val)
	{
		return _Val;
	}

	internal unsafe static PointXYZ* AddressOfPointXYZ(PointXYZ* _Val)
	{
		return _Val;
	}

	internal unsafe static Normal* AddressOfNormal(Normal* _Val)
	{
		return _Val;
	}

	internal static void CheckMatrixB()
	{
	}

	internal static void CheckMatrixC()
	{
	}

	internal unsafe static void IgnorePointer(void** pointer)
	{
	}

	internal static void CheckMatrixD()
	{
	}

	internal unsafe static cs* ToConstMatrixBase(ez* self)
	{
		return (cs*)self;
	}

	internal unsafe static fq* ToConstMatrix4Base(hc* self)
	{
		return (fq*)self;
	}

	internal unsafe static da* ToArrayBase(ju* self)
	{
		return (da*)self;
	}

	internal unsafe static da* ToConstArrayBase(ju* self)
	{
		return (da*)self;
	}

	internal unsafe static cz* ToDynamicBase(jw* self)
	{
		return (cz*)self;
	}

	internal unsafe static cz* ToConstDynamicBase(jw* self)
	{
		return (cz*)self;
	}

	/// <summary>
	/// Writes the pointer into the first word and returns self; the holder then frees it through
	/// DeletePointXYZArray.
	/// </summary>
	internal unsafe static bl* InitializePointXYZArray(bl* self, PointXYZ* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	internal unsafe static bm* InitializeNormalArray(bm* self, Normal* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	/// <summary>
	/// Stores a raw pointer, unlike the holder-to-holder AssignPointNormalArray overload, which
	/// also clears its source.
	/// </summary>
	internal unsafe static bn* AssignPointNormalArray(bn* self, PointNormal* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	/// <summary>
	/// The allocator argument is ignored; every element type reports the same MaxAllocationSize.
	/// </summary>
	internal unsafe static ulong GetPointXYZMaxSize(ic* allocator)
	{
		return MaxAllocationSize();
	}

	internal unsafe static ulong GetNormalMaxSize(ii* allocator)
	{
		return MaxAllocationSize();
	}

	internal unsafe static ulong GetPointNormalMaxSize(hf* allocator)
	{
		return MaxAllocationSize();
	}

	/// <summary>
	/// With GetVector4Cols this reports a 4 by 1 shape whatever object is passed.
	/// </summary>
	internal unsafe static long GetVector4Rows(jy* self)
	{
		return 4L;
	}

	internal unsafe static long GetVector4Cols(jy* self)
	{
		return 1L;
	}

	/// <summary>
	/// With GetMatrixCols this reports a 3 by 1 shape, a three-element column.
	/// </summary>
	internal unsafe static long GetMatrixRows(ey* self)
	{
		return 3L;
	}

	internal unsafe static long GetMatrixCols(ey* self)
	{
		return 1L;
	}

	/// <summary>
	/// Ignores all size arguments and returns self, so the shape comes only from the fixed
	/// Rows/Cols helpers.
	/// </summary>
	internal unsafe static ey* InitializeMatrixStorage(ey* self, long a_size, long nbRows, long nbCols)
	{
		return self;
	}

	internal unsafe static float* GetConstVectorData(gn* self)
	{
		return (float*)self;
	}

	/// <summary>
	/// Paired with GetVectorXRows, which returns 4, this reports a 4 by 1 shape.
	/// </summary>
	internal unsafe static long GetVectorXCols(iu* self)
	{
		return 1L;
	}

	internal unsafe static cx* ToVectorBase(km* self)
	{
		return (cx*)self;
	}

	/// <summary>
	/// Paired with GetMatrix3Rows, which returns 4, this reports 4 rows and 1 column for kn
	/// objects; go by these numbers rather than the name.
	/// </summary>
	internal unsafe static long GetMatrix3Cols(kn* self)
	{
		return 1L;
	}

	internal static void CheckMatrixE()
	{
	}

	internal unsafe static cw* ToMatrix3Base(ko* self)
	{
		return (cw*)self;
	}

	internal unsafe static long GetArrayCols(ju* self)
	{
		return 1L;
	}

	internal unsafe static long GetDynamicCols(jw* self)
	{
		return 1L;
	}

	/// <summary>
	/// Stores the pointer in the first word and returns self; InitializeNormalHolder and
	/// InitializePointNormalHolder do the same for their types.
	/// </summary>
	internal unsafe static ft* InitializePointXYZHolder(ft* self, PointXYZ* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	internal unsafe static fv* InitializeNormalHolder(fv* self, Normal* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	internal unsafe static fw* InitializePointNormalHolder(fw* self, PointNormal* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	/// <summary>
	/// With GetBlockCols this reports a 4 by 1 block.
	/// </summary>
	internal unsafe static long GetBlockRows(je* self)
	{
		return 4L;
	}

	internal unsafe static long GetBlockCols(je* self)
	{
		return 1L;
	}

	/// <summary>
	/// Ignores its size arguments and returns self.
	/// </summary>
	internal unsafe static gn* InitializeVectorStorage(gn* self, long size, long rows, long cols)
	{
		return self;
	}

	/// <summary>
	/// Fixes a 3 by 1 shape together with ColsOfVector3 and an inner stride of 1.
	/// </summary>
	internal static long RowsOfVector3()
	{
		return 3L;
	}

	internal static long ColsOfVector3()
	{
		return 1L;
	}

	internal static long InnerStrideOfVector3()
	{
		return 1L;
	}

	/// <summary>
	/// Vector4 reports 4 rows, 1 column and 4 coefficients; with outer stride 4 and inner stride 1,
	/// coefficient (r, c) sits at r + 4 * c, so the last element (3, 0) is at offset 3.
	/// </summary>
	internal static long RowsOfVector4()
	{
		return 4L;
	}

	internal static long ColsOfVector4()
	{
		return 1L;
	}

	internal static long SizeOfVector4()
	{
		return 4L;
	}

	internal unsafe static la* Derived(la* self)
	{
		return self;
	}

	internal static long OuterStrideOfVector4()
	{
		return 4L;
	}

	internal static long InnerStrideOfVector4()
	{
		return 1L;
	}

	/// <summary>
	/// The three doubles sit inline at offset 0, so coefficient i is at byte offset 8 * i.
	/// </summary>
	internal unsafe static double* GetVector3dData(lb* self)
	{
		return (double*)self;
	}

	internal unsafe static fs* Derived(fs* self)
	{
		return self;
	}

	internal unsafe static fu* Derived(fu* self)
	{
		return self;
	}

	internal unsafe static bw* Derived(bw* self)
	{
		return self;
	}

	/// <summary>
	/// Copies the single float held by other into self and returns self for chaining.
	/// </summary>
	[SpecialName]
	internal unsafe static kv* AssignFloatFunctor(kv* self, kv* other)
	{
		*(float*)self = *(float*)other;
		return self;
	}

	internal unsafe static lw* Derived(lw* self)
	{
		return self;
	}

	internal unsafe static lz* Derived(lz* self)
	{
		return self;
	}

	internal unsafe static float* GetConstMatrix4Data(hv* self)
	{
		return (float*)self;
	}

	/// <summary>
	/// Reads the buffer address from the first word, so this storage keeps its floats in a separate
	/// allocation; GetConstFloatStorageData returns the same value.
	/// </summary>
	internal unsafe static float* GetFloatStorageData(dn* self)
	{
		return (float*)*(long*)self;
	}

	/// <summary>
	/// Reads the buffer address from the first word; GetConstDoubleStorageData returns the same
	/// value.
	/// </summary>
	internal unsafe static double* GetDoubleStorageData(dp* self)
	{
		return (double*)*(long*)self;
	}

	/// <summary>
	/// Reports a 4 by 4 shape with GetMatrix4Cols, regardless of the object passed.
	/// </summary>
	internal unsafe static long GetMatrix4Rows(hb* self)
	{
		return 4L;
	}

	internal unsafe static long GetMatrix4Cols(hb* self)
	{
		return 4L;
	}

	internal unsafe static float* ForwardFloat(float* _Arg)
	{
		return _Arg;
	}

	internal unsafe static int* ForwardInt(int* _Arg)
	{
		return _Arg;
	}

	internal unsafe static int* MoveInt(int* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void CheckFloatDeallocation(float* ptr, ulong size)
	{
	}

	internal unsafe static void CheckDoubleDeallocation(double* ptr, ulong size)
	{
	}

	internal unsafe static dj** ForwardIntVectorPointer(dj** _Arg)
	{
		return _Arg;
	}

	internal unsafe static PointNormal* ForwardPointNormal(PointNormal* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PointNormal* MovePointNormal(PointNormal* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PointXYZ* ForwardPointXYZ(PointXYZ* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PointXYZ* MovePointXYZ(PointXYZ* _Arg)
	{
		return _Arg;
	}

	internal unsafe static Normal* ForwardNormal(Normal* _Arg)
	{
		return _Arg;
	}

	internal unsafe static Normal* MoveNormal(Normal* _Arg)
	{
		return _Arg;
	}

	internal static void CheckMatrixF()
	{
	}

	internal unsafe static cx* ToConstVectorBase(km* self)
	{
		return (cx*)self;
	}

	internal unsafe static cw* ToConstMatrix3Base(ko* self)
	{
		return (cw*)self;
	}

	/// <summary>
	/// Copies one float from the plain float pointer into the scalar at self.
	/// </summary>
	internal unsafe static qr* AssignFloatScalar(qr* self, float* other)
	{
		*(float*)self = *other;
		return self;
	}

	/// <summary>
	/// Returns 4 for any object; see GetVectorXCols for the single column.
	/// </summary>
	internal unsafe static long GetVectorXRows(iu* self)
	{
		return 4L;
	}

	internal unsafe static long GetMatrix3Rows(kn* self)
	{
		return 4L;
	}

	/// <summary>
	/// Copies the single double held by other into self and returns self.
	/// </summary>
	[SpecialName]
	internal unsafe static uf* AssignDoubleFunctor(uf* self, uf* other)
	{
		*(double*)self = *(double*)other;
		return self;
	}

	internal unsafe static float* GetConstVector4Data(iv* self)
	{
		return (float*)self;
	}

	internal unsafe static double* GetConstVector3dData(lb* self)
	{
		return (double*)self;
	}

	internal unsafe static float* GetConstFloatStorageData(dn* self)
	{
		return (float*)*(long*)self;
	}

	internal unsafe static double* GetConstDoubleStorageData(dp* self)
	{
		return (double*)*(long*)self;
	}

	internal static void CheckMatrixG()
	{
	}

	internal static void CheckMatrixH()
	{
	}

	internal static void CheckMatrixI()
	{
	}

	/// <summary>
	/// Returns self without reading or storing pointer; every InitializeAnyPointer overload in this
	/// class behaves the same.
	/// </summary>
	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, bo* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, ds* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, bp* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, dt* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, bq* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, dd* pointer)
	{
		return self;
	}

	/// <summary>
	/// Makes four CopyCoefficientB calls, all at row 0, for column indices 0, 1, 2 and 3, then
	/// returns self reinterpreted at offset 0; AssignMatrix4FromB, CopyMatrix4,
	/// AssignMatrix4Expression, CopyMatrix4Unrolled and CopyMatrix4Loop issue the same four calls.
	/// </summary>
	internal unsafe static fq* AssignMatrix4FromA(hb* self, io* other)
	{
		CopyCoefficientB((fr*)self, 0L, 0L, other);
		CopyCoefficientB((fr*)self, 0L, 1L, other);
		CopyCoefficientB((fr*)self, 0L, 2L, other);
		CopyCoefficientB((fr*)self, 0L, 3L, other);
		return (fq*)self;
	}

	/// <summary>
	/// A single CopyCoefficientC call at (0, 0) is the whole copy; CopyVector and the other vector
	/// copy helpers issue the same single call.
	/// </summary>
	internal unsafe static cx* AssignVectorFromA(iu* self, ja* other)
	{
		CopyCoefficientC((jj*)self, 0L, 0L, other);
		return (cx*)self;
	}

	/// <summary>
	/// Two CopyCoefficientD calls, at row indices 0 and 2 with column 0; the other Matrix3 copy
	/// helpers use the same pair of indices.
	/// </summary>
	internal unsafe static cw* AssignMatrix3FromA(kn* self, lw* other)
	{
		CopyCoefficientD((jk*)self, 0L, 0L, other);
		CopyCoefficientD((jk*)self, 2L, 0L, other);
		return (cw*)self;
	}

	/// <summary>
	/// Ignores its sizes and returns self; the product shape comes from GetProductRows and
	/// GetProductCols, both 3.
	/// </summary>
	internal unsafe static zj* InitializeProductStorage(zj* self, long a_size, long nbRows, long nbCols)
	{
		return self;
	}

	internal unsafe static tz* ToProductBase(zk* self)
	{
		return (tz*)self;
	}

	internal unsafe static zs* InitializeProductStorageB(zs* self, long a_size, long nbRows, long nbCols)
	{
		return self;
	}

	internal static void CheckMatrixJ()
	{
	}

	internal unsafe static tx* ToProductBaseB(zt* self)
	{
		return (tx*)self;
	}

	/// <summary>
	/// Returns null for any requested type, so a caller asking for a deleter always gets none;
	/// every GetDeleter and GetLocalDeleter in this class returns null.
	/// </summary>
	internal unsafe static void* GetDeleter(abk* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(abk* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(abl* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(abl* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(abm* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(abm* self)
	{
		return null;
	}

	/// <summary>
	/// Same four-call sequence as AssignMatrix4FromA, with both sides typed as fq and cast to the
	/// kernel types.
	/// </summary>
	internal unsafe static fq* CopyMatrix4(fq* dst, fq* other)
	{
		CopyCoefficientB((fr*)dst, 0L, 0L, (io*)other);
		CopyCoefficientB((fr*)dst, 0L, 1L, (io*)other);
		CopyCoefficientB((fr*)dst, 0L, 2L, (io*)other);
		CopyCoefficientB((fr*)dst, 0L, 3L, (io*)other);
		return dst;
	}

	internal unsafe static cx* CopyVector(cx* dst, cx* other)
	{
		CopyCoefficientC((jj*)dst, 0L, 0L, (ja*)other);
		return dst;
	}

	internal unsafe static cw* CopyMatrix3(cw* dst, cw* other)
	{
		CopyCoefficientD((jk*)dst, 0L, 0L, (lw*)other);
		CopyCoefficientD((jk*)dst, 2L, 0L, (lw*)other);
		return dst;
	}

	internal unsafe static ack* Derived(ack* self)
	{
		return self;
	}

	internal unsafe static acl* InitializeFloatBlock(acl* self, long size, long rows, long cols)
	{
		return self;
	}

	/// <summary>
	/// Element address is base + 4 * index, with base read from the first word. Example: index 5
	/// gives base + 20 bytes; index counts floats, not bytes.
	/// </summary>
	internal unsafe static float* GetFloatCoefficient(dc* self, long index)
	{
		return (float*)(index * 4 + *(long*)self);
	}

	/// <summary>
	/// Element address is base + 8 * index. Example: index 5 gives base + 40 bytes.
	/// </summary>
	internal unsafe static double* GetDoubleCoefficient(db* self, long index)
	{
		return (double*)(index * 8 + *(long*)self);
	}

	internal unsafe static jh* Derived(jh* self)
	{
		return self;
	}

	[SpecialName]
	internal unsafe static qr* AssignFloatScalar(qr* self, qr* other)
	{
		*(float*)self = *(float*)other;
		return self;
	}

	internal unsafe static acm* Derived(acm* self)
	{
		return self;
	}

	internal unsafe static acn* InitializeDoubleBlock(acn* self, long size, long rows, long cols)
	{
		return self;
	}

	/// <summary>
	/// Reports 3 rows; with GetProductCols the product is 3 by 3.
	/// </summary>
	internal unsafe static long GetProductRows(zj* self)
	{
		return 3L;
	}

	internal unsafe static zb* Derived(zb* self)
	{
		return self;
	}

	internal unsafe static ado* Derived(ado* self)
	{
		return self;
	}

	internal unsafe static qi* Derived(qi* self)
	{
		return self;
	}

	internal unsafe static long GetProductRowsB(zs* self)
	{
		return 3L;
	}

	internal unsafe static za* Derived(za* self)
	{
		return self;
	}

	internal unsafe static adp* Derived(adp* self)
	{
		return self;
	}

	internal static long RowsOfMatrix3()
	{
		return 3L;
	}

	internal static long ColsOfMatrix3()
	{
		return 3L;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cr* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, dj* pointer)
	{
		return self;
	}

	internal unsafe static void CheckVectorAssignmentA(iu* self, jy* other)
	{
	}

	internal unsafe static void CheckMatrixAssignmentA(ey* self, ez* other)
	{
	}

	internal unsafe static fq* AssignMatrix4FromB(hb* self, io* other)
	{
		CopyCoefficientB((fr*)self, 0L, 0L, other);
		CopyCoefficientB((fr*)self, 0L, 1L, other);
		CopyCoefficientB((fr*)self, 0L, 2L, other);
		CopyCoefficientB((fr*)self, 0L, 3L, other);
		return (fq*)self;
	}

	internal unsafe static void CheckArrayResize(da* destination, da* source, long rows, long cols)
	{
	}

	internal unsafe static void CheckDynamicResize(cz* destination, cz* source, long rows, long cols)
	{
	}

	internal unsafe static cx* AssignVectorFromB(iu* self, ja* other)
	{
		CopyCoefficientC((jj*)self, 0L, 0L, other);
		return (cx*)self;
	}

	internal unsafe static cw* AssignMatrix3FromB(kn* self, lw* other)
	{
		CopyCoefficientD((jk*)self, 0L, 0L, other);
		CopyCoefficientD((jk*)self, 2L, 0L, other);
		return (cw*)self;
	}

	internal static void CheckMatrixK()
	{
	}

	internal static void CheckMatrixL()
	{
	}

	internal unsafe static void ResizeVector(iu* self, long nbRows, long nbCols)
	{
	}

	internal unsafe static void ResizeProduct(zj* self, long nbRows, long nbCols)
	{
	}

	internal unsafe static tz* ToConstProductBase(zk* self)
	{
		return (tz*)self;
	}

	internal unsafe static void ResizeMatrix3(kn* self, long nbRows, long nbCols)
	{
	}

	internal unsafe static void ResizeProductB(zs* self, long nbRows, long nbCols)
	{
	}

	internal unsafe static tx* ToConstProductBaseB(zt* self)
	{
		return (tx*)self;
	}

	internal unsafe static void* GetDeleter(ajz* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(ajz* self)
	{
		return null;
	}

	internal unsafe static void CheckVector4Storage(iv* self, long size, long rows, long cols)
	{
	}

	internal unsafe static void CheckFloatBlockStorage(acl* self, long size, long rows, long cols)
	{
	}

	internal unsafe static void CheckVector3dStorage(lb* self, long size, long rows, long cols)
	{
	}

	internal unsafe static void CheckDoubleBlockStorage(acn* self, long size, long rows, long cols)
	{
	}

	internal unsafe static void CheckVectorBlockA(cx* vector, je* block)
	{
	}

	internal unsafe static long GetProductCols(zj* self)
	{
		return 3L;
	}

	internal unsafe static long GetProductColsB(zs* self)
	{
		return 3L;
	}

	internal unsafe static void CheckVectorBlockB(cx* vector, je* block)
	{
	}

	internal static long RowsOfProduct3()
	{
		return 3L;
	}

	internal static long ColsOfProduct3()
	{
		return 3L;
	}

	internal unsafe static void CheckMatrixBaseSizes(cs* left, cs* right)
	{
	}

	/// <summary>
	/// Null-safe delete: teardown runs first and memory is released second, so the destructor never
	/// reads freed memory; a null pointer skips both steps.
	/// </summary>
	internal unsafe static void DeleteIntVector(dj* x)
	{
		if (x != null)
		{
			DestroyIntVector(x);
			delete(x);
		}
	}

	internal unsafe static void ResizeVectorLike(iu* self, jy* other)
	{
	}

	internal unsafe static void ResizeMatrixLike(ey* self, ez* other)
	{
	}

	internal unsafe static void ResizeMatrix4Like(hb* self, hc* other)
	{
	}

	internal unsafe static fq* AssignMatrix4Expression(io* self, io* other)
	{
		CopyCoefficientB((fr*)self, 0L, 0L, other);
		CopyCoefficientB((fr*)self, 0L, 1L, other);
		CopyCoefficientB((fr*)self, 0L, 2L, other);
		CopyCoefficientB((fr*)self, 0L, 3L, other);
		return (fq*)self;
	}

	/// <summary>
	/// Computes the element address as base + 4 * index and stores a four-float packet there.
	/// Example: index 4 writes bytes 16 to 31 past base, i.e. elements 4 to 7.
	/// </summary>
	internal unsafe static void StoreFloatPacket(dc* self, long index, __m128* val)
	{
		StorePacketToFloats((float*)(index * 4 + *(long*)self), val);
	}

	/// <summary>
	/// Computes base + 8 * index and stores a two-double packet. Example: index 2 writes bytes 16
	/// to 31, i.e. elements 2 and 3.
	/// </summary>
	internal unsafe static void StoreDoublePacket(db* self, long index, __m128d* val)
	{
		StorePacketToDoubles((double*)(index * 8 + *(long*)self), val);
	}

	internal unsafe static void ResizeVectorLikeB(iu* self, km* other)
	{
	}

	internal unsafe static cx* AssignVectorExpression(ja* self, ja* other)
	{
		CopyCoefficientC((jj*)self, 0L, 0L, other);
		return (cx*)self;
	}

	internal unsafe static void ResizeMatrix3Like(kn* self, ko* other)
	{
	}

	internal unsafe static cw* AssignMatrix3Expression(lw* self, lw* other)
	{
		CopyCoefficientD((jk*)self, 0L, 0L, other);
		CopyCoefficientD((jk*)self, 2L, 0L, other);
		return (cw*)self;
	}

	internal static void CheckIndicesA(long row, long col)
	{
	}

	internal static void CheckIndicesB(long row, long col)
	{
	}

	/// <summary>
	/// The outer index is ignored: inner becomes the row and the column is fixed at 0, as for a
	/// single-column target.
	/// </summary>
	internal unsafe static void CopyInnerCoefficientA(jj* self, long outer, long inner, qi* other)
	{
		CopyCoefficientA(self, inner, 0L, other);
	}

	/// <summary>
	/// Teardown always runs; memory is released only when bit 0 of flags is set. Example: flags 1
	/// destroys and deletes, flags 0 or 2 only destroys. self is returned either way, even if it
	/// was just deleted.
	/// </summary>
	internal unsafe static void* DeleteIntVectorWithFlags(dj* self, uint flags)
	{
		DestroyIntVector(self);
		if ((flags & 1u) != 0)
		{
			delete(self);
		}
		return self;
	}

	internal unsafe static void ResizeMatrix(ey* self, long nbRows, long nbCols)
	{
	}

	/// <summary>
	/// Maps a traversal step to (inner, 0): the inner index walks rows of a single column and outer
	/// is ignored.
	/// </summary>
	internal unsafe static long GetRowIndexA(anw* self, long outer, long inner)
	{
		return inner;
	}

	internal unsafe static long GetColIndexA(anw* self, long outer, long inner)
	{
		return 0L;
	}

	/// <summary>
	/// Same address computation as GetFloatCoefficient, base + 4 * index, returned for writing.
	/// </summary>
	internal unsafe static float* GetFloatCoefficientRef(dc* self, long index)
	{
		return (float*)(index * 4 + *(long*)self);
	}

	/// <summary>
	/// Same computation as GetDoubleCoefficient, base + 8 * index.
	/// </summary>
	internal unsafe static double* GetDoubleCoefficientRef(db* self, long index)
	{
		return (double*)(index * 8 + *(long*)self);
	}

	internal unsafe static void DestroyPointXYZ(ic* allocator, PointXYZ* p)
	{
	}

	internal unsafe static void DestroyNormal(ii* allocator, Normal* p)
	{
	}

	internal unsafe static void DestroyPointNormal(hf* allocator, PointNormal* p)
	{
	}

	internal unsafe static void CopyMatrix4Unrolled(fq* dst, fq* src)
	{
		CopyCoefficientB((fr*)dst, 0L, 0L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 1L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 2L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 3L, (io*)src);
	}

	internal unsafe static void CopyVectorUnrolled(cx* dst, cx* src)
	{
		CopyCoefficientC((jj*)dst, 0L, 0L, (ja*)src);
	}

	internal unsafe static void CopyMatrix3Unrolled(cw* dst, cw* src)
	{
		CopyCoefficientD((jk*)dst, 0L, 0L, (lw*)src);
		CopyCoefficientD((jk*)dst, 2L, 0L, (lw*)src);
	}

	internal unsafe static void CheckVectorStorage(gn* self, long size, long rows, long cols)
	{
	}

	internal unsafe static float* GetFloatBlockData(acl* self)
	{
		return (float*)self;
	}

	internal unsafe static double* GetDoubleBlockData(acn* self)
	{
		return (double*)self;
	}

	internal unsafe static void CopyMatrix4Loop(fq* dst, fq* src)
	{
		CopyCoefficientB((fr*)dst, 0L, 0L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 1L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 2L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 3L, (io*)src);
	}

	internal unsafe static void CopyVectorLoop(cx* dst, cx* src)
	{
		CopyCoefficientC((jj*)dst, 0L, 0L, (ja*)src);
	}

	internal unsafe static void CopyMatrix3Loop(cw* dst, cw* src)
	{
		CopyCoefficientD((jk*)dst, 0L, 0L, (lw*)src);
		CopyCoefficientD((jk*)dst, 2L, 0L, (lw*)src);
	}

	/// <summary>
	/// Issues the column 1, 2 and 3 steps of the Matrix4 copy; CopyMatrix4Loop is the column 0 step
	/// followed by exactly this sequence.
	/// </summary>
	internal unsafe static void CopyMatrix4FromColumn1(fq* dst, fq* src)
	{
		CopyCoefficientB((fr*)dst, 0L, 1L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 2L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 3L, (io*)src);
	}

	internal unsafe static void CopyVectorFinish(cx* dst, cx* src)
	{
	}

	/// <summary>
	/// Only the row 2 step of the two-step Matrix3 copy, i.e. what remains after the row 0 step.
	/// </summary>
	internal unsafe static void CopyMatrix3FromRow2(cw* dst, cw* src)
	{
		CopyCoefficientD((jk*)dst, 2L, 0L, (lw*)src);
	}

	/// <summary>
	/// Column 2 and 3 steps only; CopyMatrix4FromColumn3 is the single column 3 step.
	/// </summary>
	internal unsafe static void CopyMatrix4FromColumn2(fq* dst, fq* src)
	{
		CopyCoefficientB((fr*)dst, 0L, 2L, (io*)src);
		CopyCoefficientB((fr*)dst, 0L, 3L, (io*)src);
	}

	internal unsafe static void CopyMatrix3Finish(cw* dst, cw* src)
	{
	}

	internal unsafe static void CopyMatrix4FromColumn3(fq* dst, fq* src)
	{
		CopyCoefficientB((fr*)dst, 0L, 3L, (io*)src);
	}

	internal unsafe static void CopyMatrix4Finish(fq* dst, fq* src)
	{
	}

	internal unsafe static PointNormal* UnfancyPointNormal(PointNormal* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PointXYZ* UnfancyPointXYZ(PointXYZ* _Arg)
	{
		return _Arg;
	}

	internal unsafe static Normal* UnfancyNormal(Normal* _Arg)
	{
		return _Arg;
	}

	internal static void CheckIndicesC(long row, long col)
	{
	}

	internal unsafe static void CheckMatrix4Assignment(hb* self, hc* other)
	{
	}

	/// <summary>
	/// Forwards unchanged to the StorePacketFloat extern.
	/// </summary>
	internal unsafe static void StorePacketToFloats(float* to, __m128* from)
	{
		StorePacketFloat(to, from);
	}

	internal unsafe static void StorePacketToDoubles(double* to, __m128d* from)
	{
		StorePacketDouble(to, from);
	}

	internal unsafe static void CheckVectorAssignmentB(iu* self, km* other)
	{
	}

	internal unsafe static void CheckMatrix3Assignment(kn* self, ko* other)
	{
	}

	/// <summary>
	/// Swaps roles: inner becomes the row and outer the column. Example: outer 2, inner 1 copies
	/// coefficient (1, 2).
	/// </summary>
	internal unsafe static void CopyInnerCoefficientB(fr* self, long outer, long inner, io* other)
	{
		CopyCoefficientB(self, inner, outer, other);
	}

	internal unsafe static void CopyInnerCoefficientC(jj* self, long outer, long inner, ja* other)
	{
		CopyCoefficientC(self, inner, 0L, other);
	}

	internal unsafe static void CopyInnerCoefficientD(jk* self, long outer, long inner, lw* other)
	{
		CopyCoefficientD(self, inner, 0L, other);
	}

	/// <summary>
	/// Same mapping as GetRowIndexA: row = inner, column 0.
	/// </summary>
	internal unsafe static long GetRowIndexB(ati* self, long outer, long inner)
	{
		return inner;
	}

	internal unsafe static long GetColIndexB(ati* self, long outer, long inner)
	{
		return 0L;
	}

	internal unsafe static void ResizeMatrix4(hb* self, long nbRows, long nbCols)
	{
	}

	/// <summary>
	/// Column-major mapping: row = inner, column = outer. Example: outer 3, inner 1 addresses (1,
	/// 3).
	/// </summary>
	internal unsafe static long GetRowIndexC(kq* self, long outer, long inner)
	{
		return inner;
	}

	internal unsafe static long GetColIndexC(kq* self, long outer, long inner)
	{
		return outer;
	}

	internal unsafe static void CheckMatrix4Storage(hv* self, long size, long rows, long cols)
	{
	}

	/// <summary>
	/// Copies one double from other into self and returns self.
	/// </summary>
	[SpecialName]
	internal unsafe static aoh* AssignDoubleFunctorB(aoh* self, aoh* other)
	{
		*(double*)self = *(double*)other;
		return self;
	}

	internal static void CheckIndicesD(long row, long col)
	{
	}

	internal unsafe static float* GetConstFloatBlockData(acl* self)
	{
		return (float*)self;
	}

	internal unsafe static double* GetConstDoubleBlockData(acn* self)
	{
		return (double*)self;
	}

	[SpecialName]
	internal unsafe static bad* AssignDoubleFunctorC(bad* self, bad* other)
	{
		*(double*)self = *(double*)other;
		return self;
	}

	[SpecialName]
	internal unsafe static bae* AssignFloatFunctorB(bae* self, bae* other)
	{
		*(float*)self = *(float*)other;
		return self;
	}

	internal unsafe static void ResizeProductLike(zj* self, zk* other)
	{
	}

	internal unsafe static void ResizeProductLikeB(zs* self, zt* other)
	{
	}

	internal unsafe static void CheckProductSizes(tz* left, tz* right)
	{
	}

	internal unsafe static void CheckProductSizesB(tx* left, tx* right)
	{
	}

	internal unsafe static void CheckProductAssignment(zj* self, zk* other)
	{
	}

	internal unsafe static void CheckProductAssignmentB(zs* self, zt* other)
	{
	}

	internal unsafe static _Wrap_int* InitializeWrapInt(_Wrap_int* self, int value)
	{
		return self;
	}

	internal static void CheckMatrixM()
	{
	}

	internal unsafe static kz* InitializeIndexVariableA(kz* self, long v)
	{
		return self;
	}

	/// <summary>
	/// Block start is reported as row 0 regardless of the object; GetStartCol also returns 0.
	/// </summary>
	internal unsafe static long GetStartRow(sk* self)
	{
		return 0L;
	}

	internal static long ZeroIndex()
	{
		return 0L;
	}

	internal unsafe static long GetStartCol(sk* self)
	{
		return 0L;
	}

	/// <summary>
	/// Returns self without reading other, so nothing is copied.
	/// </summary>
	[SpecialName]
	internal unsafe static sk* AssignBlockStart(sk* self, sk* other)
	{
		return self;
	}

	internal static void IgnoreAnyPointers(sp_any_pointer first, sp_any_pointer second, sp_any_pointer third)
	{
	}

	internal unsafe static bkf* InitializeIndexVariableB(bkf* self, long v)
	{
		return self;
	}

	internal unsafe static ky* InitializeIndexVariableC(ky* self, long v)
	{
		return self;
	}

	/// <summary>
	/// Forwards the byte count to gbm; AllocateBytesB, C and D do the same.
	/// </summary>
	internal unsafe static void* AllocateBytesA(ulong size)
	{
		return gbm(size);
	}

	internal unsafe static void* AllocateBytesB(ulong size)
	{
		return gbm(size);
	}

	internal unsafe static void* AllocateBytesC(ulong size)
	{
		return gbm(size);
	}

	internal static void CheckAllocatorA()
	{
	}

	/// <summary>
	/// Releases with free; FreeBytesB through E are identical.
	/// </summary>
	internal unsafe static void FreeBytesA(void* ptr)
	{
		free(ptr);
	}

	internal unsafe static void FreeBytesB(void* ptr)
	{
		free(ptr);
	}

	internal unsafe static void FreeBytesC(void* ptr)
	{
		free(ptr);
	}

	internal unsafe static char** ForwardWideCharPointer(char** _Arg)
	{
		return _Arg;
	}

	internal unsafe static char* AddressOfWideChar(char* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Exchanges the first words of the two counts; only the pointers move, so no reference count
	/// is raised or lowered.
	/// </summary>
	internal unsafe static void SwapSharedCount(shared_count* self, shared_count* r)
	{
		sp_counted_base* value = (sp_counted_base*)*(long*)r;
		*(long*)r = *(long*)self;
		*(long*)self = (long)value;
	}

	/// <summary>
	/// A zero word is the empty state, for which ReleaseSharedCount does nothing.
	/// </summary>
	internal unsafe static shared_count* InitializeSharedCount(shared_count* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal static void CheckSharedCount()
	{
	}

	/// <summary>
	/// Passes the stored word to gbf only when it is non-zero; a zero word, as left by
	/// InitializeSharedCount, skips the call.
	/// </summary>
	internal unsafe static void ReleaseSharedCount(shared_count* self)
	{
		ulong num;
		num = (ulong)*(long*)self;
		if (num != 0)
		{
			gbf(num);
		}
	}

	internal unsafe static void FreeBytesD(void* ptr)
	{
		free(ptr);
	}

	internal unsafe static void FreeBytesE(void* ptr)
	{
		free(ptr);
	}

	internal static void CheckAllocatorB()
	{
	}

	internal unsafe static void* AllocateBytesD(ulong size)
	{
		return gbm(size);
	}

	internal unsafe static sbyte** ForwardCharPointer(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static sbyte* AddressOfChar(sbyte* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Reinterprets the owner at the same address as the holder and destroys it through
	/// DestroySharedCountHolder.
	/// </summary>
	internal unsafe static void DestroySharedCountOwner(boz* self)
	{
		DestroySharedCountHolder((bqi*)self);
	}

	internal unsafe static tz* Derived(tz* self)
	{
		return self;
	}

	/// <summary>
	/// Returns the cloud address from the first word; DereferenceSharedXYZCloud and
	/// GetSharedXYZCloudConst return the same value.
	/// </summary>
	internal unsafe static ds* GetSharedXYZCloud(es* self)
	{
		return (ds*)*(long*)self;
	}

	/// <summary>
	/// True when the first word is non-zero; IsSearcherMissing returns the opposite.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasSearcher(bmd* self)
	{
		return *(long*)self != 0;
	}

	internal unsafe static zj* InitializeProductStorage(zj* self)
	{
		return self;
	}

	internal unsafe static acl* InitializeFloatBlock(acl* self)
	{
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsXYZCloudMissing(es* self)
	{
		return *(long*)self == 0;
	}

	internal unsafe static bov* GetSearcher(bmd* self)
	{
		return (bov*)*(long*)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSearcherMissing(bmd* self)
	{
		return *(long*)self == 0;
	}

	internal unsafe static dj* GetIndicesFromHolder(bkc* self)
	{
		return (dj*)*(long*)self;
	}

	internal unsafe static dj* GetIndicesFromHolderConst(bkc* self)
	{
		return (dj*)*(long*)self;
	}

	internal static long RowsOfRotation()
	{
		return 3L;
	}

	[SpecialName]
	internal unsafe static btb* AssignFloatFunctorC(btb* self, btb* other)
	{
		*(float*)self = *(float*)other;
		return self;
	}

	/// <summary>
	/// Compares the stored addresses, not cloud contents: two handles to different clouds with
	/// equal points count as different.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreXYZCloudsDifferent(es* self, es* other)
	{
		return *(long*)self != *(long*)other;
	}

	internal unsafe static ds** ForwardXYZCloudPointer(ds** _Arg)
	{
		return _Arg;
	}

	internal unsafe static bov** ForwardSearcherPointer(bov** _Arg)
	{
		return _Arg;
	}

	internal unsafe static byte* AddressOfByte(byte* _Val)
	{
		return _Val;
	}

	internal unsafe static byte* ConstAddressOfByte(byte* _Val)
	{
		return _Val;
	}

	internal static void CheckMatrixN()
	{
	}

	internal unsafe static bug* InitializeRotationStorage(bug* self, long a_size, long nbRows, long nbCols)
	{
		return self;
	}

	internal static void CheckMatrixO()
	{
	}

	internal unsafe static ds* DereferenceSharedXYZCloud(es* self)
	{
		return (ds*)*(long*)self;
	}

	/// <summary>
	/// 3 rows by 4 columns, i.e. 12 coefficients for any object passed; GetTransformExprRows/Cols
	/// report the same.
	/// </summary>
	internal unsafe static long GetTransformRows(bup* self)
	{
		return 3L;
	}

	internal unsafe static long GetTransformCols(bup* self)
	{
		return 4L;
	}

	/// <summary>
	/// 3 by 3, nine coefficients; GetRotationExprRows/Cols report the same.
	/// </summary>
	internal unsafe static long GetRotationRows(buq* self)
	{
		return 3L;
	}

	internal unsafe static long GetRotationCols(buq* self)
	{
		return 3L;
	}

	internal unsafe static buv* Derived(buv* self)
	{
		return self;
	}

	internal unsafe static bux* Derived(bux* self)
	{
		return self;
	}

	internal unsafe static buy* InitializeTransformBlock(buy* self, long size, long rows, long cols)
	{
		return self;
	}

	internal unsafe static long GetTransformExprRows(btx* self)
	{
		return 3L;
	}

	internal unsafe static long GetTransformExprCols(btx* self)
	{
		return 4L;
	}

	internal unsafe static long GetRotationExprRows(bub* self)
	{
		return 3L;
	}

	internal unsafe static long GetRotationExprCols(bub* self)
	{
		return 3L;
	}

	internal unsafe static btw* Derived(btw* self)
	{
		return self;
	}

	internal unsafe static bvf* Derived(bvf* self)
	{
		return self;
	}

	internal unsafe static bua* Derived(bua* self)
	{
		return self;
	}

	internal unsafe static bvg* Derived(bvg* self)
	{
		return self;
	}

	internal unsafe static dj** ForwardIntVectorPointerB(dj** _Arg)
	{
		return _Arg;
	}

	internal static void CheckMatrixP()
	{
	}

	internal unsafe static btu* ToTransformBase(bwi* self)
	{
		return (btu*)self;
	}

	internal unsafe static bty* ToRotationBase(bwj* self)
	{
		return (bty*)self;
	}

	internal unsafe static btv* Derived(btv* self)
	{
		return self;
	}

	internal unsafe static btz* Derived(btz* self)
	{
		return self;
	}

	internal unsafe static bvs* Derived(bvs* self)
	{
		return self;
	}

	internal unsafe static bvt* Derived(bvt* self)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, bmd* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, bsk* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, bsl* pointer)
	{
		return self;
	}

	internal unsafe static void ResizeTransformLike(buf* self, bup* other)
	{
	}

	internal unsafe static void ResizeRotationLike(bug* self, buq* other)
	{
	}

	/// <summary>
	/// Same flags rule as DeleteIntVectorWithFlags: teardown always, delete only when bit 0 is set.
	/// </summary>
	internal unsafe static void* DeleteUIntVectorWithFlags(bob* self, uint flags)
	{
		DestroyUIntVector(self);
		if ((flags & 1u) != 0)
		{
			delete(self);
		}
		return self;
	}

	internal unsafe static void* GetDeleter(byf* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(byf* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(byg* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(byg* self)
	{
		return null;
	}

	internal unsafe static void CheckTransformExpressionA(btu* left, btx* right)
	{
	}

	internal unsafe static void CheckTransformExpressionB(btu* left, btx* right)
	{
	}

	internal unsafe static void CheckRotationExpression(bty* left, bub* right)
	{
	}

	internal unsafe static bob* ForwardUIntVector(bob* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void CheckTransformAssignment(buf* self, bup* other)
	{
	}

	internal unsafe static void CheckRotationAssignment(bug* self, buq* other)
	{
	}

	/// <summary>
	/// row and col are ignored: every index returns the single float stored at self.
	/// </summary>
	internal unsafe static float GetScalarValue(qr* self, long row, long col)
	{
		return *(float*)self;
	}

	/// <summary>
	/// Passes outer and inner unchanged as row and column to CopyCoefficientE.
	/// </summary>
	internal unsafe static void CopyCoefficientByIndex(bzv* self, long outer, long inner, bvs* other)
	{
		CopyCoefficientE(self, outer, inner, other);
	}

	internal unsafe static void ResizeTransform(buf* self, long nbRows, long nbCols)
	{
	}

	/// <summary>
	/// Row-major mapping: row = outer, column = inner. Example: outer 1, inner 3 addresses (1, 3).
	/// </summary>
	internal unsafe static long GetRowIndexD(bzx* self, long outer, long inner)
	{
		return outer;
	}

	internal unsafe static long GetColIndexD(bzx* self, long outer, long inner)
	{
		return inner;
	}

	internal unsafe static void ResizeRotation(bug* self, long nbRows, long nbCols)
	{
	}

	internal unsafe static void CheckTransformStorage(buw* self, long size, long rows, long cols)
	{
	}

	internal unsafe static void CheckTransformBlockStorage(buy* self, long size, long rows, long cols)
	{
	}

	internal unsafe static float* GetTransformBlockData(buy* self)
	{
		return (float*)self;
	}

	internal static void CheckIndicesE(long row, long col)
	{
	}

	internal static long RowsOfMatrix3x4()
	{
		return 3L;
	}

	internal static long ColsOfMatrix3x4()
	{
		return 4L;
	}

	/// <summary>
	/// The 12 transform floats sit inline at offset 0 of the object.
	/// </summary>
	internal unsafe static float* GetTransformData(buw* self)
	{
		return (float*)self;
	}

	internal unsafe static bov* GetSearcherPointer(bmd* pointer)
	{
		return (bov*)*(long*)pointer;
	}

	internal unsafe static bov* GetSearcherPointerB(bmd* self)
	{
		return (bov*)*(long*)self;
	}

	internal unsafe static th* InitializeIndexVariableD(th* self, long v)
	{
		return self;
	}

	internal unsafe static PCLPointCloud2* GetPointCloud2(cq* self)
	{
		return (PCLPointCloud2*)*(long*)self;
	}

	internal unsafe static cdq* Derived(cdq* self)
	{
		return self;
	}

	internal unsafe static void DestroyCorrespondenceAllocator(cdq* allocator)
	{
	}

	internal unsafe static void DestroyCorrespondenceHolder(cdu* self)
	{
	}

	/// <summary>
	/// Ignores allocator and count and frees the block by address.
	/// </summary>
	internal unsafe static void DeallocateCorrespondence(cdq* allocator, Correspondence* p, ulong count)
	{
		free(p);
	}

	/// <summary>
	/// The tree address is the first word of the holder; GetSearchTreeAConst returns the same.
	/// </summary>
	internal unsafe static bsl* GetSearchTreeA(ccr* self)
	{
		return (bsl*)*(long*)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasPointNormalTree(cdh* self)
	{
		return *(long*)self != 0;
	}

	internal unsafe static dd* GetSharedPointNormalCloud(eu* self)
	{
		return (dd*)*(long*)self;
	}

	internal unsafe static cdb* GetSearchTreeB(cct* self)
	{
		return (cdb*)*(long*)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasXYZTree(cdi* self)
	{
		return *(long*)self != 0;
	}

	internal unsafe static dt* GetSharedNormalCloud(et* self)
	{
		return (dt*)*(long*)self;
	}

	internal unsafe static ku* Derived(ku* self)
	{
		return self;
	}

	internal static void CheckMatrixQ()
	{
	}

	internal unsafe static cu* ToVector3dBase(js* self)
	{
		return (cu*)self;
	}

	internal unsafe static double* GetDoubleVectorData(lg* self)
	{
		return (double*)self;
	}

	internal unsafe static ds* GetSharedXYZCloudConst(es* self)
	{
		return (ds*)*(long*)self;
	}

	internal unsafe static dd* GetSharedPointNormalCloudConst(eu* self)
	{
		return (dd*)*(long*)self;
	}

	internal unsafe static le* Derived(le* self)
	{
		return self;
	}

	internal unsafe static lg* Derived(lg* self)
	{
		return self;
	}

	internal static long RowsOfVector3d()
	{
		return 3L;
	}

	internal static long ColsOfVector3d()
	{
		return 1L;
	}

	internal unsafe static jf* Derived(jf* self)
	{
		return self;
	}

	internal unsafe static mc* Derived(mc* self)
	{
		return self;
	}

	/// <summary>
	/// The result comes entirely from gms with both operands passed through unchanged.
	/// </summary>
	internal unsafe static double DotProduct(le* self, le* other)
	{
		return gms(self, other);
	}

	internal static void CheckMatrixR()
	{
	}

	internal static void CheckMatrixS()
	{
	}

	internal static void CheckMatrixT()
	{
	}

	internal static void CheckMatrixU()
	{
	}

	internal static void CheckMatrixV()
	{
	}

	internal static void CheckMatrixW()
	{
	}

	internal unsafe static bsl** ForwardSearchTreePointerA(bsl** _Arg)
	{
		return _Arg;
	}

	internal unsafe static dd** ForwardPointNormalCloudPointer(dd** _Arg)
	{
		return _Arg;
	}

	internal unsafe static cdb** ForwardSearchTreePointerB(cdb** _Arg)
	{
		return _Arg;
	}

	internal unsafe static dt** ForwardNormalCloudPointer(dt** _Arg)
	{
		return _Arg;
	}

	internal static void CheckMatrixX()
	{
	}

	/// <summary>
	/// True when the first word is non-zero, meaning an indices vector is attached.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasIndices(cr* self)
	{
		return *(long*)self != 0;
	}

	internal unsafe static ulong GetCorrespondenceMaxSize(cdq* allocator)
	{
		return MaxAllocationSize();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsPointNormalCloudMissing(eu* self)
	{
		return *(long*)self == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNormalCloudMissing(et* self)
	{
		return *(long*)self == 0;
	}

	internal unsafe static double* GetConstDoubleVectorData(lg* self)
	{
		return (double*)self;
	}

	internal unsafe static double ReadDouble(double* x)
	{
		return *x;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdk* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdd* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdl* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdf* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdm* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, ccn* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdn* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cco* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdo* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, ccp* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdp* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, ccq* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, ccr* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cct* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, cdb* pointer)
	{
		return self;
	}

	internal unsafe static FieldMapping* AddressOfFieldMapping(FieldMapping* _Val)
	{
		return _Val;
	}

	internal unsafe static double ReadDoubleB(double* x)
	{
		return *x;
	}

	internal unsafe static void* GetDeleter(cfg* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(cfg* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(cfh* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(cfh* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(cfi* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(cfi* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(cfj* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(cfj* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(cfk* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(cfk* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(cfl* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(cfl* self)
	{
		return null;
	}

	internal unsafe static void* GetDeleter(cfm* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(cfm* self)
	{
		return null;
	}

	internal unsafe static aci* Derived(aci* self)
	{
		return self;
	}

	internal unsafe static acy* Derived(acy* self)
	{
		return self;
	}

	internal unsafe static yu* Derived(yu* self)
	{
		return self;
	}

	internal static void CheckMatrixY()
	{
	}

	/// <summary>
	/// The functor is not used; the result is the sum of the two pointees, e.g. 1.5 and 2.25 give
	/// 3.75.
	/// </summary>
	internal unsafe static double AddDoubles(rh* functor, double* a, double* b)
	{
		return *a + *b;
	}

	internal unsafe static long GetRowIndexE(alx* self, long outer, long inner)
	{
		return inner;
	}

	internal unsafe static long GetColIndexE(alx* self, long outer, long inner)
	{
		return 0L;
	}

	/// <summary>
	/// The functor is ignored; the result is the product of the pointees, e.g. 1.5 and 4.0 give
	/// 6.0.
	/// </summary>
	internal unsafe static double MultiplyDoubles(yw* functor, double* a, double* b)
	{
		return *a * *b;
	}

	internal unsafe static double MultiplyDoublesB(anc* functor, double* x, double* y)
	{
		return *x * *y;
	}

	internal unsafe static FieldMapping* ForwardFieldMapping(FieldMapping* _Arg)
	{
		return _Arg;
	}

	internal unsafe static double MultiplyDoublesC(double* a, double* b)
	{
		return *a * *b;
	}

	/// <summary>
	/// Tears down the object at offset 0 of the field as a string, then deletes the field only when
	/// bit 0 of flags is set; self is returned either way.
	/// </summary>
	internal unsafe static void* DeletePointFieldWithFlags(PCLPointField* self, uint flags)
	{
		DestroyString((cn*)self);
		if ((flags & 1u) != 0)
		{
			delete(self);
		}
		return self;
	}

	/// <summary>
	/// Only the object at offset 0 is torn down; no memory is released.
	/// </summary>
	internal unsafe static void DestroyPointField(PCLPointField* self)
	{
		DestroyString((cn*)self);
	}

	internal unsafe static PCLPointField* ForwardPointField(PCLPointField* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PCLPointField* AddressOfPointField(PCLPointField* _Val)
	{
		return _Val;
	}

	internal unsafe static FieldMapping* ConstAddressOfFieldMapping(FieldMapping* _Val)
	{
		return _Val;
	}

	internal unsafe static FieldMapping** ForwardFieldMappingPointer(FieldMapping** _Arg)
	{
		return _Arg;
	}

	internal unsafe static FieldMapping* MoveFieldMapping(FieldMapping* _Arg)
	{
		return _Arg;
	}

	internal unsafe static Correspondence* ForwardCorrespondence(Correspondence* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PCLPointField* MovePointField(PCLPointField* _Arg)
	{
		return _Arg;
	}

	internal unsafe static FieldMapping* UnfancyFieldMapping(FieldMapping* _Arg)
	{
		return _Arg;
	}

	internal unsafe static FieldMapping* ForwardFieldMappingB(FieldMapping* _Arg)
	{
		return _Arg;
	}

	internal unsafe static PCLPointField* UnfancyPointField(PCLPointField* _Arg)
	{
		return _Arg;
	}

	internal unsafe static FieldMapping* UnfancyFieldMappingB(FieldMapping* _Arg)
	{
		return _Arg;
	}

	internal unsafe static cdc* GetSharedOctree(ccs* self)
	{
		return (cdc*)*(long*)self;
	}

	internal unsafe static int[] ToIntArray(dj* from)
	{
		// Two counters advance together: j indexes the managed array and num2 is the native ulong
		// index.
		int j = 0;
		// The native size is narrowed to int without a check, so results are defined only for
		// vectors of at most int.MaxValue elements.
		int num = (int)GetIntVectorSize(from);
		int[] array = new int[num];
		j = 0;
		// This guard keeps the do-while from running on an empty vector; size 0 returns an empty
		// array without calling GetIntAt.
		if (0 < num)
		{
			ulong num2 = 0uL;
			do
			{
				// Each value is read through the element pointer and copied into the array.
				// Example: size 3 reads native indices 0, 1 and 2 into array[0..2].
				int num3 = *(int*)GetIntAt(from, num2);
				array[j] = num3;
				j++;
				num2++;
			}
			while (j < num);
		}
		return array;
	}

	internal unsafe static float[] ToFloatArray(dm* from)
	{
		int j = 0;
		// Narrowed to int unchecked like ToIntArray; the loop below copies each float the same
		// way, and an empty vector yields an empty array.
		int num = (int)GetFloatVectorSize(from);
		float[] array = new float[num];
		j = 0;
		if (0 < num)
		{
			ulong num2 = 0uL;
			do
			{
				float num3 = *(float*)GetFloatAt(from, num2);
				array[j] = num3;
				j++;
				num2++;
			}
			while (j < num);
		}
		return array;
	}

	/// <summary>
	/// True when the first word is zero; HasOctree returns the opposite.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsOctreeMissing(ccs* self)
	{
		return *(long*)self == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSearchTreeAMissing(ccr* self)
	{
		return *(long*)self == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSearchTreeBMissing(cct* self)
	{
		return *(long*)self == 0;
	}

	internal unsafe static int ConvertInt(int from)
	{
		return from;
	}

	internal unsafe static float ConvertFloat(float from)
	{
		return from;
	}

	internal unsafe static cdc** ForwardOctreePointer(cdc** _Arg)
	{
		return _Arg;
	}

	internal unsafe static cdc* GetSharedOctreeConst(ccs* self)
	{
		return (cdc*)*(long*)self;
	}

	internal unsafe static bsl* GetSearchTreeAConst(ccr* self)
	{
		return (bsl*)*(long*)self;
	}

	internal unsafe static cdb* GetSearchTreeBConst(cct* self)
	{
		return (cdb*)*(long*)self;
	}

	/// <summary>
	/// Destroys the object through haq, reinterpreting the same address as std.exception.
	/// </summary>
	internal unsafe static void DestroyBadWeakPtr(bad_weak_ptr* self)
	{
		haq((std.exception*)self);
	}

	/// <summary>
	/// Stores the address returned by AllocateCharBuffer in the first word; the holder owns it
	/// until ReleaseCharBuffer or DestroyCharBuffer.
	/// </summary>
	internal unsafe static clq* InitializeCharBuffer(clq* self, ulong _size)
	{
		*(long*)self = (long)AllocateCharBuffer(_size);
		return self;
	}

	/// <summary>
	/// Passes the stored address to hap; the word itself is left unchanged.
	/// </summary>
	internal unsafe static void DestroyCharBuffer(clq* self)
	{
		hap((void*)*(long*)self);
	}

	internal unsafe static sbyte* GetCharBuffer(clq* self)
	{
		return (sbyte*)*(long*)self;
	}

	/// <summary>
	/// Returns the buffer and zeroes the word, so the caller now owns the memory and a later
	/// DestroyCharBuffer passes zero to hap.
	/// </summary>
	internal unsafe static sbyte* ReleaseCharBuffer(clq* self)
	{
		sbyte* result = (sbyte*)*(long*)self;
		*(long*)self = 0L;
		return result;
	}

	internal unsafe static cs* Derived(cs* self)
	{
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasOctree(ccs* self)
	{
		return *(long*)self != 0;
	}

	/// <summary>
	/// Tears down the vertices by reinterpreting them as bob at the same address.
	/// </summary>
	internal unsafe static void DestroyVertices(Vertices* self)
	{
		DestroyUIntVector((bob*)self);
	}

	internal unsafe static ey* InitializeMatrixStorage(ey* self)
	{
		return self;
	}

	internal unsafe static csq* Derived(csq* self)
	{
		return self;
	}

	internal unsafe static gn* InitializeVectorStorage(gn* self)
	{
		return self;
	}

	internal unsafe static csr* Derived(csr* self)
	{
		return self;
	}

	internal static void CheckMatrixZ()
	{
	}

	internal unsafe static cth* Derived(cth* self)
	{
		return self;
	}

	internal unsafe static ctc* Derived(ctc* self)
	{
		return self;
	}

	internal unsafe static ctq* Derived(ctq* self)
	{
		return self;
	}

	internal unsafe static ctr* Derived(ctr* self)
	{
		return self;
	}

	internal unsafe static dj* ForwardIntVector(dj* _Arg)
	{
		return _Arg;
	}

	internal static void CheckVector()
	{
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, ccs* pointer)
	{
		return self;
	}

	internal unsafe static sp_any_pointer* InitializeAnyPointer(sp_any_pointer* self, ctv* pointer)
	{
		return self;
	}

	/// <summary>
	/// Same flags rule as the other *WithFlags helpers, with teardown through DestroyUIntVector at
	/// the same address.
	/// </summary>
	internal unsafe static void* DeleteVerticesWithFlags(Vertices* self, uint flags)
	{
		DestroyUIntVector((bob*)self);
		if ((flags & 1u) != 0)
		{
			delete(self);
		}
		return self;
	}

	internal unsafe static void* GetDeleter(boost.detail.cuz* self, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* GetLocalDeleter(boost.detail.cuz* self)
	{
		return null;
	}

	/// <summary>
	/// uint.MaxValue is the value meaning no reason recorded; any other value counts as present.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasDllMainReason()
	{
		return __native_dllmain_reason != uint.MaxValue;
	}

	/// <summary>
	/// 1 is the Windows DLL_PROCESS_ATTACH reason code.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttach()
	{
		return __native_dllmain_reason == 1;
	}

	/// <summary>
	/// 0 is the Windows DLL_PROCESS_DETACH reason code.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessDetach()
	{
		return __native_dllmain_reason == 0;
	}

	/// <summary>
	/// False only while the recorded reason is process attach (1) or process detach (0). Example:
	/// reason 2 or 3, the thread attach and detach codes, or no reason at all, returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsOutsideLoaderLock()
	{
		return __native_dllmain_reason == uint.MaxValue || (__native_dllmain_reason != 1 && __native_dllmain_reason != 0);
	}

	/// <summary>
	/// Always throws, carrying both the first failure and the one raised while handling it.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	/// <summary>
	/// Always throws ModuleLoadException with the given message; the overload below also attaches
	/// an inner exception.
	/// </summary>
	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to the module uninitializer's list; InitializeUninitializer uses it to
	/// register OnDomainUnload.
	/// </summary>
	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Boxes int.MaxValue and passes it to GC.KeepAlive, then returns 0; the cookie is not read.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when gwm() holds and fep is false, or when gwn() holds, fes is false and the native
	/// startup state is 0.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		return (gwm() && !fep) || (gwn() && !fes && (int)__native_startup_state == 0);
	}

	/// <summary>
	/// Returns the current value of fer without changing it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetInitializationFlag()
	{
		return fer;
	}

	internal static void ResetInitializedFlag()
	{
		initializedFlag = 0;
	}

	internal static void ResetUninitializeStarted()
	{
		uninitializeStarted = 0;
	}

	internal static void ResetDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void ResetVtablesProgress()
	{
		vtablesProgress = Progress.State.Uninitialized;
	}

	internal static void ResetNativeProgress()
	{
		nativeProgress = Progress.State.Uninitialized;
	}

	internal static void ResetPerAppDomainProgress()
	{
		perAppDomainProgress = Progress.State.Uninitialized;
	}

	internal static void ResetPerProcessProgress()
	{
		perProcessProgress = Progress.State.Uninitialized;
	}

	/// <summary>
	/// Records this stage's failure text in the handle before calling gwq, so a later
	/// GetHandleTarget on the same handle reports the default-appdomain stage.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* self)
	{
		SetHandleTarget((cvh*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		gwq();
	}

	/// <summary>
	/// Updates the failure text first, so a failure while registering reports the unload-event
	/// stage, then registers OnDomainUnload.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void InitializeUninitializer(LanguageSupport* self)
	{
		SetHandleTarget((cvh*)self, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(OnDomainUnload);
	}

	[SecurityCritical]
	internal static void RunAppExitCallbacks()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears fep. _cexit runs only if ffb is set; resetting the startup
	/// state to 0 and clearing ffb means a second call skips _cexit. Finally clears fes and returns
	/// 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int DomainExitCallback(void* cookie)
	{
		_exit_callback();
		fep = false;
		if (ffb)
		{
			_cexit();
			__native_startup_state = (__enative_startup_state)0;
			ffb = false;
		}
		fes = false;
		return 0;
	}

	/// <summary>
	/// Runs only when initialization finished and this is the first unload to swap
	/// uninitializeStarted to 1. The decrement result is captured before the callbacks run, and gxh
	/// follows only for the last user. Example: fet 2 leaves 1 and runs callbacks only; the next
	/// unload reaches 0 and also calls gxh.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[PrePrepareMethod]
	internal static void OnDomainUnload(object source, EventArgs arguments)
	{
		if (initializedFlag != 0 && Interlocked.Exchange(ref uninitializeStarted, 1) == 0)
		{
			bool flag = Interlocked.Decrement(ref fet) == 0;
			RunAppExitCallbacks();
			if (flag)
			{
				gxh();
			}
		}
	}

	/// <summary>
	/// Undoes the increment made by Initialize: the decrement is taken first, the callbacks run,
	/// and gxh runs only when the count reaches 0.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void Cleanup(LanguageSupport* self, Exception innerException)
	{
		try
		{
			bool flag = Interlocked.Decrement(ref fet) == 0;
			RunAppExitCallbacks();
			if (flag)
			{
				gxh();
			}
		}
		catch (Exception nestedException)
		{
			// A failure during cleanup is wrapped together with the original failure, so neither
			// exception is lost.
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			// Exceptions that are not System.Exception land here and are reported with a null
			// nested exception.
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the GCHandle that the failure-message helpers read and write;
	/// DestroyLanguageSupport frees it.
	/// </summary>
	[SecurityCritical]
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* self)
	{
		AllocateHandle((cvh*)self);
		return self;
	}

	[SecurityCritical]
	internal unsafe static void DestroyLanguageSupport(LanguageSupport* self)
	{
		FreeHandle((cvh*)self);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Initialize(LanguageSupport* self)
	{
		// Records whether fet was incremented, so the catch blocks only call Cleanup when there is
		// an increment to undo.
		bool flag = false;
		// Marks the following try as a constrained execution region, prepared before it is
		// entered.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleTarget((cvh*)self, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// Empty try with the work in finally: a finally block is not interrupted by a thread
			// abort, so the increment and setting the flag happen together or not at all.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref fet);
				flag = true;
			}
			// Runs the main initialization; any exception from it goes to the handlers below.
			gxe(self);
		}
		catch (Exception innerException)
		{
			// Cleanup runs before the module-load exception is thrown, so the counter is balanced
			// even though initialization failed.
			if (flag)
			{
				Cleanup(self, innerException);
			}
			// Uses the failure text last stored in the handle, which names the stage that was
			// reached.
			ThrowModuleLoadException(GetHandleTarget((cvh*)self), innerException);
		}
		catch
		{
			// Same handling for exceptions that are not System.Exception, with no inner exception
			// attached.
			if (flag)
			{
				Cleanup(self, null);
			}
			ThrowModuleLoadException(GetHandleTarget((cvh*)self), null);
		}
	}

	/// <summary>
	/// GCHandle.Alloc(null) creates a normal handle with no target yet; its IntPtr is stored in the
	/// first word so the other helpers can rebuild the handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static cvh* AllocateHandle(cvh* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)self = (long)intPtr;
		return self;
	}

	/// <summary>
	/// Frees the handle and zeroes the word, so the freed handle value is not left in the object.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeHandle(cvh* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(long*)self = 0L;
	}

	/// <summary>
	/// Replaces the handle's target with the message string and returns self for chaining.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static cvh* SetHandleTarget(cvh* self, string t)
	{
		IntPtr value = new IntPtr(*(long*)self);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = t;
		return self;
	}

	/// <summary>
	/// Casts the target to string; a non-string target would throw InvalidCastException, and a
	/// target never set comes back as null.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static string GetHandleTarget(cvh* self)
	{
		IntPtr value = new IntPtr(*(long*)self);
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Rebuilds the GCHandle from lockHandle and returns it boxed as ValueType, or null while
	/// lockHandle is null.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ValueType GetLockHandle()
	{
		return (lockHandle != null) ? (ValueType)GCHandle.FromIntPtr(new IntPtr(lockHandle)) : null;
	}

	/// <summary>
	/// lockHandle is cleared before gxu receives the new lock object.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void SetLockObject(object value)
	{
		lockHandle = null;
		gxu(value);
	}

	/// <summary>
	/// Tests gxv() for null; EnterLock and ExitLock are only reached through this test in
	/// TryEnterLock and TryExitLock.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsLockInitialized()
	{
		return gxv() != null;
	}

	/// <summary>
	/// Creates the lock object on first use and restarts the count at 0 before incrementing.
	/// Example: the first call leaves the count at 1, a second makes it 2.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void AddLockReference()
	{
		if (!IsLockInitialized())
		{
			SetLockObject(new object());
			lockReferenceCount = 0;
		}
		lockReferenceCount = lockReferenceCount + 1;
	}

	/// <summary>
	/// Decrements and calls gxw only at 0. Example: count 2 becomes 1 with no call; count 1 becomes
	/// 0 and calls gxw.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void RemoveLockReference()
	{
		lockReferenceCount = lockReferenceCount + -1;
		if (lockReferenceCount == 0)
		{
			gxw();
		}
	}

	/// <summary>
	/// Monitor.Enter on the object from gxv(); a null object would make Monitor throw, which the
	/// Try variants avoid by checking first.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void EnterLock()
	{
		Monitor.Enter(gxv());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void ExitLock()
	{
		Monitor.Exit(gxv());
	}

	/// <summary>
	/// Enters only when the lock exists and reports whether it did, so the caller knows whether a
	/// matching exit is needed.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryEnterLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Exits only when the lock exists and reports whether it did.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference first, then reports whether a lock object exists afterwards.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool InitializeLock()
	{
		AddLockReference();
		return IsLockInitialized();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void ReleaseLock()
	{
		RemoveLockReference();
	}

	/// <summary>
	/// Needs the lock to exist; otherwise nothing is allocated and 0 is returned. On success the
	/// buffer pointer is encoded into fha, fhb starts equal to it, fgz is 32, and 1 is returned.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (InitializeLock() == flag)
		{
			// 256 bytes from the process heap; fgz records it as 32 slots of 8 bytes.
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			// Only the encoded pointer is kept, so this buffer must be read through DecodePointer.
			fha = (delegate*<void>*)EncodePointer((void*)intPtr);
			fhb = fha;
			fgz = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same setup as _initatexit_m for the app-domain list, except that it returns 1 even when the
	/// lock could not be created and the list was not allocated.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (InitializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer((void*)intPtr);
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// Returns the handle of the module that contains ThisModule, used by ResolveMethodPointer.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		// The pointer value is really a metadata token: it is narrowed to int, resolved to a
		// method handle in this module, and that method's native entry point is returned as a
		// function pointer.
		return (delegate*<void*>)GetModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer().ToPointer();
	}
}
