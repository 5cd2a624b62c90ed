// Stand-in for Xenics' Xeneth .NET API (Xenics.Xeneth), which no registry serves: only the members
// 004's XenicsCamera calls. It is a device SDK and finds no camera: the device list is empty, and
// an XCamera opened on any address is not initialised, captures nothing and has no frame; its
// calls answer with the error codes Xeneth gives for a camera that is not there.
using System;
using System.Text;

namespace Xenics.Xeneth
{
    public enum ErrorCode
    {
        I_OK = 0,
        E_NOT_INITIALIZED = 3,
    }

    public enum FrameType
    {
        FT_16_BPP_GRAY = 2,
    }

    [Flags]
    public enum XGetFrameFlags
    {
        XGF_Blocking = 1,
        XGF_NoConversion = 2,
    }

    [Flags]
    public enum XLoadCalibrationFlags
    {
        XLC_StartSoftwareCorrection = 1,
    }

    public class XCamera
    {
        /// <summary>Opens the camera at the address; with no camera it stays uninitialised.</summary>
        public XCamera(string url) { }

        public bool Initialised { get { return false; } }
        public bool Capturing { get { return false; } }
        public uint Width { get { return 0; } }
        public uint Height { get { return 0; } }
        public uint MaxWidth { get { return 0; } }
        public uint MaxHeight { get { return 0; } }
        public uint MaxValue { get { return 0; } }

        /// <summary>Writes the found cameras as "address|description|..." : none here.</summary>
        public static ErrorCode GetDeviceList(StringBuilder list)
        {
            list.Clear();
            return ErrorCode.I_OK;
        }

        public ErrorCode StartCapture() { return ErrorCode.E_NOT_INITIALIZED; }
        public ErrorCode StopCapture() { return ErrorCode.E_NOT_INITIALIZED; }
        public void Close() { }

        public ErrorCode GetFrame(FrameType type, XGetFrameFlags flags, ushort[] buffer, uint size)
        {
            return ErrorCode.E_NOT_INITIALIZED;
        }

        public ErrorCode LoadCalibration(string path, XLoadCalibrationFlags flags) { return ErrorCode.E_NOT_INITIALIZED; }
        public ErrorCode SetPropertyValueL(string property, long value, string unit) { return ErrorCode.E_NOT_INITIALIZED; }

        /// <summary>
        /// Queues an image filter and gives its handle; an error comes back as a negative number,
        /// which as a handle lies above int.MaxValue.
        /// </summary>
        public uint QueueFilter(string filter, string parameters) { return unchecked((uint)-(int)ErrorCode.E_NOT_INITIALIZED); }

        public ErrorCode FLT_ADUToTemperature(uint filter, uint adu, ref double temperature) { return ErrorCode.E_NOT_INITIALIZED; }
    }
}
