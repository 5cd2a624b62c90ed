// Stand-in for IDS's uEye .NET API (uEyeDotNet), which no registry serves: only the members 004's
// IDSCamera calls. It is a device SDK and finds no camera: the camera list is empty, Init fails
// with NoSuccess, and every call on a camera that was not initialised answers InvalidCameraHandle
// with empty outputs, as the SDK does for a handle without a camera.
using System;
using System.Drawing;
using uEye.Defines;
using uEye.Defines.IO;
using uEye.Types;

namespace uEye.Defines
{
    public enum Status
    {
        NoSuccess = -1,
        Success = 0,
        InvalidCameraHandle = 1,
        NotSupported = 155,
    }

    public enum ColorMode { Mono8 = 6 }

    public enum TriggerMode { Off = 0, Hi_Lo = 1, Lo_Hi = 2, Continuous = 0x1000 }

    [Flags]
    public enum DeviceEnumeration { UseDeviceID = 0x8000 }

    public enum TemperatureStatus { Normal = 0 }
}

namespace uEye.Defines.IO
{
    [Flags]
    public enum GPIO { Off = 0, Number1 = 1, Number2 = 2, Number3 = 4, Number4 = 8, Number5 = 16, Number6 = 32 }

    [Flags]
    public enum GPIOConfiguration { Input = 1, TriggerInput = 4 }

    public enum State { Low = 0 }

    public enum PwmMode { Off = 0, SignalsGpio1 = 1, SignalsGpio2 = 2, EightBit = 4 }
}

namespace uEye.Types
{
    public class CameraInformation
    {
        public int DeviceID { get; set; }
        public bool InUse { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
    }

    public class ImageInfo
    {
        public ulong FrameNumber { get; set; }
        public Size ImageSize { get; set; }
        public DateTime TimestampSystem { get; set; }
        public ulong TimestampTick { get; set; }
    }

    public class Range<T>
    {
        public T Minimum { get; set; }
        public T Maximum { get; set; }
        public T Increment { get; set; }
    }
}

namespace uEye.Info
{
    public static class Camera
    {
        /// <summary>The connected cameras: none here.</summary>
        public static Status GetCameraList(out CameraInformation[] cameraList)
        {
            cameraList = new CameraInformation[0];
            return Status.Success;
        }
    }
}

namespace uEye
{
    /// <summary>
    /// A uEye camera handle. Init finds no camera, so the handle stays empty and its calls answer
    /// InvalidCameraHandle.
    /// </summary>
    public class Camera
    {
        internal const Status NoCamera = Status.InvalidCameraHandle;

        public Camera()
        {
            Memory = new CameraMemory();
            Information = new CameraInformationFeature();
            Trigger = new CameraTrigger();
            IO = new CameraIO();
            Acquisition = new CameraAcquisition();
            Timing = new CameraTiming();
            Gain = new CameraGain();
            Size = new CameraSize();
            PixelFormat = new CameraPixelFormat();
            AutoFeatures = new CameraAutoFeatures();
            Device = new CameraDevice();
        }

        /// <summary>
        /// Never raised here, since no frame is ever captured. A camera that captures would raise
        /// it once per frame.
        /// </summary>
        public event EventHandler EventFrame;

        public bool IsOpened { get { return false; } }

        /// <summary>
        /// The id is ignored and Init always fails. The SDK uses it to pick the camera to open.
        /// </summary>
        public Status Init(int id) { return Status.NoSuccess; }
        public Status Exit() { return Status.Success; }

        public CameraMemory Memory { get; private set; }
        public CameraInformationFeature Information { get; private set; }
        public CameraTrigger Trigger { get; private set; }
        public CameraIO IO { get; private set; }
        public CameraAcquisition Acquisition { get; private set; }
        public CameraTiming Timing { get; private set; }
        public CameraGain Gain { get; private set; }
        public CameraSize Size { get; private set; }
        public CameraPixelFormat PixelFormat { get; private set; }
        public CameraAutoFeatures AutoFeatures { get; private set; }
        public CameraDevice Device { get; private set; }
    }

    public class CameraMemory
    {
        public Status Allocate() { return Camera.NoCamera; }
        public Status Free(int[] ids) { return Camera.NoCamera; }
        public Status GetActive(out int id) { id = 0; return Camera.NoCamera; }
        public Status GetList(out int[] ids) { ids = new int[0]; return Camera.NoCamera; }
        public Status Lock(int id) { return Camera.NoCamera; }
        public Status Unlock(int id) { return Camera.NoCamera; }
        public Status ToIntPtr(int id, out IntPtr memory) { memory = IntPtr.Zero; return Camera.NoCamera; }
    }

    public class CameraInformationFeature
    {
        public Status GetImageInfo(int memId, out ImageInfo info) { info = null; return Camera.NoCamera; }
    }

    public class CameraTrigger
    {
        public Status Get(out TriggerMode mode) { mode = TriggerMode.Off; return Camera.NoCamera; }
        public Status Set(TriggerMode mode) { return Camera.NoCamera; }
    }

    public class CameraIO
    {
        public CameraIO()
        {
            Gpio = new CameraGpio();
            Pwm = new CameraPwm();
        }

        public CameraGpio Gpio { get; private set; }
        public CameraPwm Pwm { get; private set; }
    }

    public class CameraGpio
    {
        public Status GetConfiguration(GPIO gpio, out GPIOConfiguration supported, out GPIOConfiguration configuration, out State state)
        {
            supported = 0;
            configuration = 0;
            state = State.Low;
            return Camera.NoCamera;
        }

