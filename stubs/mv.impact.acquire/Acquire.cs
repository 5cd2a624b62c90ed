// Stand-in for MATRIX VISION's mvIMPACT Acquire .NET API (mv.impact.acquire), which no registry
// serves: only the members 004's MVCamera calls. It is a device SDK and finds no camera: the
// DeviceManager lists none, so no Device exists; a device's properties hold what is written to
// them, and opening, acquiring and requests need the hardware and fail with an ImpactAcquireException.
using System;

namespace mv.impact.acquire
{
    public class ImpactAcquireException : Exception
    {
        public ImpactAcquireException(string message) : base(message) { }
    }

    /// <summary>A device or driver property: read, write and its limits.</summary>
    public class Property<T>
    {
        private T _value;

        public T minValue { get; internal set; }
        public T maxValue { get; internal set; }

        public T read() { return _value; }
        public void write(T value) { _value = value; }
    }

    public enum TAutoExposureControl { aecOff = 0 }
    public enum TAutoGainControl { agcOff = 0 }
    public enum TImageBufferPixelFormat { ibpfMono8 = 1 }
    public enum TCameraTriggerMode { ctmContinuous = 0, ctmOnFallingEdge = 4, ctmOnRisingEdge = 5 }

    public static class DeviceManager
    {
        /// <summary>The number of devices the driver found: none here.</summary>
        public static int deviceCount { get { return 0; } }

        public static Device getDevice(int index)
        {
            throw new ImpactAcquireException("No device with index " + index + ".");
        }
    }

    public class Device
    {
        internal Device()
        {
            serial = new Property<string>();
            family = new Property<string>();
        }

        public Property<string> serial { get; private set; }
        public Property<string> family { get; private set; }
        public bool isOpen { get; private set; }

        public void open() { throw new ImpactAcquireException("The device cannot be opened: no hardware."); }
        public void close() { isOpen = false; }
    }

    /// <summary>The settings of a mvBlueFOX camera.</summary>
    public class CameraSettingsBlueFOX
    {
        public CameraSettingsBlueFOX(Device device)
        {
            if (device == null) throw new ArgumentNullException("device");
            expose_us = new Property<int>();
            gain_dB = new Property<double>();
            autoExposeControl = new Property<TAutoExposureControl>();
            autoGainControl = new Property<TAutoGainControl>();
            pixelFormat = new Property<TImageBufferPixelFormat>();
            triggerMode = new Property<TCameraTriggerMode>();
        }

        public Property<int> expose_us { get; private set; }
        public Property<double> gain_dB { get; private set; }
        public Property<TAutoExposureControl> autoExposeControl { get; private set; }
        public Property<TAutoGainControl> autoGainControl { get; private set; }
        public Property<TImageBufferPixelFormat> pixelFormat { get; private set; }
        public Property<TCameraTriggerMode> triggerMode { get; private set; }
    }

    /// <summary>A captured image request and its info.</summary>
    public class Request
    {
        internal Request()
        {
            imageData = new Property<IntPtr>();
            imageWidth = new Property<int>();
            imageHeight = new Property<int>();
            infoFrameNr = new Property<long>();
            infoTimeStamp_us = new Property<long>();
        }

        public bool isOK { get; internal set; }
        public Property<IntPtr> imageData { get; private set; }
        public Property<int> imageWidth { get; private set; }
        public Property<int> imageHeight { get; private set; }
        public Property<long> infoFrameNr { get; private set; }
        public Property<long> infoTimeStamp_us { get; private set; }
    }
}

namespace mv.impact.acquire.helper
{
    public class RequestReadyEventData : IDisposable
    {
        public Request request { get; internal set; }

        public void Dispose() { }
    }

    public class RequestReadyEventArgs : EventArgs
    {
        public RequestReadyEventData data { get; internal set; }
    }

    /// <summary>Queues image requests to a device and reports each one that is ready.</summary>
    public class RequestProvider
    {
        public RequestProvider(Device device)
        {
            if (device == null) throw new ArgumentNullException("device");
        }

        public event EventHandler<RequestReadyEventArgs> onRequestReady;

        public void acquisitionStart() { throw new ImpactAcquireException("Acquisition cannot start: no hardware."); }
        public void acquisitionStop() { }
    }
}
