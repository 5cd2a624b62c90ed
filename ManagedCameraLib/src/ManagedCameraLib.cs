/*
 * Wraps native camera objects for managed callers. Each wrapper class holds raw pointers to native
 * objects, and its properties call into Module1 on every access instead of caching values. Frame
 * notifications reach subscribers through OnNewFrame events. Each wrapper's Dispose(bool) ignores
 * the disposing flag and makes the same call either way, and none of these classes declares a
 * finalizer, so callers must dispose them explicitly. ManagedAOSCamera runs a background thread
 * that raises frame events until CloseCapture signals it through a volatile flag and joins it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace ManagedCameraLib
{
    /// <summary>
    /// Error type thrown by the wrappers, for example when a network adapter index is out of range.
    /// </summary>
    public class CameraException : Exception
    {
        public CameraException(string msg) : base(msg)
        {
        }
    }

    /// <summary>
    /// Carries the WebCamera that raised a frame event, so one handler can serve several cameras.
    /// </summary>
    public class CameraEventArgs : EventArgs
    {
        private WebCamera device;

        public CameraEventArgs(WebCamera device)
        {
            Device = device;
        }

        public WebCamera Device
        {
            get { return device; }
            set { device = value; }
        }
    }

    /// <summary>
    /// Holds an ANSI copy of a string in unmanaged HGlobal memory until Dispose frees it; a null
    /// string allocates nothing and leaves the pointer zero.
    /// </summary>
    public class StringToChar : IDisposable
    {
        private bool empty;
        private IntPtr ptr;

        public StringToChar(string str)
        {
            // Recorded once here and used by FreeString to skip freeing when nothing was
            // allocated.
            empty = str == null;
            if (!empty)
            {
                ptr = Marshal.StringToHGlobalAnsi(str);
            }
        }

        private void FreeString()
        {
            if (!empty)
            {
                Marshal.FreeHGlobal(ptr);
                // Zeroing the pointer keeps a freed block's address from lingering in the field.
                ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Only the disposing path frees memory; there is no finalizer, so an undisposed instance
        /// keeps its allocation.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeString();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public unsafe partial class ManagedAOSCamera : IDisposable
    {
        /// <summary>
        /// Native camera object owned by this wrapper; its lifetime is handled in the class's other
        /// partial parts.
        /// </summary>
        private CCaPIICam* _aosCam;
        private Thread _captureThread;
        /// <summary>
        /// Volatile so the capture thread sees CloseCapture's stop request without caching the
        /// flag.
        /// </summary>
        private volatile bool _isThreadStopRequested;

        public event EventHandler OnNewFrame;

        public event EventHandler OnFramesExposed;

        /// <summary>
        /// Estimates a frame-rate ceiling from frame size and clamps it to 8..100000. For 640x480:
        /// rowTime = 160*2.427e-9 + 1.38e-7 = 5.2632e-7; 480*rowTime + 3.2e-6 = 2.558336e-4; 1/that
        /// is about 3908.8, truncated to 3908.
        /// </summary>
        public int GetMaxFps()
        {
            double rowTime = Width * 0.25 * 2.427e-09 + 1.38e-07;
            double fps = 1.0 / (Height * rowTime + 3.2e-06);
            return (int)Math.Max(8.0, Math.Min(100000.0, fps));
        }

        protected void raise_OnNewFrame(object sender, EventArgs e)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            EventHandler handler = OnNewFrame;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void raise_OnFramesExposed(object sender, EventArgs e)
        {
            EventHandler handler = OnFramesExposed;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Starts a capture thread only if none exists; a second call while one runs does nothing.
        /// </summary>
        private void OpenLiveCapture()
        {
            if (_captureThread == null)
            {
                _captureThread = new Thread(LiveCaptureThread);
                _captureThread.Start();
            }
        }

        private void OpenHighSpeedCapture()
        {
            if (_captureThread == null)
            {
                _captureThread = new Thread(HighSpeedCaptureThread);
                _captureThread.Start();
            }
        }

        /// <summary>
        /// Sets the stop flag, waits for the thread to exit, then clears the flag so a later Open
        /// call can start a fresh thread. It must not run on the capture thread itself, since Join
        /// on the current thread never returns.
        /// </summary>
        private void CloseCapture()
        {
            if (_captureThread != null)
            {
                _isThreadStopRequested = true;
                _captureThread.Join();
                _captureThread = null;
                _isThreadStopRequested = false;
            }
        }

        /// <summary>
        /// Loops until the stop flag is set, raising OnNewFrame on each pass; handlers run on this
        /// background thread, not the caller's.
        /// </summary>
        private void LiveCaptureThread()
        {
            while (!_isThreadStopRequested)
            {
                CaptureFrameAndNotify(0);
            }
        }

        private void CaptureFrameAndNotify(int frame)
        {
            EventHandler handler = OnNewFrame;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            awi();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public unsafe partial class ManagedAOSCameraLib : IDisposable
    {
        /// <summary>
        /// One-based lookup list for adapter addresses: networkID 1 maps to index 0.
        /// </summary>
        private List<string> m_IPAddresses;
        private sbyte** m_cameraNames;
        private static int cameraNamesLen;
        private static int cameraNameLen;

        /// <summary>
        /// Sets the static name-buffer sizes once, before the type is first used.
        /// </summary>
        static ManagedAOSCameraLib()
        {
            cameraNameLen = 40;
            cameraNamesLen = 50;
        }

        public string GetNetworkAdapterIP(int networkID)
        {
            // An ID beyond the cached count first calls GetNumberOfNetworkCards, then the bounds
            // are checked again against m_IPAddresses.Count.
            if (networkID > m_IPAddresses.Count)
            {
                GetNumberOfNetworkCards();
            }
            if (networkID > 0 && networkID <= m_IPAddresses.Count)
            {
                return m_IPAddresses[networkID - 1];
            }
            // Reached for zero, negative, or still-too-large IDs.
            throw new CameraException("networkID out of bounds");
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            awk();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public unsafe partial class WebCamera : IDisposable
    {
        private NativeCameraLib.DSCamera* m_camera;
        private CameraCallbackHelper* m_callbackHelper;

        public event EventHandler<CameraEventArgs> OnNewFrame;

        public int Width
        {
            // Read from the native camera on every access; the value is not cached.
            get { return Module1.aux(m_camera); }
        }

        public int Height
        {
            get { return Module1.auy(m_camera); }
        }

        public double FPS
        {
            get { return Module1.auu(m_camera); }
            set { Module1.DSCameraSetFps(m_camera, value); }
        }

        /// <summary>
        /// Converts between native seconds and milliseconds: setting 20 passes 0.02 to the native
        /// setter, and a native 0.02 reads back as 20.
        /// </summary>
        public double ShutterMs
        {
            get { return Module1.avm(m_camera) * 1000.0; }
            set { Module1.avn(m_camera, value / 1000.0); }
        }

        public int Gain
        {
            get { return Module1.avo(m_camera); }
            set { Module1.avp(m_camera, value); }
        }

        public int Index
        {
            get { return Module1.auw(m_camera); }
        }

        public bool IsCameraRunning
        {
            get { return Module1.auv(m_camera); }
        }

        public static int CameraCount
        {
            get { return Module1.avf(); }
        }

        protected void raise_OnNewFrame(object sender, CameraEventArgs e)
        {
            EventHandler<CameraEventArgs> handler = OnNewFrame;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Stops a live camera before releasing it, then releases the camera before the callback
        /// helper. Each pointer is nulled after deletion, so repeated calls skip the released
        /// parts.
        /// </summary>
        private void ReleaseCamera()
        {
            if (m_camera != null)
            {
                StopCamera();
            }
            NativeCameraLib.DSCamera* camera = m_camera;
            if (camera != null)
            {
                Module1.ave(camera);
                Module1.delete(camera);
                m_camera = null;
            }
            CameraCallbackHelper* helper = m_callbackHelper;
            if (helper != null)
            {
                Module1.ail((mh*)helper);
                Module1.delete(helper);
                m_callbackHelper = null;
            }
        }

        /// <summary>
        /// Wraps this WebCamera in CameraEventArgs and raises OnNewFrame through a local copy of
        /// the delegate.
        /// </summary>
        private void RaiseOnNewFrameEvent(NativeCameraLib.DSCamera* pCamera)
        {
            CameraEventArgs args = new CameraEventArgs(this);
            EventHandler<CameraEventArgs> handler = OnNewFrame;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Releases native resources whatever the disposing flag says.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            ReleaseCamera();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public unsafe partial class ManagedPTPCamera : IDisposable
    {
        private NativeCameraLib.PTPCameraInterface* m_cam;
        private PTPImageDelegate m_del;
        private NativeCameraLib.PTPImage* m_lastReceivedImage;

        public event EventHandler OnNewFrame;

        protected void raise_OnNewFrame(object sender, EventArgs e)
        {
            EventHandler handler = OnNewFrame;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            biv();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public unsafe partial class ManagedPTPCameraLib : IDisposable
    {
        private NativeCameraLib.PTPCameraLib* _nativeLib;

        public ManagedPTPCameraLib()
        {
            // Allocates 32 bytes of native memory, then constructs the library object in it
            // through Module1.avu.
            NativeCameraLib.PTPCameraLib* memory = (NativeCameraLib.PTPCameraLib*)Module1.@new(32UL);
            bool constructed = false;
            NativeCameraLib.PTPCameraLib* lib;
            try
            {
                // A null allocation yields a null library pointer instead of calling the
                // constructor.
                lib = memory != null ? Module1.avu(memory) : null;
                constructed = true;
            }
            finally
            {
                // If construction throws, the raw block is deleted here and the exception
                // propagates, so no half-built object is kept.
                if (!constructed)
                {
                    Module1.delete(memory);
                }
            }
            _nativeLib = lib;
        }

        /// <summary>
        /// Releases the native library and then deletes it; nulling the field makes a second call a
        /// no-op.
        /// </summary>
        private void ReleaseNativeLib()
        {
            NativeCameraLib.PTPCameraLib* lib = _nativeLib;
            if (lib != null)
            {
                Module1.avv(lib);
                Module1.delete(lib);
                _nativeLib = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            ReleaseNativeLib();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/// <summary>
/// Fixed-size opaque block: Size sets the byte size, and the single private field at offset 0 is
/// never read by managed code here.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 160)]
[NativeCppClass]
[UnsafeValueType]
internal struct CAM_HW_CaPII
{
    [FieldOffset(0)]
    private int data;
}

[StructLayout(LayoutKind.Explicit, Size = 128)]
[UnsafeValueType]
[NativeCppClass]
internal struct CAM_PARMS_CaPII
{
    [FieldOffset(0)]
    private int data;
}

/// <summary>
/// Sequential layout with an explicit 64-byte size; ManagedAOSCamera refers to this type only
/// through a pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
[UnsafeValueType]
internal struct CCaPIICam
{
    private long data;
}

[StructLayout(LayoutKind.Explicit, Size = 388)]
[NativeCppClass]
[UnsafeValueType]
internal struct CaPII_CAM_MULTIBUF
{
    [FieldOffset(0)]
    private int data;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct CaPII_CAM_STATUS
{
    [FieldOffset(0)]
    private int data;
}