        public Status SetConfiguration(GPIO gpio, GPIOConfiguration configuration) { return Camera.NoCamera; }
    }

    public class CameraPwm
    {
        public Status GetSupported(out GPIO supported) { supported = GPIO.Off; return Camera.NoCamera; }
        public Status SetMode(PwmMode mode) { return Camera.NoCamera; }
        public Status GetParams(out double frequency, out double dutyCycle) { frequency = 0; dutyCycle = 0; return Camera.NoCamera; }
        public Status SetParams(double frequency, double dutyCycle) { return Camera.NoCamera; }
        public Status GetFrequencyRange(out Range<double> range) { range = null; return Camera.NoCamera; }
        public Status GetDutyCycleRange(out Range<double> range) { range = null; return Camera.NoCamera; }
    }

    public class CameraAcquisition
    {
        public Status Capture() { return Camera.NoCamera; }
        public Status Stop() { return Camera.NoCamera; }
    }

    public class CameraTiming
    {
        public CameraTiming()
        {
            Exposure = new CameraExposure();
            Framerate = new CameraFramerate();
            PixelClock = new CameraPixelClock();
        }

        public CameraExposure Exposure { get; private set; }
        public CameraFramerate Framerate { get; private set; }
        public CameraPixelClock PixelClock { get; private set; }

        public Status Optimal(int testPeriodMs, out int pixelClock, out double framerate)
        {
            pixelClock = 0;
            framerate = 0;
            return Camera.NoCamera;
        }
    }

    public class CameraExposure
    {
        public bool Supported { get { return false; } }
        public Status Get(out double exposureMs) { exposureMs = 0; return Camera.NoCamera; }
        public Status GetRange(out Range<double> range) { range = null; return Camera.NoCamera; }
        public Status Set(double exposureMs) { return Camera.NoCamera; }
    }

    public class CameraFramerate
    {
        public Status Get(out double fps) { fps = 0; return Camera.NoCamera; }
        public Status GetFrameRateRange(out Range<double> range) { range = null; return Camera.NoCamera; }
        public Status Set(double fps) { return Camera.NoCamera; }
    }

    public class CameraPixelClock
    {
        public Status GetRange(out Range<int> range) { range = null; return Camera.NoCamera; }
        public Status GetList(out int[] pixelClocks) { pixelClocks = new int[0]; return Camera.NoCamera; }
        public Status Set(int pixelClock) { return Camera.NoCamera; }
    }

    public class CameraGain
    {
        public CameraGain() { Hardware = new CameraHardwareGain(); }

        public CameraHardwareGain Hardware { get; private set; }
    }

    public class CameraHardwareGain
    {
        public CameraHardwareGain() { Scaled = new CameraScaledGain(); }

        public CameraScaledGain Scaled { get; private set; }

        public Status GetSupported(out bool master, out bool red, out bool green, out bool blue)
        {
            master = red = green = blue = false;
            return Camera.NoCamera;
        }
    }

    public class CameraScaledGain
    {
        public Status GetMaster(out int gain) { gain = 0; return Camera.NoCamera; }
        public Status SetMaster(int gain) { return Camera.NoCamera; }
    }

    public class CameraSize
    {
        public CameraSize() { AOI = new CameraAoi(); }

        public CameraAoi AOI { get; private set; }
    }

    public class CameraAoi
    {
        public Status Get(out Rectangle aoi) { aoi = Rectangle.Empty; return Camera.NoCamera; }
        public Status GetOriginal(out Rectangle aoi) { aoi = Rectangle.Empty; return Camera.NoCamera; }
        public Status GetPosRange(out Range<int> x, out Range<int> y) { x = y = null; return Camera.NoCamera; }
        public Status GetSizeRange(out Range<int> width, out Range<int> height) { width = height = null; return Camera.NoCamera; }
        public Status Set(Rectangle aoi) { return Camera.NoCamera; }
    }

    public class CameraPixelFormat
    {
        public Status Set(ColorMode mode) { return Camera.NoCamera; }
    }

    public class CameraAutoFeatures
    {
        public CameraAutoFeatures() { Software = new CameraSoftwareAutoFeatures(); }

        public CameraSoftwareAutoFeatures Software { get; private set; }
    }

    public class CameraSoftwareAutoFeatures
    {
        public CameraSoftwareAutoFeatures()
        {
            Framerate = new CameraAutoFeature();
            Gain = new CameraAutoFeature();
            Shutter = new CameraAutoFeature();
        }

        public CameraAutoFeature Framerate { get; private set; }
        public CameraAutoFeature Gain { get; private set; }
        public CameraAutoFeature Shutter { get; private set; }
    }

    public class CameraAutoFeature
    {
        public bool Supported { get { return false; } }
        public Status SetEnable(bool enable) { return Camera.NoCamera; }
    }

    public class CameraDevice
    {
        public CameraDevice() { Feature = new CameraDeviceFeature(); }

        public CameraDeviceFeature Feature { get; private set; }
    }

    public class CameraDeviceFeature
    {
        public CameraDeviceFeature() { Temperature = new CameraTemperature(); }

        public CameraTemperature Temperature { get; private set; }
    }

    public class CameraTemperature
    {
        public CameraTemperature() { Status = new CameraTemperatureStatus(); }

        public CameraTemperatureStatus Status { get; private set; }
    }

    public class CameraTemperatureStatus
    {
        public bool Supported { get { return false; } }
        public Defines.Status Get(out TemperatureStatus status) { status = TemperatureStatus.Normal; return Camera.NoCamera; }
    }
}
