using System;
using System.ComponentModel;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// The camera SDKs (and stand-in cameras) a camera comes from; ActiveCameraDevices keeps the
    /// enabled ones as a bit set.
    /// </summary>
    [Flags]
    public enum ActiveCameraDeviceBrandType
    {
        [Description("Null Camera")] Null = 1 << 0,
        [LocalizedDescription("avtprosilicaCameraLibrary")] AvtProsilica = 1 << 1,
        [Description("AVT Camera Link")] AvtCameraLink = 1 << 2,
        [LocalizedDescription("directShowCameraLibrary")] DirectShow = 1 << 3,
        [LocalizedDescription("norraTorCameraLibrary")] NorraTorFlyCapture2 = 1 << 4,
        [Description("NorraTor Spinnaker")] NorraTorSpinnaker = 1 << 5,
        [LocalizedDescription("baslerCameraLibrary")] Basler = 1 << 6,
        [LocalizedDescription("idsCameraLibrary")] IDS = 1 << 7,
        [LocalizedDescription("ptpCameraLibrary")] PTP = 1 << 8,
        [LocalizedDescription("aosCameraLibrary")] AOS = 1 << 9,
        [Description("Evercam")] Evercam = 1 << 10,
        [LocalizedDescription("matrixVisionCameraLibrary")] MatrixVision = 1 << 11,
        [LocalizedDescription("saperaLibrary")] Sapera = 1 << 12,
        [Description("Sentech")] Sentech = 1 << 13,
        [LocalizedDescription("xenicsCameraLibrary")] Xenics = 1 << 14,
        [LocalizedDescription("photronCameraLibrary")] Photron = 1 << 15,
        [LocalizedDescription("ximeaCameraLibrary")] Ximea = 1 << 16,
        [Description("Camera Link")] CameraLink = 1 << 17,
        [Description("Camera Fake")] RegularFake = 1 << 18,
        [Description("Camera Fake - HighSpeed")] HighspeedFake = 1 << 19,
    }

    /// <summary>
    /// What a camera lets a user change, while open or while running.
    /// </summary>
    [Flags]
    public enum CameraSupportedFeature
    {
        ShutterMs = 1 << 0,
        GainISO = 1 << 1,
        FPS = 1 << 2,
        HighSNR = 1 << 3,
        AoiSize = 1 << 4,
        AoiPosition = 1 << 5,
        ConfigurationDialog = 1 << 6,
        Emissivity = 1 << 7,
        LoadThermalCalibration = 1 << 8,
        ShownTemperatures = 1 << 9,
        Transmittance = 1 << 10,
    }

    [Flags]
    public enum CameraSyncMode
    {
        None = 0,
        [LocalizedDescription("syncFwBusDesc")] FWBusSync = 1 << 0,
        [LocalizedDescription("syncMasterSlaveDesc")] MasterSlave = 1 << 1,
        [LocalizedDescription("syncExternalTriggerDesc")] ExternalTrigger = 1 << 2,
    }

    public enum LiveCameraPropertyName
    {
        ShutterMs,
        GainISO,
        FPS,
        HighSNR,
        AOI,
    }

    public enum InfraCameraPropertyName
    {
        SupportedTemperatures,
        ShownTemperatures,
        Emissivity,
        AmbientTemperature,
        Transmittance,
        AtmosphereTemperature,
        UsedCalibrationFilePath,
    }

    /// <summary>
    /// Trigger mode of a slave camera; the numbers are the IIDC trigger modes (AvtCameraTriggerMode).
    /// </summary>
    public enum CameraTriggerMode
    {
        [LocalizedDescription("triggerModeFixedShutterDesc")] FixedShutter = 0,
        [LocalizedDescription("triggerModeIntegrationLevelDesc")] IntegrationLevel = 1,
        [LocalizedDescription("triggerModeBulkCaptureDesc")] BulkCapture = 15,
    }

    public enum ClInputConnectorType
    {
        [LocalizedDescription("clInputConnectorTypeCameraLinkDesc")] CameraLink,
        [LocalizedDescription("clInputConnectorTypePowerIoDesc")] PowerIo,
    }

    /// <summary>
    /// IIDC trigger modes as the AVT cameras number them: 0 exposes for the shutter time, 1 for
    /// the trigger pulse width, 15 captures a bulk of frames.
    /// </summary>
    public enum AvtCameraTriggerMode
    {
        E_TRIGGERMODE_HW_FIXED_SHUTTER = 0,
        E_TRIGGERMODE_HW_INTEGRATION_LEVEL = 1,
        E_TRIGGERMODE_HW_BULK = 15,
    }
}
