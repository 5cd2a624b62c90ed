// Stand-in for Allied Vision's UniAPI .NET assemblies (UniControlNet, UniFoundationNet,
// UniTransformNet), which no registry serves: only the members 004's AvtCamera calls, one
// assembly for the three namespaces. It is a device SDK and finds no camera: the camera list is
// empty, so no UniCamera stands for a device, and every call that needs a camera throws
// UniControlException.
using System;
using AlliedVisionTech.UniFoundationNet;

namespace AlliedVisionTech.UniFoundationNet
{
    public enum enUniColorCode { UniColorMono8 = 0 }

    public enum enUniInterfaceType { UniInterfaceFW = 0, UniInterfaceETH = 1 }

    public enum enUniFeature
    {
        UniFeatureAGC_ExposureTimeAbs,
        UniFeatureGainRaw,
        UniFeatureGainDualnitrogen,
        UniFeatureDeviceStreamChannelPacketsize,
        UniFeatureDeviceEnableFirewirecyclesynch,
        UniFeatureDeviceFirewirecyclesynchburstcount,
        UniFeatureDeviceEnableHardsynchframestart,
        UniFeatureCommandsFirewiresendcyclesynchburst,
    }

    public enum enUniFeatureState { UniFeatureOFF = 0, UniFeatureON = 1, UniFeatureReadWrite = 2 }

    public enum enUniStopOption { UniGrabStopFinalizeFrame = 0 }

    public enum enInputMode { UniInputOFF = 0, UniInputTrigger = 1 }

    public enum enOutputMode { UniOutputTriggerable = 1 }

    public enum enUniSISType { UniSISTypeNone = 0 }
}

namespace AlliedVisionTech.UniControlNet
{
    public class UniControlException : Exception
    {
        public UniControlException(string message) : base(message) { }
    }

    public delegate void UniFrameEventHandler();

    public struct UniInputPin
    {
        public enInputMode InputMode;
        public bool Polarity;
    }

    public struct UniOutputPin
    {
        public enOutputMode OutputMode;
        public bool Polarity;
    }

    public class UniPins<T>
    {
        public int Count { get { return 0; } }

        public T this[int index]
        {
            get { throw new UniControlException("No camera: pin " + index + " does not exist."); }
            set { throw new UniControlException("No camera: pin " + index + " does not exist."); }
        }
    }

    public class UniTrigger
    {
        public bool Invert { get; set; }
        public uint Mode { get; set; }
        public bool Active { get; set; }

        public void Update() { throw new UniControlException("No camera: the trigger cannot be set."); }
    }

    public class UniTransportFormatInfo : IDisposable
    {
        public enUniColorCode ColorCode { get; internal set; }

        public void Dispose() { }
    }

    /// <summary>
    /// A camera of the UniAPI. None is ever listed here; one that is made has no device, so its
    /// calls throw UniControlException and its figures are empty.
    /// </summary>
    public class UniCamera
    {
        private static UniControlException NoCamera() { return new UniControlException("No camera device."); }

        internal UniCamera()
        {
            InputPin = new UniPins<UniInputPin>();
            OutputPin = new UniPins<UniOutputPin>();
            Trigger = new UniTrigger();
        }

        /// <summary>The cameras on the FireWire and Ethernet buses: none here.</summary>
        public static UniCamera[] GetCameras()
        {
            return new UniCamera[0];
        }

        public event UniFrameEventHandler OnFrameReady;
        public event UniFrameEventHandler OnFrameDropped;

        public uint SerialNumber { get; internal set; }
        public string ModelName { get; internal set; }
        public enUniInterfaceType InterfaceType { get; internal set; }
        public bool Available { get { return false; } }
        public bool IsControlledExternally { get { return false; } }
        public bool IsOpen { get { return false; } }
        public uint MaxImageWidth { get { return 0; } }
        public uint MaxImageHeight { get { return 0; } }
        public enUniSISType SISType { get { return enUniSISType.UniSISTypeNone; } }

        public UniPins<UniInputPin> InputPin { get; private set; }
        public UniPins<UniOutputPin> OutputPin { get; private set; }
        public UniTrigger Trigger { get; private set; }

        public void Open() { throw NoCamera(); }
        public void OpenReadOnly() { throw NoCamera(); }
        public void Close() { }

        public bool HasFeature(enUniFeature feature) { return false; }
        public uint GetFeatureMin(enUniFeature feature) { throw NoCamera(); }
        public uint GetFeatureMax(enUniFeature feature) { throw NoCamera(); }
        public uint GetFeatureValue(enUniFeature feature) { throw NoCamera(); }
        public void SetFeatureValue(enUniFeature feature, uint value) { throw NoCamera(); }
        public enUniFeatureState GetFeatureStatus(enUniFeature feature) { throw NoCamera(); }
        public void SetFeatureStatus(enUniFeature feature, enUniFeatureState state) { throw NoCamera(); }

        public void PrepareFreeGrab(ref uint frameCount, ref enUniColorCode colorCode, ref uint width, ref uint height,
                                    ref uint numberOfFrameData, ref uint offsetX, ref uint offsetY, ref uint busLoad)
        {
            throw NoCamera();
        }

        public void GrabStart(uint timeoutMs) { throw NoCamera(); }
        public void GrabStop(enUniStopOption option) { }
        public void GetNativeImageEx(byte[] buffer, UniTransportFormatInfo info, uint sisLine) { throw NoCamera(); }
    }
}

namespace AlliedVisionTech.UniTransformNet
{
    /// <summary>The camera's image status information (SIS) of a frame.</summary>
    public class SISData : IDisposable
    {
        public uint CycleCounter { get; internal set; }

        public void Dispose() { }
    }

    public static class UniTransform
    {
        /// <summary>Reads the SIS of the given line of a frame buffer.</summary>
        public static void GetSIS(SISData data, byte[] buffer, uint width, uint height, enUniColorCode colorCode, uint line, enUniSISType sisType)
        {
            if (sisType == enUniSISType.UniSISTypeNone)
                throw new UniControlNet.UniControlException("The frame carries no image status information.");
        }
    }
}
