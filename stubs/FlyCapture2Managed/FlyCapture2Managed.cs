// Stand-in for the FlyCapture2 managed API (FlyCapture2Managed), which no registry serves: only
// the members 004's NorraTor FlyCapture2 driver calls, with the names as the driver writes them.
// It is a device SDK and finds no camera: the bus manager counts none, connecting to any camera
// fails with FC2Exception, and every call that needs a connected camera throws FC2Exception.
using System;

namespace FlyCapture2Managed
{
    public class FC2Exception : Exception
    {
        public FC2Exception(string message) : base(message) { }
    }

    public enum InterfaceType { GigE = 3 }
    public enum PropertyType { AutoExposure = 1, Shutter = 12, Gain = 13, FrameRate = 16 }
    public enum Mode { Mode0 = 0 }
    public enum PixelFormat { PixelFormatMono8 = 1 }

    public class ManagedMELREMEXGuid
    {
    }

    public class CameraInfo
    {
        public uint serialNumber;
        public string modelName;
    }

    public class CameraProperty
    {
        public bool present, absControl, onOff, autoManualMode;
        public float absValue;
    }

    public class CameraPropertyInfo
    {
        public bool present, onOffSupported;
        public float absMin, absMax;
    }

    public class TriggerMode
    {
        public bool onOff;
        public uint mode, parameter, polarity, source;
    }

    public class TriggerModeInfo
    {
        public bool present;
        public uint modeMask;
    }

    public class StrobeControl
    {
        public bool onOff;
        public uint polarity;
    }

    public class StrobeInfo
    {
        public bool present, onOffSupported, polaritySupported;
    }

    public struct EmbeddedImageInfoProperty
    {
        public bool available, onOff;
    }

    public class EmbeddedImageInfo
    {
        public EmbeddedImageInfoProperty timestamp;
    }

    public class Format7ImageSettings
    {
        public uint offsetX, offsetY, width, height;
    }

    public class Format7PacketInfo
    {
        public uint maxBytesPerPacket;
    }

    public class Format7Info
    {
        public uint maxWidth, maxHeight, offsetHStepSize, offsetVStepSize, imageHStepSize, imageVStepSize;
    }

    public class GigEImageSettings
    {
        public uint offsetX, offsetY, width, height;
    }

    public class GigEImageSettingsInfo
    {
        public uint maxWidth, maxHeight, offsetHStepSize, offsetVStepSize, imageHStepSize, imageVStepSize;
    }

    public struct TimeStamp
    {
        public long seconds;
        public uint microSeconds;
    }

    /// <summary>An image; an image that no camera filled is empty (0 x 0, no data).</summary>
    public unsafe class ManagedImage : IDisposable
    {
        public uint rows { get; private set; }
        public uint cols { get; private set; }
        /// <summary>
        /// Always null in this stub, so no image has pixel data.
        /// </summary>
        public byte* data { get { return null; } }
        public TimeStamp timeStamp { get; private set; }

        /// <summary>Converts the image into dest in the given format.</summary>
        public void Convert(PixelFormat format, ManagedImage dest)
        {
            dest.rows = rows;
            dest.cols = cols;
            dest.timeStamp = timeStamp;
        }

        public void Dispose() { }
    }

    /// <summary>The cameras on the buses: none here.</summary>
    public class ManagedBusManager : IDisposable
    {
        /// <summary>
        /// Always 0 in this stub, so no index is valid for GetCameraFromIndex.
        /// </summary>
        public uint GetNumOfCameras() { return 0; }

        public ManagedMELREMEXGuid GetCameraFromIndex(uint index) { throw new FC2Exception("No camera with index " + index + "."); }

        public InterfaceType GetInterfaceTypeFromGuid(ManagedMELREMEXGuid guid) { throw new FC2Exception("No camera with this GUID."); }

        public void Dispose() { }
    }

    /// <summary>A camera handle; it never connects, as no camera is there.</summary>
    public abstract class ManagedCameraBase : IDisposable
    {
        protected static FC2Exception NotConnected() { return new FC2Exception("Camera is not connected."); }

        public void Connect(ManagedMELREMEXGuid guid) { throw new FC2Exception("No camera with this GUID."); }
        public void Disconnect() { }
        public bool IsConnected() { return false; }
        public void Dispose() { }

        public CameraInfo GetCameraInfo() { throw NotConnected(); }
        public void StartCapture() { throw NotConnected(); }
        public void StopCapture() { throw NotConnected(); }
        public void RetrieveBuffer(ManagedImage image) { throw NotConnected(); }
        public CameraProperty GetProperty(PropertyType type) { throw NotConnected(); }
        public void SetProperty(CameraProperty property) { throw NotConnected(); }
        public CameraPropertyInfo GetPropertyInfo(PropertyType type) { throw NotConnected(); }
        public TriggerMode GetTriggerMode() { throw NotConnected(); }
        public void SetTriggerMode(TriggerMode mode) { throw NotConnected(); }
        public TriggerModeInfo GetTriggerModeInfo() { throw NotConnected(); }
        public CameraProperty GetTriggerDelay() { throw NotConnected(); }
        public void SetTriggerDelay(CameraProperty delay) { throw NotConnected(); }
        public CameraPropertyInfo GetTriggerDelayInfo() { throw NotConnected(); }
        public StrobeControl GetStrobe(uint source) { throw NotConnected(); }
        public void SetStrobe(StrobeControl strobe) { throw NotConnected(); }
        public StrobeInfo GetStrobeInfo(uint source) { throw NotConnected(); }
        public EmbeddedImageInfo GetEmbeddedImageInfo() { throw NotConnected(); }
        public void SetEmbeddedImageInfo(EmbeddedImageInfo info) { throw NotConnected(); }
        public void SetGPIOPinDirection(uint pin, uint direction) { throw NotConnected(); }
        public uint ReadRegister(uint address) { throw NotConnected(); }
        public void WriteRegister(uint address, uint value) { throw NotConnected(); }
    }

    public class ManagedCamera : ManagedCameraBase
    {
        public void GetFormat7Configuration(Format7ImageSettings settings, ref uint packetSize, ref float percentage) { throw NotConnected(); }
        public void SetFormat7Configuration(Format7ImageSettings settings, uint packetSize) { throw NotConnected(); }
        public Format7PacketInfo ValidateFormat7Settings(Format7ImageSettings settings, ref bool valid) { throw NotConnected(); }
        public Format7Info GetFormat7Info(Mode mode, ref bool supported) { throw NotConnected(); }
    }

    public class ManagedGigECamera : ManagedCameraBase
    {
        public GigEImageSettings GetGigEImageSettings() { throw NotConnected(); }
        public void SetGigEImageSettings(GigEImageSettings settings) { throw NotConnected(); }
        public GigEImageSettingsInfo GetGigEImageSettingsInfo() { throw NotConnected(); }
    }
}
