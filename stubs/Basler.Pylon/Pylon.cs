// Stand-in for Basler's pylon .NET API (Basler.Pylon), which no registry serves: only the members
// 004's Basler drivers call. It is a device SDK and finds no camera: CameraFinder.Enumerate lists
// none, so no Camera is ever made from a found device; a Camera made anyway has no device behind
// it, and each call that would reach the device throws a PylonException.
using System;
using System.Collections.Generic;

namespace Basler.Pylon
{
    public class PylonException : Exception
    {
        public PylonException(string message) : base(message) { }
    }

    public enum CameraInfoKey { ModelName, SerialNumber, DeviceType, PortID }

    public interface ICameraInfo
    {
        string this[CameraInfoKey key] { get; }
    }

    public enum DeviceAccessibilityInfo { OpenReadWrite, OpenReadOnly, NotReachable }

    public static class CameraFinder
    {
        /// <summary>The cameras pylon can reach: none here.</summary>
        public static List<ICameraInfo> Enumerate()
        {
            return new List<ICameraInfo>();
        }

        /// <summary>
        /// Gives NotReachable for any camera info in this stub, while pylon reports the device's
        /// actual accessibility.
        /// </summary>
        public static DeviceAccessibilityInfo GetDeviceAccessibilityInfo(ICameraInfo cameraInfo)
        {
            return DeviceAccessibilityInfo.NotReachable;
        }
    }

    public enum FloatValueCorrection { Nearest }
    public enum IntegerValueCorrection { Nearest }
    public enum GrabStrategy { OneByOne }
    public enum GrabLoop { ProvidedByStreamGrabber }
    public enum GrabStopReason { UserRequest }

