// Stand-in for Teledyne DALSA's Sapera LT .NET classes (DALSA.SaperaLT.SapClassBasic), which no
// registry serves: only the members 004's Sapera drivers call. It is a device SDK and finds no
// server: SapManager lists no server, so every location names a server that is not there, and
// Create on a device, acquisition, feature, buffer or transfer fails (returns false) as Sapera
// does for a missing server. Calls on objects that were not created fail the same way.
using System;

namespace DALSA.SaperaLT.SapClassBasic
{
    public enum SapFormat { Mono8 = 1 }

    public class SapErrorEventArgs : EventArgs
    {
        public int Code { get; internal set; }
        public string Message { get; internal set; }
    }

    public delegate void SapErrorHandler(object sender, SapErrorEventArgs args);

    /// <summary>Base of the Sapera objects; its static part reports servers and errors.</summary>
    public class SapManager : IDisposable
    {
        public enum StatusMode { NoDisplay = 0 }

        public enum ResourceType { Acq = 0, AcqDevice = 1 }

        public static StatusMode DisplayStatusMode { get; set; }

        public static event SapErrorHandler Error;

        /// <summary>The Sapera servers (boards and cameras) found: none here.</summary>
        public static int GetServerCount() { return 0; }

        public static string GetServerName(int index)
        {
            throw new ArgumentOutOfRangeException("index", "There is no Sapera server.");
        }

        public static int GetResourceCount(string serverName, ResourceType type) { return 0; }

        public bool Initialized { get; protected set; }

        /// <summary>Allocates the object on its server; false, as no server is there.</summary>
        public virtual bool Create() { return false; }

        public virtual void Destroy() { Initialized = false; }

        public void Dispose() { }
    }

    public class SapLocation : IDisposable
    {
        public SapLocation(string serverName, int resourceIndex) { }

        public void Dispose() { }
    }

    /// <summary>A node of a transfer: a device, an acquisition or a buffer.</summary>
    public class SapXferNode : SapManager
    {
    }

    public class SapFeature : SapManager
    {
        public SapFeature(SapLocation location) { }

        public bool GetValueMin(out int value) { value = 0; return false; }
        public bool GetValueMin(out double value) { value = 0; return false; }
        public bool GetValueMax(out int value) { value = 0; return false; }
        public bool GetValueMax(out double value) { value = 0; return false; }
        public bool GetValueIncrement(out int value) { value = 0; return false; }
    }

    public class SapAcqDevice : SapXferNode
    {
        public SapAcqDevice(SapLocation location) { }

        public bool IsFeatureAvailable(string featureName) { return false; }
        public bool GetFeatureInfo(string featureName, SapFeature feature) { return false; }
        public bool GetFeatureValue(string featureName, out string value) { value = null; return false; }
        public bool GetFeatureValue(string featureName, out int value) { value = 0; return false; }
        public bool GetFeatureValue(string featureName, out double value) { value = 0; return false; }
        public bool SetFeatureValue(string featureName, string value) { return false; }
        public bool SetFeatureValue(string featureName, int value) { return false; }
        public bool SetFeatureValue(string featureName, double value) { return false; }
    }

    public class SapAcqNotifyEventArgs : EventArgs
    {
    }

    public delegate void SapAcqNotifyHandler(object sender, SapAcqNotifyEventArgs args);

    /// <summary>A frame grabber acquisition set up from a camera configuration file.</summary>
    public class SapAcquisition : SapXferNode
    {
        public enum Prm { HActive, VHeight, HFrontPorch, VFrontPorch }

        public enum Cap { HWindowStep, VWindowStep, HOffsetStep }

        public SapAcquisition(SapLocation location, string configFile) { }

        public event SapAcqNotifyHandler AcqNotify;

        public string SerialPortName { get { return string.Empty; } }
        public bool TimeStampAvailable { get { return false; } }

        public bool GetParameter(Prm parameter, out int value) { value = 0; return false; }
        public bool SetParameter(Prm parameter, int value, bool updateNow) { return false; }
        public bool GetCapability(Cap capability, out int value) { value = 0; return false; }
    }

    public class SapBuffer : SapXferNode
    {
        public enum MemoryType { }

        public int CounterStamp { get { return 0; } }

        public bool GetAddress(out IntPtr address) { address = IntPtr.Zero; return false; }
    }

    public class SapBufferWithTrash : SapBuffer
    {
        public SapBufferWithTrash(int count, int width, int height, SapFormat format, MemoryType type) { }
    }

    public class SapXferPair
    {
        public enum XferEventType { EndOfFrame = 1 }

        public enum XferCounterStampTimeBase { Us = 0 }

        public XferEventType EventType { get; set; }
        public XferCounterStampTimeBase CounterStampTimeBase { get; set; }
    }

    public class SapXferNotifyEventArgs : EventArgs
    {
    }

    public delegate void SapXferNotifyHandler(object sender, SapXferNotifyEventArgs args);

    /// <summary>Moves frames from a source node into a buffer.</summary>
    public class SapTransfer : SapManager
    {
        protected SapTransfer()
        {
            Pairs = new[] { new SapXferPair() };
        }

        public SapXferPair[] Pairs { get; private set; }

        public event SapXferNotifyHandler XferNotify;

        public bool Grab() { return false; }
        public bool Freeze() { return false; }
        public bool Abort() { return false; }
        public bool Wait(int timeoutMs) { return false; }
    }

    public class SapAcqDeviceToBuf : SapTransfer
    {
        public SapAcqDeviceToBuf(SapAcqDevice device, SapBuffer buffer) { }
    }

    public class SapAcqToBuf : SapTransfer
    {
        public SapAcqToBuf(SapAcquisition acquisition, SapBuffer buffer) { }
    }
}
