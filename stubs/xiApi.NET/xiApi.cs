// Stand-in for Ximea's xiAPI .NET (xiApi.NET), which no registry serves: only the members 004's
// XimeaCamera and its grabber call. It is a device SDK and finds no camera: GetNumberDevices gives
// 0, opening any device fails with xiExc, and every call that needs an opened device throws xiExc.
using System;

namespace xiApi.NET
{
    public class xiExc : Exception
    {
        public xiExc(string message, int errorCode) : base(message) { }
    }

    /// <summary>Parameter names; ":min" and ":max" appended give a parameter's limits.</summary>
    public static class PRM
    {
        public const string MIN = ":min";
        public const string MAX = ":max";
        public const string EXPOSURE = "exposure";
        public const string GAIN = "gain";
        public const string FRAMERATE = "framerate";
        public const string WIDTH = "width";
        public const string HEIGHT = "height";
        public const string OFFSET_X = "offsetX";
        public const string OFFSET_Y = "offsetY";
        public const string DEVICE_NAME = "device_name";
        public const string DEVICE_TYPE = "device_type";
        public const string DEVICE_SN = "device_sn";
        public const string IMAGE_DATA_FORMAT = "imgdataformat";
        public const string BUFFER_POLICY = "buffer_policy";
        public const string ACQ_TIMING_MODE = "acq_timing_mode";
        public const string TRIGGER_SOURCE = "trigger_source";
        public const string TRIGGER_SELECTOR = "trigger_selector";
        public const string GPI_SELECTOR = "gpi_selector";
        public const string GPI_MODE = "gpi_mode";
        public const string GPO_SELECTOR = "gpo_selector";
        public const string GPO_MODE = "gpo_mode";
    }

    public enum XI_IMG_FORMAT { XI_MONO8 = 0 }
    public enum XI_BP { XI_BP_SAFE = 1 }
    public enum XI_ACQ_TIMING_MODE { XI_ACQ_TIMING_MODE_FRAME_RATE_LIMIT = 2 }
    public enum XI_TRG_SOURCE { XI_TRG_OFF = 0, XI_TRG_EDGE_RISING = 1, XI_TRG_EDGE_FALLING = 2 }
    public enum XI_TRG_SELECTOR { XI_TRG_SEL_FRAME_START = 0 }
    public enum XI_GPI_MODE { XI_GPI_OFF = 0, XI_GPI_TRIGGER = 1 }
    public enum XI_GPO_MODE { XI_GPO_OFF = 0, XI_GPO_FRAME_ACTIVE = 2, XI_GPO_FRAME_ACTIVE_NEG = 3 }

    /// <summary>An acquired image and its frame data.</summary>
    public class xiImg
    {
        public byte[] Pixels { get; internal set; }
        internal int Width, Height, FrameNum;
        internal double Timestamp;

        public int GetWidth() { return Width; }
        public int GetHeight() { return Height; }
        public int GetFrameNum() { return FrameNum; }
        public double GetTimestamp() { return Timestamp; }
    }

    public class xiCam
    {
        private const int ErrNoDevice = 56; // XI_NO_DEVICES_FOUND
        private const int ErrNotOpened = 12; // XI_INVALID_HANDLE

        private static xiExc NotOpened() { return new xiExc("No device opened.", ErrNotOpened); }

        /// <summary>The number of connected cameras: none here.</summary>
        public int GetNumberDevices() { return 0; }

        public void OpenDevice(int deviceId) { throw new xiExc("No device found with index " + deviceId + ".", ErrNoDevice); }
        public void CloseDevice() { }

        public void StartAcquisition() { throw NotOpened(); }
        public void StopAcquisition() { }
        public void GetImage(xiImg image, int timeoutMs) { throw NotOpened(); }

        public void SetParam(string parameter, int value) { throw NotOpened(); }
        public void SetParam(string parameter, float value) { throw NotOpened(); }
        public int GetParamInt(string parameter) { throw NotOpened(); }
        public float GetParamFloat(string parameter) { throw NotOpened(); }
        public string GetParamString(string parameter) { throw NotOpened(); }
    }
}
