/*
 * Names twelve system setting groups; with no explicit values, ActiveCameraDevices is 0 and
 * AlgorithmParameters is 11.
 */
namespace EvraRen.Domain.DataTypes.Settings
{
    public enum SystemSettingPropertyName
    {
        ActiveCameraDevices,
        CameraParameters,
        SyncBoxParameters,
        TestRigParameters,
        UsbRelayParameters,
        RemotePresenterParameters,
        ReportGenerationParameters,
        DebuggingParameters,
        ExamplesParameters,
        ApplicationParameters,
        CustomSettings,
        AlgorithmParameters
    }
}
