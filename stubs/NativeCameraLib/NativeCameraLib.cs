// Stand-in for NativeCameraLib, the native library of DirectShow web cameras and PTP cameras that
// ManagedCameraLib's C++/CLI wrapper was linked with, and for the wrapper's native thunks
// (Module1). There is no DirectShow and no PTP device here: the camera count is 0, no camera
// opens, and the PTP library lists no camera. Memory for native objects comes from the heap.
using System;
using System.Runtime.InteropServices;

namespace NativeCameraLib
{
    /// <summary>
    /// A DirectShow camera. None can be opened here, so none exists.
    /// </summary>
    public struct DSCamera
    {
    }

    /// <summary>
    /// A PTP camera. The PTP library lists none here, so none exists.
    /// </summary>
    public struct PTPCameraInterface
    {
    }

    public struct PTPImage
    {
    }

    /// <summary>
    /// The PTP camera library; it finds no camera.
    /// </summary>
    public struct PTPCameraLib
    {
    }
}

/// <summary>
/// Forwards a camera's new-frame callback to its managed owner.
/// </summary>
public struct CameraCallbackHelper
{
}

/// <summary>
/// Base of CameraCallbackHelper.
/// </summary>
public struct mh
{
}

public static unsafe class Module1
{
    /// <summary>operator new</summary>
    public static void* @new(ulong size)
    {
        return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
    }

    /// <summary>operator delete</summary>
    public static void delete(void* memory)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    /// <summary>DSCamera::GetCameraCount: DirectShow lists no camera here.</summary>
    public static int avf()
    {
        return 0;
    }

    /// <summary>
    /// Opens DirectShow camera index at the given resolution (its largest one when
    /// isMaxResolution); null when there is no such camera, which here is always.
    /// </summary>
    public static NativeCameraLib.DSCamera* OpenDSCamera(int index, int width, int height, bool isMaxResolution)
    {
        return null;
    }

    /// <summary>PTPCameraLib::PTPCameraLib: a library that lists no camera.</summary>
    public static NativeCameraLib.PTPCameraLib* avu(NativeCameraLib.PTPCameraLib* lib)
    {
        return lib;
    }

    /// <summary>PTPCameraLib::GetCameraCount: the library lists no camera.</summary>
    public static int PTPCameraLibGetCameraCount(NativeCameraLib.PTPCameraLib* lib)
    {
        return 0;
    }

    /// <summary>PTPCameraLib::GetCamera: there is no camera at any index.</summary>
    public static NativeCameraLib.PTPCameraInterface* PTPCameraLibGetCamera(NativeCameraLib.PTPCameraLib* lib, int index)
    {
        throw NoCamera();
    }

    /// <summary>PTPCameraLib::~PTPCameraLib</summary>
    public static void avv(NativeCameraLib.PTPCameraLib* lib)
    {
    }

    /// <summary>CameraCallbackHelper::~CameraCallbackHelper</summary>
    public static void ail(mh* helper)
    {
    }

    // DirectShow cameras: the calls below need an open camera, which cannot exist here.

    public static int aux(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static int auy(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static double auu(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static double avm(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static void avn(NativeCameraLib.DSCamera* camera, double shutterSeconds) { throw NoCamera(); }
    public static int avo(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static void avp(NativeCameraLib.DSCamera* camera, int gain) { throw NoCamera(); }
    public static int auw(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static bool auv(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static void ave(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static void DSCameraSetFps(NativeCameraLib.DSCamera* camera, double fps) { throw NoCamera(); }
    public static string DSCameraGetName(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static void DSCameraCopyFrame(NativeCameraLib.DSCamera* camera, int conversion, bool flipVertically, byte* destination) { throw NoCamera(); }
    public static void DSCameraShowPropertiesDialog(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static void DSCameraStart(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }
    public static void DSCameraStop(NativeCameraLib.DSCamera* camera) { throw NoCamera(); }

    // PTP cameras: the library lists none, so none of these can be reached with a camera.

    public static int PTPCameraGetWidth(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static int PTPCameraGetHeight(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static string PTPCameraGetName(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static int PTPCameraGetIndex(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static bool PTPCameraGetExternalSync(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static void PTPCameraSetExternalSync(NativeCameraLib.PTPCameraInterface* camera, bool externalSync) { throw NoCamera(); }
    public static bool PTPCameraGetColorOutput(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static void PTPCameraSetColorOutput(NativeCameraLib.PTPCameraInterface* camera, bool colorOutput) { throw NoCamera(); }
    public static int PTPCameraGetPeriodMs(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static void PTPCameraSetPeriodMs(NativeCameraLib.PTPCameraInterface* camera, int periodMs) { throw NoCamera(); }
    public static void PTPCameraStart(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static void PTPCameraStop(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }
    public static void PTPCameraCopyFrame(NativeCameraLib.PTPCameraInterface* camera, byte* destination) { throw NoCamera(); }
    public static void PTPCameraRelease(NativeCameraLib.PTPCameraInterface* camera) { throw NoCamera(); }

    private static Exception NoCamera()
    {
        return new InvalidOperationException("There is no camera here.");
    }
}
