using System.Runtime.InteropServices;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    /// <summary>
    /// Photron's camera library (PDCLIB). Each function returns 1 (succeeded) or 0 (failed, the
    /// reason in errorCode).
    /// </summary>
    internal static class PhotronSdk
    {
        private const string Dll = "PDCLIB.dll";

        [DllImport(Dll)] public static extern uint PDC_Init(out uint errorCode);
        /// <summary>
        /// The three arrays are filled in parallel, one entry per found camera, up to detectCount.
        /// Entry i of each gives the fields of one PdcDetectInfo.
        /// </summary>
        [DllImport(Dll)] public static extern uint PDC_DetectDeviceLV(uint interfaceCode, ref uint detectNo, uint detectNum, uint detectParam, out uint detectCount,
                                                                     uint[] deviceCodes, uint[] tmpDeviceNos, uint[] interfaceCodes, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_OpenDeviceLV(uint deviceCode, uint tmpDeviceNo, uint interfaceCode, out uint deviceNo, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_CloseDevice(uint deviceNo, out uint errorCode);
        /// <summary>
        /// The caller passes the first byte of its own buffer, and the library writes the name from
        /// there, so the buffer must be large enough for it.
        /// </summary>
        [DllImport(Dll)] public static extern uint PDC_GetDeviceName(uint deviceNo, uint nameNo, ref byte name, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetDeviceID(uint deviceNo, out uint deviceId, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetStatus(uint deviceNo, out uint status, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetStatus(uint deviceNo, uint status, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_IsFunction(uint deviceNo, uint childNo, uint function, out char value, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetVariableRestriction(uint deviceNo, out uint widthStep, out uint heightStep, out uint xPosStep, out uint yPosStep,
                                                                             out uint minWidth, out uint minHeight, out uint freePosition, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetShutterSpeedFps(uint deviceNo, uint childNo, out uint fps, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetMemShutterSpeedFps(uint deviceNo, uint childNo, out uint fps, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetShutterSpeedFps(uint deviceNo, uint childNo, uint fps, out uint errorCode);
        /// <summary>
        /// The list arrays are allocated by the caller and passed as pointers, so they are never
        /// resized. Each must be long enough for every entry the library writes; count says how
        /// many were written.
        /// </summary>
        [DllImport(Dll)] public static extern uint PDC_GetShutterSpeedFpsList(uint deviceNo, uint childNo, out uint count, uint[] list, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetSensorGainMode(uint deviceNo, uint childNo, out uint mode, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetSensorGainMode(uint deviceNo, uint childNo, uint mode, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetRecordRate(uint deviceNo, uint childNo, out uint rate, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetMemRecordRate(uint deviceNo, uint childNo, out uint rate, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetRecordRate(uint deviceNo, uint childNo, uint rate, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetRecordRateList(uint deviceNo, uint childNo, out uint count, uint[] list, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetVariableRecordRateList(uint deviceNo, uint childNo, out uint count, uint[] list, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetVariableChannelInfo(uint deviceNo, uint channel, out uint rate, out uint width, out uint height,
                                                                             out uint xPos, out uint yPos, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetVariableChannelInfo(uint deviceNo, uint channel, uint rate, uint width, uint height,
                                                                             uint xPos, uint yPos, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetVariableChannel(uint deviceNo, uint childNo, uint channel, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetVariableMaxRate(uint deviceNo, uint width, uint height, out uint rate, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetResolution(uint deviceNo, uint childNo, out uint width, out uint height, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetMemResolution(uint deviceNo, uint childNo, out uint width, out uint height, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetMaxResolution(uint deviceNo, uint childNo, out uint width, out uint height, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetResolutionList(uint deviceNo, uint childNo, out uint count, uint[] list, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetResolution(uint deviceNo, uint childNo, uint width, uint height, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetExternalInMode(uint deviceNo, uint port, uint mode, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetExternalOutMode(uint deviceNo, uint port, uint mode, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetMaxFrames(uint deviceNo, uint childNo, out uint frames, out uint blocks, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetTriggerMode(uint deviceNo, uint mode, uint afterFrames, uint randomFrames, uint recordCount, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetRecReady(uint deviceNo, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetEndless(uint deviceNo, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_TriggerIn(uint deviceNo, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetMemFrameInfo(uint deviceNo, uint childNo, out PdcFrameInfo frameInfo, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_SetBurstTransfer(uint deviceNo, uint mode, out uint errorCode);
        /// <summary>
        /// frameNo is signed, like Start, End and Trigger in PdcFrameInfo, so it takes frame
        /// numbers in the form reported there. The data buffer must hold the whole frame at the
        /// given bit depth.
        /// </summary>
        [DllImport(Dll)] public static extern uint PDC_GetMemImageData(uint deviceNo, uint childNo, int frameNo, uint bitDepth, byte[] data, out uint errorCode);
        [DllImport(Dll)] public static extern uint PDC_GetLiveImageData(uint deviceNo, uint childNo, uint bitDepth, byte[] data, out uint errorCode);
    }

    /// <summary>A camera found by PDC_DetectDeviceLV.</summary>
    internal struct PdcDetectInfo
    {
        public uint DeviceCode;
        public uint TmpDeviceNo;
        public uint InterfaceCode;
    }

    /// <summary>The frames held in the camera memory after a recording.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PdcFrameInfo
    {
        public int Start;
        public int End;
        public int Trigger;
        public int TwoStageLowToHigh;
        public int TwoStageHighToLow;
        public uint TwoStageTiming;
        /// <summary>
        /// The ten event entries are stored inline in the struct, not as a pointer; only the first
        /// EventCount entries hold events.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public int[] Events;
        public uint EventCount;
        public uint RecordedFrames;
    }

    /// <summary>Sensor gain; the value is the gain step plus one.</summary>
    internal enum PdcSensorGainMode : uint
    {
        X1 = 1,
        X2 = 2,
        X4 = 3,
    }

    /// <summary>
    /// Recording modes: the whole memory (System) ending, centred on or starting at the trigger, or
    /// recorded on an external trigger; the ImageProcess modes record a given frame count per trigger.
    /// </summary>
    internal enum PdcTriggerMode : uint
    {
        /// <summary>
        /// Each mode is a distinct value in the top byte and is passed as the mode argument of
        /// PDC_SetTriggerMode.
        /// </summary>
        HeadToEndSystem = 0x00000000,
        MidToEndSystem = 0x01000000,
        EndToEndSystem = 0x02000000,
        EndToEndImageProcess = 0x03000000,
        ExternalTriggerSystem = 0x04000000,
        MidToEndImageProcess = 0x06000000,
    }

    /// <summary>Which AOI position coordinates the variable (partial readout) mode lets be chosen.</summary>
    [System.Flags]
    internal enum PdcVariableFreePosition : uint
    {
        /// <summary>
        /// PDC_GetVariableRestriction reports freePosition as these bits; 3 means both X and Y can
        /// be chosen.
        /// </summary>
        X = 0x01,
        Y = 0x02,
    }

    /// <summary>The reasons PDCLIB gives for a failed call.</summary>
    internal enum PdcErrorCode : uint
    {
        /// <summary>
        /// The grabber logs retCode cast to this enum. A code not listed here prints as its number.
        /// </summary>
        NoError = 1,
        Uninitialized = 2,
        IllegalDeviceNo = 3,
        NotSupported = 12,
        NoDevice = 100,
    }
}