    /// <summary>A parameter name; the typed names pick the parameter kind as in pylon.</summary>
    public class ParameterName
    {
        public ParameterName(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class FloatName : ParameterName { public FloatName(string name) : base(name) { } }
    public class IntegerName : ParameterName { public IntegerName(string name) : base(name) { } }
    public class BooleanName : ParameterName { public BooleanName(string name) : base(name) { } }
    public class EnumName : ParameterName { public EnumName(string name) : base(name) { } }

    /// <summary>
    /// A camera parameter. There is no device to read or write, so every call throws.
    /// </summary>
    public abstract class Parameter
    {
        private readonly string _name;

        internal Parameter(string name) { _name = name; }

        protected PylonException NoDevice() { return new PylonException("No camera device: cannot access parameter " + _name + "."); }
    }

    public sealed class FloatParameter : Parameter
    {
        internal FloatParameter(string name) : base(name) { }
        public double GetMinimum() { throw NoDevice(); }
        public double GetMaximum() { throw NoDevice(); }
        public double GetValueOrDefault(double defaultValue) { throw NoDevice(); }
        public double GetValuePercentOfRange() { throw NoDevice(); }
        public bool TrySetValuePercentOfRange(double percent) { throw NoDevice(); }
        public bool TrySetValue(double value, FloatValueCorrection correction) { throw NoDevice(); }
    }

    public sealed class IntegerParameter : Parameter
    {
        internal IntegerParameter(string name) : base(name) { }
        public long GetValueOrDefault(long defaultValue) { throw NoDevice(); }
        public double GetValuePercentOfRange() { throw NoDevice(); }
        public bool TrySetValuePercentOfRange(double percent) { throw NoDevice(); }
        public bool TrySetToMinimum() { throw NoDevice(); }
        public bool TrySetValue(long value) { throw NoDevice(); }
        public bool TrySetValue(long value, IntegerValueCorrection correction) { throw NoDevice(); }
    }

    public sealed class BooleanParameter : Parameter
    {
        internal BooleanParameter(string name) : base(name) { }
        public bool TrySetValue(bool value) { throw NoDevice(); }
        public void SetValue(bool value) { throw NoDevice(); }
    }

    public sealed class EnumParameter : Parameter
    {
        internal EnumParameter(string name) : base(name) { }
        public bool TrySetValue(string value) { throw NoDevice(); }
        public bool CanSetValue(string value) { throw NoDevice(); }
        public void SetValue(string value) { throw NoDevice(); }
    }

    public class ParameterCollection
    {
        public FloatParameter this[FloatName name] { get { return new FloatParameter(name.Name); } }
        public IntegerParameter this[IntegerName name] { get { return new IntegerParameter(name.Name); } }
        public BooleanParameter this[BooleanName name] { get { return new BooleanParameter(name.Name); } }
        public EnumParameter this[EnumName name] { get { return new EnumParameter(name.Name); } }
    }

    public class ImageGrabbedEventArgs : EventArgs
    {
        public IGrabResult GrabResult { get; internal set; }
    }

    public class GrabStopEventArgs : EventArgs
    {
        public GrabStopReason Reason { get; internal set; }
        public string ErrorMessage { get; internal set; }
    }

    public interface IChunkParameter
    {
        bool IsReadable { get; }
        long GetValue();
    }

    public interface IGrabResult
    {
        bool GrabSucceeded { get; }
        int Width { get; }
        int Height { get; }
        object PixelData { get; }
        int ErrorCode { get; }
        string ErrorDescription { get; }
        IChunkData ChunkData { get; }
    }

    public interface IChunkData
    {
        IChunkParameter this[IntegerName name] { get; }
    }

    public class StreamGrabber
    {
        public event EventHandler<ImageGrabbedEventArgs> ImageGrabbed;
        public event EventHandler<GrabStopEventArgs> GrabStopped;

        public void Start(GrabStrategy strategy, GrabLoop grabLoop) { throw new PylonException("No camera device: cannot grab."); }
        /// <summary>
        /// Does nothing in this stub; Start always throws, so no grab is ever running.
        /// </summary>
        public void Stop() { }
    }

    /// <summary>A pylon camera; opening it fails, as no device stands behind it.</summary>
    public class Camera : IDisposable
    {
        public Camera(ICameraInfo cameraInfo)
        {
            if (cameraInfo == null) throw new ArgumentNullException("cameraInfo");
            Parameters = new ParameterCollection();
            StreamGrabber = new StreamGrabber();
        }

        public event EventHandler<EventArgs> CameraOpened;
        public event EventHandler<EventArgs> ConnectionLost;

        public ParameterCollection Parameters { get; private set; }
        public StreamGrabber StreamGrabber { get; private set; }
        /// <summary>
        /// Fixed false in this stub, since Open always throws.
        /// </summary>
        public bool IsOpen { get { return false; } }

        public Camera Open() { throw new PylonException("No camera device: cannot open the camera."); }
        /// <summary>
        /// Close and Dispose do nothing in this stub, as no device was ever opened.
        /// </summary>
        public void Close() { }
        public void Dispose() { }
        public Version GetSfncVersion() { throw new PylonException("No camera device: no SFNC version."); }
        public void ExecuteSoftwareTrigger() { throw new PylonException("No camera device: cannot trigger."); }
    }

    public static class Configuration
    {
        /// <summary>Sets a camera up for continuous acquisition when it opens (a CameraOpened handler).</summary>
        public static void AcquireContinuous(object sender, EventArgs e)
        {
            throw new PylonException("No camera device: cannot configure acquisition.");
        }
    }

    /// <summary>Parameter names of the camera's standard feature set, with their string values.</summary>
    public static class PLCamera
    {
        public static readonly FloatName ExposureTime = new FloatName("ExposureTime");
        public static readonly FloatName ExposureTimeAbs = new FloatName("ExposureTimeAbs");
        public static readonly FloatName Gain = new FloatName("Gain");
        public static readonly IntegerName GainRaw = new IntegerName("GainRaw");
        public static readonly FloatName AcquisitionFrameRate = new FloatName("AcquisitionFrameRate");
        public static readonly FloatName AcquisitionFrameRateAbs = new FloatName("AcquisitionFrameRateAbs");
        public static readonly FloatName ResultingFrameRate = new FloatName("ResultingFrameRate");
        public static readonly FloatName ResultingFrameRateAbs = new FloatName("ResultingFrameRateAbs");
        public static readonly BooleanName AcquisitionFrameRateEnable = new BooleanName("AcquisitionFrameRateEnable");
        public static readonly IntegerName AcquisitionFrameCount = new IntegerName("AcquisitionFrameCount");
        public static readonly IntegerName Width = new IntegerName("Width");
        public static readonly IntegerName Height = new IntegerName("Height");
        public static readonly IntegerName OffsetX = new IntegerName("OffsetX");
        public static readonly IntegerName OffsetY = new IntegerName("OffsetY");
        public static readonly BooleanName CenterX = new BooleanName("CenterX");
        public static readonly BooleanName CenterY = new BooleanName("CenterY");
        public static readonly IntegerName SensorWidth = new IntegerName("SensorWidth");
        public static readonly IntegerName SensorHeight = new IntegerName("SensorHeight");
        public static readonly IntegerName GevSCPSPacketSize = new IntegerName("GevSCPSPacketSize");
        public static readonly IntegerName GevTimestampTickFrequency = new IntegerName("GevTimestampTickFrequency");
        public static readonly BooleanName ChunkModeActive = new BooleanName("ChunkModeActive");
        public static readonly BooleanName ChunkEnable = new BooleanName("ChunkEnable");
        public static readonly BooleanName LineInverter = new BooleanName("LineInverter");

        public static readonly ExposureAutoEnum ExposureAuto = new ExposureAutoEnum();
        public static readonly GainAutoEnum GainAuto = new GainAutoEnum();
        public static readonly GainSelectorEnum GainSelector = new GainSelectorEnum();
        public static readonly PixelFormatEnum PixelFormat = new PixelFormatEnum();
        public static readonly TriggerSelectorEnum TriggerSelector = new TriggerSelectorEnum();
        public static readonly TriggerModeEnum TriggerMode = new TriggerModeEnum();
        public static readonly TriggerSourceEnum TriggerSource = new TriggerSourceEnum();
        public static readonly TriggerActivationEnum TriggerActivation = new TriggerActivationEnum();
        public static readonly LineSelectorEnum LineSelector = new LineSelectorEnum();
        public static readonly LineModeEnum LineMode = new LineModeEnum();
        public static readonly LineSourceEnum LineSource = new LineSourceEnum();
        public static readonly ChunkSelectorEnum ChunkSelector = new ChunkSelectorEnum();
        public static readonly CounterSelectorEnum CounterSelector = new CounterSelectorEnum();
        public static readonly CounterEventSourceEnum CounterEventSource = new CounterEventSourceEnum();

        public sealed class ExposureAutoEnum : EnumName { internal ExposureAutoEnum() : base("ExposureAuto") { } public readonly string Off = "Off"; }
        public sealed class GainAutoEnum : EnumName { internal GainAutoEnum() : base("GainAuto") { } public readonly string Off = "Off"; }
        public sealed class GainSelectorEnum : EnumName { internal GainSelectorEnum() : base("GainSelector") { } public readonly string All = "All"; }
        public sealed class PixelFormatEnum : EnumName { internal PixelFormatEnum() : base("PixelFormat") { } public readonly string Mono8 = "Mono8"; }
        public sealed class TriggerModeEnum : EnumName { internal TriggerModeEnum() : base("TriggerMode") { } public readonly string Off = "Off", On = "On"; }
        public sealed class TriggerSourceEnum : EnumName { internal TriggerSourceEnum() : base("TriggerSource") { } public readonly string Software = "Software"; }
        public sealed class LineModeEnum : EnumName { internal LineModeEnum() : base("LineMode") { } public readonly string Input = "Input", Output = "Output"; }
        public sealed class LineSourceEnum : EnumName { internal LineSourceEnum() : base("LineSource") { } public readonly string ExposureActive = "ExposureActive"; }
        public sealed class CounterSelectorEnum : EnumName { internal CounterSelectorEnum() : base("CounterSelector") { } public readonly string Counter1 = "Counter1"; }
        public sealed class CounterEventSourceEnum : EnumName { internal CounterEventSourceEnum() : base("CounterEventSource") { } public readonly string FrameStart = "FrameStart"; }

        public sealed class TriggerSelectorEnum : EnumName
        {
            internal TriggerSelectorEnum() : base("TriggerSelector") { }
            public readonly string AcquisitionStart = "AcquisitionStart", FrameStart = "FrameStart", FrameBurstStart = "FrameBurstStart";
        }

        public sealed class TriggerActivationEnum : EnumName
        {
            internal TriggerActivationEnum() : base("TriggerActivation") { }
            public readonly string RisingEdge = "RisingEdge", FallingEdge = "FallingEdge";
        }

        public sealed class LineSelectorEnum : EnumName
        {
            internal LineSelectorEnum() : base("LineSelector") { }
            public readonly string Line1 = "Line1", Line2 = "Line2", Line3 = "Line3", Line4 = "Line4", Out1 = "Out1";
        }

        public sealed class ChunkSelectorEnum : EnumName
        {
            internal ChunkSelectorEnum() : base("ChunkSelector") { }
            public readonly string Timestamp = "Timestamp", Framecounter = "Framecounter", CounterValue = "CounterValue";
        }
    }

    public static class PLCameraInstance
    {
        public static readonly IntegerName MaxNumBuffer = new IntegerName("MaxNumBuffer");
    }

    public static class PLChunkData
    {
        public static readonly IntegerName ChunkTimestamp = new IntegerName("ChunkTimestamp");
        public static readonly IntegerName ChunkFramecounter = new IntegerName("ChunkFramecounter");
        public static readonly IntegerName ChunkCounterValue = new IntegerName("ChunkCounterValue");
    }
}
