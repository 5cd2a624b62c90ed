using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace ManagedCameraLib
{
    /// <summary>
    /// How a camera's YUV 4:1:1 frame is converted when copied out.
    /// </summary>
    public enum ImageConversionMethod
    {
        /// <summary>
        /// One byte of grey (the luma) per pixel.
        /// </summary>
        YUV411To8BitGray,
        /// <summary>
        /// Three bytes of colour per pixel.
        /// </summary>
        YUV411To8BitRGBData
    }

    /// <summary>
    /// The callback by which the native PTP camera hands over a received image.
    /// </summary>
    internal unsafe delegate void PTPImageDelegate(NativeCameraLib.PTPImage* image);

    public unsafe partial class WebCamera
    {
        /// <summary>
        /// Opens DirectShow camera index at width x height, or at its largest resolution when
        /// isMaxResolution is set. Throws CameraException when there is no such camera.
        /// </summary>
        public WebCamera(int index, int width, int height, bool isMaxResolution)
        {
            m_camera = Module1.OpenDSCamera(index, width, height, isMaxResolution);
            if (m_camera == null)
            {
                throw new CameraException("DirectShow camera " + index + " cannot be opened.");
            }
        }

        public string CameraName
        {
            get { return Module1.DSCameraGetName(m_camera); }
        }

        /// <summary>
        /// Copies the last frame into destination, converted as method says, flipped upside down
        /// when flipVertically is set (DirectShow frames come bottom row first).
        /// </summary>
        public void CopyFrameData(ImageConversionMethod method, bool flipVertically, byte[] destination)
        {
            fixed (byte* pointer = destination)
            {
                Module1.DSCameraCopyFrame(m_camera, (int)method, flipVertically, pointer);
            }
        }

        public void DisplayCameraPropertiesDialog()
        {
            Module1.DSCameraShowPropertiesDialog(m_camera);
        }

        public void StartCamera()
        {
            Module1.DSCameraStart(m_camera);
        }

        public void StopCamera()
        {
            Module1.DSCameraStop(m_camera);
        }
    }

    public unsafe partial class ManagedPTPCamera
    {
        public int Width
        {
            get { return Module1.PTPCameraGetWidth(m_cam); }
        }

        public int Height
        {
            get { return Module1.PTPCameraGetHeight(m_cam); }
        }

        public string Name
        {
            get { return Module1.PTPCameraGetName(m_cam); }
        }

        public int Index
        {
            get { return Module1.PTPCameraGetIndex(m_cam); }
        }

        /// <summary>
        /// Whether frames are triggered from outside rather than every PeriodMs.
        /// </summary>
        public bool ExternalSync
        {
            get { return Module1.PTPCameraGetExternalSync(m_cam); }
            set { Module1.PTPCameraSetExternalSync(m_cam, value); }
        }

        public bool ColorOutput
        {
            get { return Module1.PTPCameraGetColorOutput(m_cam); }
            set { Module1.PTPCameraSetColorOutput(m_cam, value); }
        }

        public int PeriodMs
        {
            get { return Module1.PTPCameraGetPeriodMs(m_cam); }
            set { Module1.PTPCameraSetPeriodMs(m_cam, value); }
        }

        public void StartCamera()
        {
            Module1.PTPCameraStart(m_cam);
        }

        public void StopCamera()
        {
            Module1.PTPCameraStop(m_cam);
        }

        /// <summary>
        /// Copies the last received frame into destination.
        /// </summary>
        public void CopyFrame(byte[] destination)
        {
            fixed (byte* pointer = destination)
            {
                Module1.PTPCameraCopyFrame(m_cam, pointer);
            }
        }

        /// <summary>
        /// Releases the native camera; a second call does nothing.
        /// </summary>
        private void biv()
        {
            if (m_cam != null)
            {
                Module1.PTPCameraRelease(m_cam);
                Module1.delete(m_cam);
                m_cam = null;
            }
        }
    }

    public unsafe partial class ManagedAOSCamera
    {
        /// <summary>
        /// Width of the sensor window read out, in pixels.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Height of the sensor window read out, in pixels.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Records frames into the camera's memory until a stop is requested, then reports them
        /// as exposed. Without the high-speed camera SDK no frame is recorded.
        /// </summary>
        private void HighSpeedCaptureThread()
        {
            while (!_isThreadStopRequested)
            {
                Thread.Sleep(1);
            }
            raise_OnFramesExposed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops capturing and releases the native camera.
        /// </summary>
        private void awi()
        {
            CloseCapture();
            if (_aosCam != null)
            {
                Module1.delete(_aosCam);
                _aosCam = null;
            }
        }
    }

    public unsafe partial class ManagedAOSCameraLib
    {
        public ManagedAOSCameraLib()
        {
            m_IPAddresses = new List<string>();
        }

        /// <summary>
        /// Lists the IPv4 addresses of this machine's network adapters (loopback left out), which
        /// GetNetworkAdapterIP then numbers from 1, and returns how many there are.
        /// </summary>
        public int GetNumberOfNetworkCards()
        {
            var addresses = new List<string>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation unicast in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (unicast.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(unicast.Address))
                    {
                        addresses.Add(unicast.Address.ToString());
                    }
                }
            }
            m_IPAddresses = addresses;
            return addresses.Count;
        }

        /// <summary>
        /// Frees the camera-name buffers; a second call does nothing.
        /// </summary>
        private void awk()
        {
            if (m_cameraNames != null)
            {
                for (int i = 0; i < cameraNamesLen; i++)
                {
                    Module1.delete(m_cameraNames[i]);
                }
                Module1.delete(m_cameraNames);
                m_cameraNames = null;
            }
        }
    }
}

namespace ManagedCameraLib
{
    public unsafe partial class ManagedPTPCamera
    {
        internal ManagedPTPCamera(NativeCameraLib.PTPCameraInterface* camera)
        {
            m_cam = camera;
        }
    }

    public unsafe partial class ManagedPTPCameraLib
    {
        /// <summary>
        /// The PTP cameras the library has found.
        /// </summary>
        public ManagedPTPCamera[] GetCameras()
        {
            var cameras = new ManagedPTPCamera[Module1.PTPCameraLibGetCameraCount(_nativeLib)];
            for (int i = 0; i < cameras.Length; i++)
            {
                cameras[i] = new ManagedPTPCamera(Module1.PTPCameraLibGetCamera(_nativeLib, i));
            }
            return cameras;
        }
    }
}
