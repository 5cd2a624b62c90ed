namespace EvraRen.Domain.DataTypes.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Settings {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Settings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvraRen.Domain.DataTypes.Properties.Settings", typeof(Settings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string activationKeyCode1 {
            get {
                return ResourceManager.GetString("activationKeyCode1", resourceCulture);
            }
        }
        
        internal static string activationKeyCode2 {
            get {
                return ResourceManager.GetString("activationKeyCode2", resourceCulture);
            }
        }
        
        internal static string activationKeyCodeDesc {
            get {
                return ResourceManager.GetString("activationKeyCodeDesc", resourceCulture);
            }
        }
        
        internal static string activeCameraDevices {
            get {
                return ResourceManager.GetString("activeCameraDevices", resourceCulture);
            }
        }
        
        internal static string activeCameraDevicesDesc {
            get {
                return ResourceManager.GetString("activeCameraDevicesDesc", resourceCulture);
            }
        }
        
        internal static string activeSensors {
            get {
                return ResourceManager.GetString("activeSensors", resourceCulture);
            }
        }
        
        internal static string activeSensorsDesc {
            get {
                return ResourceManager.GetString("activeSensorsDesc", resourceCulture);
            }
        }
        
        internal static string activeTestRig {
            get {
                return ResourceManager.GetString("activeTestRig", resourceCulture);
            }
        }
        
        internal static string activeTestRigDesc {
            get {
                return ResourceManager.GetString("activeTestRigDesc", resourceCulture);
            }
        }
        
        internal static string analogChannelNumber {
            get {
                return ResourceManager.GetString("analogChannelNumber", resourceCulture);
            }
        }
        
        internal static string analogChannelNumberDesc {
            get {
                return ResourceManager.GetString("analogChannelNumberDesc", resourceCulture);
            }
        }
        
        internal static string analogDeviceNumber {
            get {
                return ResourceManager.GetString("analogDeviceNumber", resourceCulture);
            }
        }
        
        internal static string analogDeviceNumberDesc {
            get {
                return ResourceManager.GetString("analogDeviceNumberDesc", resourceCulture);
            }
        }
        
        internal static string analogInputParams {
            get {
                return ResourceManager.GetString("analogInputParams", resourceCulture);
            }
        }
        
        internal static string analogInputParamsDesc {
            get {
                return ResourceManager.GetString("analogInputParamsDesc", resourceCulture);
            }
        }
        
        internal static string analogOutputDevice {
            get {
                return ResourceManager.GetString("analogOutputDevice", resourceCulture);
            }
        }
        
        internal static string analogOutputDeviceDesc {
            get {
                return ResourceManager.GetString("analogOutputDeviceDesc", resourceCulture);
            }
        }
        
        internal static string analogOutputDeviceParameters {
            get {
                return ResourceManager.GetString("analogOutputDeviceParameters", resourceCulture);
            }
        }
        
        internal static string analogOutputDeviceParametersDesc {
            get {
                return ResourceManager.GetString("analogOutputDeviceParametersDesc", resourceCulture);
            }
        }
        
        internal static string api {
            get {
                return ResourceManager.GetString("api", resourceCulture);
            }
        }
        
        internal static string apiConnectionParameters {
            get {
                return ResourceManager.GetString("apiConnectionParameters", resourceCulture);
            }
        }
        
        internal static string apiDesc {
            get {
                return ResourceManager.GetString("apiDesc", resourceCulture);
            }
        }
        
        internal static string applicationParameters {
            get {
                return ResourceManager.GetString("applicationParameters", resourceCulture);
            }
        }
        
        internal static string applicationParametersDesc {
            get {
                return ResourceManager.GetString("applicationParametersDesc", resourceCulture);
            }
        }
        
        internal static string AreaFilterSigma {
            get {
                return ResourceManager.GetString("AreaFilterSigma", resourceCulture);
            }
        }
        
        internal static string AreaFilterSigmaDesc {
            get {
                return ResourceManager.GetString("AreaFilterSigmaDesc", resourceCulture);
            }
        }
        
        internal static string autoFilterBadTransformations {
            get {
                return ResourceManager.GetString("autoFilterBadTransformations", resourceCulture);
            }
        }
        
        internal static string autoFilterBadTransformationsDesc {
            get {
                return ResourceManager.GetString("autoFilterBadTransformationsDesc", resourceCulture);
            }
        }
        
        internal static string autoPairingType {
            get {
                return ResourceManager.GetString("autoPairingType", resourceCulture);
            }
        }
        
        internal static string autoPairingTypeDesc {
            get {
                return ResourceManager.GetString("autoPairingTypeDesc", resourceCulture);
            }
        }
        
        internal static string CalibrationGridDetectionMethod_accurateComplex {
            get {
                return ResourceManager.GetString("CalibrationGridDetectionMethod_accurateComplex", resourceCulture);
            }
        }
        
        internal static string CalibrationGridDetectionMethod_accurateSimple {
            get {
                return ResourceManager.GetString("CalibrationGridDetectionMethod_accurateSimple", resourceCulture);
            }
        }
        
        internal static string CalibrationGridDetectionMethod_fastComplex {
            get {
                return ResourceManager.GetString("CalibrationGridDetectionMethod_fastComplex", resourceCulture);
            }
        }
        
        internal static string CalibrationGridDetectionMethod_fastSimple {
            get {
                return ResourceManager.GetString("CalibrationGridDetectionMethod_fastSimple", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_detectionMethod {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_detectionMethod", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_detectionMethodDesc {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_detectionMethodDesc", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridHeight {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridHeight", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridHeightDesc {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridHeightDesc", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridType {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridType", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridTypeDesc {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridTypeDesc", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridUnitDistance {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridUnitDistance", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridUnitDistanceMmDesc {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridUnitDistanceMmDesc", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridWidth {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridWidth", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_gridWidthDesc {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_gridWidthDesc", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_radialDistortions {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_radialDistortions", resourceCulture);
            }
        }
        
        internal static string CalibrationGridParameters_radialDistortionsDesc {
            get {
                return ResourceManager.GetString("CalibrationGridParameters_radialDistortionsDesc", resourceCulture);
            }
        }
        
        internal static string calibrationParameters {
            get {
                return ResourceManager.GetString("calibrationParameters", resourceCulture);
            }
        }
        
        internal static string calibrationParametersDesc {
            get {
                return ResourceManager.GetString("calibrationParametersDesc", resourceCulture);
            }
        }
        
        internal static string cameras {
            get {
                return ResourceManager.GetString("cameras", resourceCulture);
            }
        }
        
        internal static string camerasDesc {
            get {
                return ResourceManager.GetString("camerasDesc", resourceCulture);
            }
        }
        
        internal static string cameraStorageIndex {
            get {
                return ResourceManager.GetString("cameraStorageIndex", resourceCulture);
            }
        }
        
        internal static string cameraStorageIndexDesc {
            get {
                return ResourceManager.GetString("cameraStorageIndexDesc", resourceCulture);
            }
        }
        
        internal static string chessboardDesc {
            get {
                return ResourceManager.GetString("chessboardDesc", resourceCulture);
            }
        }
        
        internal static string circleGridDesc {
            get {
                return ResourceManager.GetString("circleGridDesc", resourceCulture);
            }
        }
        
        internal static string colorScale {
            get {
                return ResourceManager.GetString("colorScale", resourceCulture);
            }
        }
        
        internal static string colorScaleDesc {
            get {
                return ResourceManager.GetString("colorScaleDesc", resourceCulture);
            }
        }
        
        internal static string comPortParameters {
            get {
                return ResourceManager.GetString("comPortParameters", resourceCulture);
            }
        }
        
        internal static string comPortParametersDesc {
            get {
                return ResourceManager.GetString("comPortParametersDesc", resourceCulture);
            }
        }
        
        internal static string ComputeAllValues {
            get {
                return ResourceManager.GetString("ComputeAllValues", resourceCulture);
            }
        }
        
        internal static string ComputeAllValuesDesc {
            get {
                return ResourceManager.GetString("ComputeAllValuesDesc", resourceCulture);
            }
        }
        
        internal static string correlationInTime {
            get {
                return ResourceManager.GetString("correlationInTime", resourceCulture);
            }
        }
        
        internal static string correlationInTimeDesc {
            get {
                return ResourceManager.GetString("correlationInTimeDesc", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard {
            get {
                return ResourceManager.GetString("correlationLossGuard", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_Disabled {
            get {
                return ResourceManager.GetString("correlationLossGuard_Disabled", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_LargeDiamond {
            get {
                return ResourceManager.GetString("correlationLossGuard_LargeDiamond", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_OneHorizontal {
            get {
                return ResourceManager.GetString("correlationLossGuard_OneHorizontal", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_OneVertical {
            get {
                return ResourceManager.GetString("correlationLossGuard_OneVertical", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_SmallDiamond {
            get {
                return ResourceManager.GetString("correlationLossGuard_SmallDiamond", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_Square {
            get {
                return ResourceManager.GetString("correlationLossGuard_Square", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_TwoHorizontal {
            get {
                return ResourceManager.GetString("correlationLossGuard_TwoHorizontal", resourceCulture);
            }
        }
        
        internal static string correlationLossGuard_TwoVertical {
            get {
                return ResourceManager.GetString("correlationLossGuard_TwoVertical", resourceCulture);
            }
        }
        
        internal static string correlationLossGuardDesc {
            get {
                return ResourceManager.GetString("correlationLossGuardDesc", resourceCulture);
            }
        }
        
        internal static string correlationParameters {
            get {
                return ResourceManager.GetString("correlationParameters", resourceCulture);
            }
        }
        
        internal static string correlationParametersDesc {
            get {
                return ResourceManager.GetString("correlationParametersDesc", resourceCulture);
            }
        }
        
        internal static string debugging {
            get {
                return ResourceManager.GetString("debugging", resourceCulture);
            }
        }
        
        internal static string debuggingDesc {
            get {
                return ResourceManager.GetString("debuggingDesc", resourceCulture);
            }
        }
        
        internal static string DeformationComputationUsedNeighbors {
            get {
                return ResourceManager.GetString("DeformationComputationUsedNeighbors", resourceCulture);
            }
        }
        
        internal static string DeformationComputationUsedNeighborsDesc {
            get {
                return ResourceManager.GetString("DeformationComputationUsedNeighborsDesc", resourceCulture);
            }
        }
        
        internal static string detectorTypeCircleMarkerDesc {
            get {
                return ResourceManager.GetString("detectorTypeCircleMarkerDesc", resourceCulture);
            }
        }
        
        internal static string detectorTypeCrossDesc {
            get {
                return ResourceManager.GetString("detectorTypeCrossDesc", resourceCulture);
            }
        }
        
        internal static string detectorTypeDotDesc {
            get {
                return ResourceManager.GetString("detectorTypeDotDesc", resourceCulture);
            }
        }
        
        internal static string detectorTypeEdgeDesc {
            get {
                return ResourceManager.GetString("detectorTypeEdgeDesc", resourceCulture);
            }
        }
        
        internal static string detectorTypeLineDesc {
            get {
                return ResourceManager.GetString("detectorTypeLineDesc", resourceCulture);
            }
        }
        
        internal static string detectorTypeMarkedLineDesc {
            get {
                return ResourceManager.GetString("detectorTypeMarkedLineDesc", resourceCulture);
            }
        }
        
        internal static string detectorTypeQrCodeDesc {
            get {
                return ResourceManager.GetString("detectorTypeQrCodeDesc", resourceCulture);
            }
        }
        
        internal static string digiGaugeBufferSize {
            get {
                return ResourceManager.GetString("digiGaugeBufferSize", resourceCulture);
            }
        }
        
        internal static string digiGaugeBufferSizeDesc {
            get {
                return ResourceManager.GetString("digiGaugeBufferSizeDesc", resourceCulture);
            }
        }
        
        internal static string digiGaugeConnectionParams {
            get {
                return ResourceManager.GetString("digiGaugeConnectionParams", resourceCulture);
            }
        }
        
        internal static string digiGaugeConnectionParamsDesc {
            get {
                return ResourceManager.GetString("digiGaugeConnectionParamsDesc", resourceCulture);
            }
        }
        
        internal static string digitalSyncBox {
            get {
                return ResourceManager.GetString("digitalSyncBox", resourceCulture);
            }
        }
        
        internal static string digitalSyncBoxDesc {
            get {
                return ResourceManager.GetString("digitalSyncBoxDesc", resourceCulture);
            }
        }
        
        internal static string doliEdc {
            get {
                return ResourceManager.GetString("doliEdc", resourceCulture);
            }
        }
        
        internal static string doliEdcDesc {
            get {
                return ResourceManager.GetString("doliEdcDesc", resourceCulture);
            }
        }
        
        internal static string doliFloatFactor {
            get {
                return ResourceManager.GetString("doliFloatFactor", resourceCulture);
            }
        }
        
        internal static string doliFloatFactorDesc {
            get {
                return ResourceManager.GetString("doliFloatFactorDesc", resourceCulture);
            }
        }
        
        internal static string doliSerialOutput {
            get {
                return ResourceManager.GetString("doliSerialOutput", resourceCulture);
            }
        }
        
        internal static string doliSerialOutputDesc {
            get {
                return ResourceManager.GetString("doliSerialOutputDesc", resourceCulture);
            }
        }
        
        internal static string doliSerialOutputEnabled {
            get {
                return ResourceManager.GetString("doliSerialOutputEnabled", resourceCulture);
            }
        }
        
        internal static string doliSerialOutputEnabledDesc {
            get {
                return ResourceManager.GetString("doliSerialOutputEnabledDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowApplyCameraCalibrationDialog {
            get {
                return ResourceManager.GetString("doNotShowApplyCameraCalibrationDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowApplyCameraCalibrationDialogDesc {
            get {
                return ResourceManager.GetString("doNotShowApplyCameraCalibrationDialogDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowApplyCoordinateSystemDialog {
            get {
                return ResourceManager.GetString("doNotShowApplyCoordinateSystemDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowApplyCoordinateSystemDialogDesc {
            get {
                return ResourceManager.GetString("doNotShowApplyCoordinateSystemDialogDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowCameraLibrarySelectionDialog {
            get {
                return ResourceManager.GetString("doNotShowCameraLibrarySelectionDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowCameraLibrarySelectionDialogDesc {
            get {
                return ResourceManager.GetString("doNotShowCameraLibrarySelectionDialogDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowClearAllDialog {
            get {
                return ResourceManager.GetString("doNotShowClearAllDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowClearAllDialogDesc {
            get {
                return ResourceManager.GetString("doNotShowClearAllDialogDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowClearComputedDataDialog {
            get {
                return ResourceManager.GetString("doNotShowClearComputedDataDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowClearComputedDataDialogDesc {
            get {
                return ResourceManager.GetString("doNotShowClearComputedDataDialogDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowCoordinateSystemOutsideAoiDialog {
            get {
                return ResourceManager.GetString("doNotShowCoordinateSystemOutsideAoiDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowCoordinateSystemOutsideAoiDialogDesc {
            get {
                return ResourceManager.GetString("doNotShowCoordinateSystemOutsideAoiDialogDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowLiteViewQuitAppDialog {
            get {
                return ResourceManager.GetString("doNotShowLiteViewQuitAppDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowQuitAppDialog {
            get {
                return ResourceManager.GetString("doNotShowQuitAppDialog", resourceCulture);
            }
        }
        
        internal static string doNotShowQuitAppDialogDesc {
            get {
                return ResourceManager.GetString("doNotShowQuitAppDialogDesc", resourceCulture);
            }
        }
        
        internal static string doNotShowRunInHighSpeedPreviewMode {
            get {
                return ResourceManager.GetString("doNotShowRunInHighSpeedPreviewMode", resourceCulture);
            }
        }
        
        internal static string doNotShowRunInHighSpeedPreviewModeDesc {
            get {
                return ResourceManager.GetString("doNotShowRunInHighSpeedPreviewModeDesc", resourceCulture);
            }
        }
        
        internal static string doNotUseImmutableTextureStorage {
            get {
                return ResourceManager.GetString("doNotUseImmutableTextureStorage", resourceCulture);
            }
        }
        
        internal static string doNotUseImmutableTextureStorageDesc {
            get {
                return ResourceManager.GetString("doNotUseImmutableTextureStorageDesc", resourceCulture);
            }
        }
        
        internal static string enhancedCircleGridDesc {
            get {
                return ResourceManager.GetString("enhancedCircleGridDesc", resourceCulture);
            }
        }
        
        internal static string ethernetCameraParameters {
            get {
                return ResourceManager.GetString("ethernetCameraParameters", resourceCulture);
            }
        }
        
        internal static string ethernetCameraParametersDesc {
            get {
                return ResourceManager.GetString("ethernetCameraParametersDesc", resourceCulture);
            }
        }
        
        internal static string evaluatePatternQuality {
            get {
                return ResourceManager.GetString("evaluatePatternQuality", resourceCulture);
            }
        }
        
        internal static string evaluatePatternQualityDesc {
            get {
                return ResourceManager.GetString("evaluatePatternQualityDesc", resourceCulture);
            }
        }
        
        internal static string ExamplesLocalPath {
            get {
                return ResourceManager.GetString("ExamplesLocalPath", resourceCulture);
            }
        }
        
        internal static string ExamplesLocalPathDesc {
            get {
                return ResourceManager.GetString("ExamplesLocalPathDesc", resourceCulture);
            }
        }
        
        internal static string examplesParameters {
            get {
                return ResourceManager.GetString("examplesParameters", resourceCulture);
            }
        }
        
        internal static string examplesParametersDesc {
            get {
                return ResourceManager.GetString("examplesParametersDesc", resourceCulture);
            }
        }
        
        internal static string ExampleUrl {
            get {
                return ResourceManager.GetString("ExampleUrl", resourceCulture);
            }
        }
        
        internal static string ExampleUrlDesc {
            get {
                return ResourceManager.GetString("ExampleUrlDesc", resourceCulture);
            }
        }
        
        internal static string exportCorrelationInputs {
            get {
                return ResourceManager.GetString("exportCorrelationInputs", resourceCulture);
            }
        }
        
        internal static string exportCorrelationInputsDesc {
            get {
                return ResourceManager.GetString("exportCorrelationInputsDesc", resourceCulture);
            }
        }
        
        internal static string FilterAreas {
            get {
                return ResourceManager.GetString("FilterAreas", resourceCulture);
            }
        }
        
        internal static string FilterAreasDesc {
            get {
                return ResourceManager.GetString("FilterAreasDesc", resourceCulture);
            }
        }
        
        internal static string filteredTimeWindowSize {
            get {
                return ResourceManager.GetString("filteredTimeWindowSize", resourceCulture);
            }
        }
        
        internal static string filteredTimeWindowSizeDesc {
            get {
                return ResourceManager.GetString("filteredTimeWindowSizeDesc", resourceCulture);
            }
        }
        
        internal static string filterOnlyValidSamples {
            get {
                return ResourceManager.GetString("filterOnlyValidSamples", resourceCulture);
            }
        }
        
        internal static string filterOnlyValidSamplesDesc {
            get {
                return ResourceManager.GetString("filterOnlyValidSamplesDesc", resourceCulture);
            }
        }
        
        internal static string filterType {
            get {
                return ResourceManager.GetString("filterType", resourceCulture);
            }
        }
        
        internal static string filterTypeAveragingDesc {
            get {
                return ResourceManager.GetString("filterTypeAveragingDesc", resourceCulture);
            }
        }
        
        internal static string filterTypeBatchesAveragingDesc {
            get {
                return ResourceManager.GetString("filterTypeBatchesAveragingDesc", resourceCulture);
            }
        }
        
        internal static string filterTypeCubicPolynomialFit {
            get {
                return ResourceManager.GetString("filterTypeCubicPolynomialFit", resourceCulture);
            }
        }
        
        internal static string filterTypeDesc {
            get {
                return ResourceManager.GetString("filterTypeDesc", resourceCulture);
            }
        }
        
        internal static string filterTypeDisabledDesc {
            get {
                return ResourceManager.GetString("filterTypeDisabledDesc", resourceCulture);
            }
        }
        
        internal static string filterTypeGaussianSmoothingDesc {
            get {
                return ResourceManager.GetString("filterTypeGaussianSmoothingDesc", resourceCulture);
            }
        }
        
        internal static string filterTypeLinearPolynomialFit {
            get {
                return ResourceManager.GetString("filterTypeLinearPolynomialFit", resourceCulture);
            }
        }
        
        internal static string filterTypeQuadraticPolynomialFit {
            get {
                return ResourceManager.GetString("filterTypeQuadraticPolynomialFit", resourceCulture);
            }
        }
        
        internal static string firstNominalCenter {
            get {
                return ResourceManager.GetString("firstNominalCenter", resourceCulture);
            }
        }
        
        internal static string firstNominalCenterDesc {
            get {
                return ResourceManager.GetString("firstNominalCenterDesc", resourceCulture);
            }
        }
        
        internal static string firstXLimitingLineMm {
            get {
                return ResourceManager.GetString("firstXLimitingLineMm", resourceCulture);
            }
        }
        
        internal static string firstXLimitingLineMmDesc {
            get {
                return ResourceManager.GetString("firstXLimitingLineMmDesc", resourceCulture);
            }
        }
        
        internal static string firstYLimitingLineMm {
            get {
                return ResourceManager.GetString("firstYLimitingLineMm", resourceCulture);
            }
        }
        
        internal static string firstYLimitingLineMmDesc {
            get {
                return ResourceManager.GetString("firstYLimitingLineMmDesc", resourceCulture);
            }
        }
        
        internal static string FlcAnalysisRelativeSpecimenSize {
            get {
                return ResourceManager.GetString("FlcAnalysisRelativeSpecimenSize", resourceCulture);
            }
        }
        
        internal static string FlcAnalysisRelativeSpecimenSizeDesc {
            get {
                return ResourceManager.GetString("FlcAnalysisRelativeSpecimenSizeDesc", resourceCulture);
            }
        }
        
        internal static string freeDiskSpaceTimeThresholdForFail {
            get {
                return ResourceManager.GetString("freeDiskSpaceTimeThresholdForFail", resourceCulture);
            }
        }
        
        internal static string freeDiskSpaceTimeThresholdForFailDesc {
            get {
                return ResourceManager.GetString("freeDiskSpaceTimeThresholdForFailDesc", resourceCulture);
            }
        }
        
        internal static string freeDiskSpaceTimeThresholdForWarning {
            get {
                return ResourceManager.GetString("freeDiskSpaceTimeThresholdForWarning", resourceCulture);
            }
        }
        
        internal static string freeDiskSpaceTimeThresholdForWarningDesc {
            get {
                return ResourceManager.GetString("freeDiskSpaceTimeThresholdForWarningDesc", resourceCulture);
            }
        }
        
        internal static string fullFieldMeasurementParameters {
            get {
                return ResourceManager.GetString("fullFieldMeasurementParameters", resourceCulture);
            }
        }
        
        internal static string fullFieldMeasurementParametersDesc {
            get {
                return ResourceManager.GetString("fullFieldMeasurementParametersDesc", resourceCulture);
            }
        }
        
        internal static string FullUsingConstantVolume {
            get {
                return ResourceManager.GetString("FullUsingConstantVolume", resourceCulture);
            }
        }
        
        internal static string graph {
            get {
                return ResourceManager.GetString("graph", resourceCulture);
            }
        }
        
        internal static string graphDesc {
            get {
                return ResourceManager.GetString("graphDesc", resourceCulture);
            }
        }
        
        internal static string headerLogoPath {
            get {
                return ResourceManager.GetString("headerLogoPath", resourceCulture);
            }
        }
        
        internal static string headerLogoPathDesc {
            get {
                return ResourceManager.GetString("headerLogoPathDesc", resourceCulture);
            }
        }
        
        internal static string highQualityPointCnt {
            get {
                return ResourceManager.GetString("highQualityPointCnt", resourceCulture);
            }
        }
        
        internal static string highQualityPointCntDesc {
            get {
                return ResourceManager.GetString("highQualityPointCntDesc", resourceCulture);
            }
        }
        
        internal static string historySize {
            get {
                return ResourceManager.GetString("historySize", resourceCulture);
            }
        }
        
        internal static string historySizeDesc {
            get {
                return ResourceManager.GetString("historySizeDesc", resourceCulture);
            }
        }
        
        internal static string hpVideoValueADesc {
            get {
                return ResourceManager.GetString("hpVideoValueADesc", resourceCulture);
            }
        }
        
        internal static string hpVideoValueBDesc {
            get {
                return ResourceManager.GetString("hpVideoValueBDesc", resourceCulture);
            }
        }
        
        internal static string hpVideoValueLDesc {
            get {
                return ResourceManager.GetString("hpVideoValueLDesc", resourceCulture);
            }
        }
        
        internal static string hpVideoValueQDesc {
            get {
                return ResourceManager.GetString("hpVideoValueQDesc", resourceCulture);
            }
        }
        
        internal static string hueRange {
            get {
                return ResourceManager.GetString("hueRange", resourceCulture);
            }
        }
        
        internal static string hueRangeDesc {
            get {
                return ResourceManager.GetString("hueRangeDesc", resourceCulture);
            }
        }
        
        internal static string includeProjectNotes {
            get {
                return ResourceManager.GetString("includeProjectNotes", resourceCulture);
            }
        }
        
        internal static string includeProjectNotesDesc {
            get {
                return ResourceManager.GetString("includeProjectNotesDesc", resourceCulture);
            }
        }
        
        internal static string incrementalCorrelation {
            get {
                return ResourceManager.GetString("incrementalCorrelation", resourceCulture);
            }
        }
        
        internal static string incrementalCorrelationDesc {
            get {
                return ResourceManager.GetString("incrementalCorrelationDesc", resourceCulture);
            }
        }
        
        internal static string language {
            get {
                return ResourceManager.GetString("language", resourceCulture);
            }
        }
        
        internal static string languageDesc {
            get {
                return ResourceManager.GetString("languageDesc", resourceCulture);
            }
        }
        
        internal static string levelCount {
            get {
                return ResourceManager.GetString("levelCount", resourceCulture);
            }
        }
        
        internal static string levelCountDesc {
            get {
                return ResourceManager.GetString("levelCountDesc", resourceCulture);
            }
        }
        
        internal static string LineDetectorOptions_Center {
            get {
                return ResourceManager.GetString("LineDetectorOptions_Center", resourceCulture);
            }
        }
        
        internal static string LineDetectorOptions_CenterDn {
            get {
                return ResourceManager.GetString("LineDetectorOptions_CenterDn", resourceCulture);
            }
        }
        
        internal static string LineDetectorOptions_Count {
            get {
                return ResourceManager.GetString("LineDetectorOptions_Count", resourceCulture);
            }
        }
        
        internal static string LineDetectorOptions_CountDn {
            get {
                return ResourceManager.GetString("LineDetectorOptions_CountDn", resourceCulture);
            }
        }
        
        internal static string LineDetectorOptions_Direction {
            get {
                return ResourceManager.GetString("LineDetectorOptions_Direction", resourceCulture);
            }
        }
        
        internal static string LineDetectorOptions_DirectionDn {
            get {
                return ResourceManager.GetString("LineDetectorOptions_DirectionDn", resourceCulture);
            }
        }
        
        internal static string lineThickness {
            get {
                return ResourceManager.GetString("lineThickness", resourceCulture);
            }
        }
        
        internal static string lineTinckenssDesc {
            get {
                return ResourceManager.GetString("lineTinckenssDesc", resourceCulture);
            }
        }
        
        internal static string LocalSurface {
            get {
                return ResourceManager.GetString("LocalSurface", resourceCulture);
            }
        }
        
        internal static string lowestDecibelValue {
            get {
                return ResourceManager.GetString("lowestDecibelValue", resourceCulture);
            }
        }
        
        internal static string lowestDecibelValueDesc {
            get {
                return ResourceManager.GetString("lowestDecibelValueDesc", resourceCulture);
            }
        }
        
        internal static string markerDetectionEdgeOpts {
            get {
                return ResourceManager.GetString("markerDetectionEdgeOpts", resourceCulture);
            }
        }
        
        internal static string markerDetectionEdgeOptsDesc {
            get {
                return ResourceManager.GetString("markerDetectionEdgeOptsDesc", resourceCulture);
            }
        }
        
        internal static string markerDetectionLineOpts {
            get {
                return ResourceManager.GetString("markerDetectionLineOpts", resourceCulture);
            }
        }
        
        internal static string markerDetectionLineOptsDesc {
            get {
                return ResourceManager.GetString("markerDetectionLineOptsDesc", resourceCulture);
            }
        }
        
        internal static string markerDetectionParameters {
            get {
                return ResourceManager.GetString("markerDetectionParameters", resourceCulture);
            }
        }
        
        internal static string markerDetectionParametersDesc {
            get {
                return ResourceManager.GetString("markerDetectionParametersDesc", resourceCulture);
            }
        }
        
        internal static string markerDetectionType {
            get {
                return ResourceManager.GetString("markerDetectionType", resourceCulture);
            }
        }
        
        internal static string markerDetectionTypeDesc {
            get {
                return ResourceManager.GetString("markerDetectionTypeDesc", resourceCulture);
            }
        }
        
        internal static string masterCameraTriggerParameters {
            get {
                return ResourceManager.GetString("masterCameraTriggerParameters", resourceCulture);
            }
        }
        
        internal static string masterCameraTriggerParametersDesc {
            get {
                return ResourceManager.GetString("masterCameraTriggerParametersDesc", resourceCulture);
            }
        }
        
        internal static string maxAllowedCenter {
            get {
                return ResourceManager.GetString("maxAllowedCenter", resourceCulture);
            }
        }
        
        internal static string maxAllowedCenterDesc {
            get {
                return ResourceManager.GetString("maxAllowedCenterDesc", resourceCulture);
            }
        }
        
        internal static string maxAllowedChangeInPointLocation {
            get {
                return ResourceManager.GetString("maxAllowedChangeInPointLocation", resourceCulture);
            }
        }
        
        internal static string maxAllowedChangeInPointLocationDesc {
            get {
                return ResourceManager.GetString("maxAllowedChangeInPointLocationDesc", resourceCulture);
            }
        }
        
        internal static string maximumAcceptedTriangulationError {
            get {
                return ResourceManager.GetString("maximumAcceptedTriangulationError", resourceCulture);
            }
        }
        
        internal static string maximumAcceptedTriangulationErrorDesc {
            get {
                return ResourceManager.GetString("maximumAcceptedTriangulationErrorDesc", resourceCulture);
            }
        }
        
        internal static string maximumComputationBufferSize {
            get {
                return ResourceManager.GetString("maximumComputationBufferSize", resourceCulture);
            }
        }
        
        internal static string maximumComputationBufferSizeDesc {
            get {
                return ResourceManager.GetString("maximumComputationBufferSizeDesc", resourceCulture);
            }
        }
        
        internal static string maximumSavingBufferSize {
            get {
                return ResourceManager.GetString("maximumSavingBufferSize", resourceCulture);
            }
        }
        
        internal static string maximumSavingBufferSizeDesc {
            get {
                return ResourceManager.GetString("maximumSavingBufferSizeDesc", resourceCulture);
            }
        }
        
        internal static string maxLineLengthMm {
            get {
                return ResourceManager.GetString("maxLineLengthMm", resourceCulture);
            }
        }
        
        internal static string maxLineLengthMmDesc {
            get {
                return ResourceManager.GetString("maxLineLengthMmDesc", resourceCulture);
            }
        }
        
        internal static string maxOutputValueAbsolute {
            get {
                return ResourceManager.GetString("maxOutputValueAbsolute", resourceCulture);
            }
        }
        
        internal static string maxOutputValueAbsoluteDesc {
            get {
                return ResourceManager.GetString("maxOutputValueAbsoluteDesc", resourceCulture);
            }
        }
        
        internal static string maxOutputValueRelative {
            get {
                return ResourceManager.GetString("maxOutputValueRelative", resourceCulture);
            }
        }
        
        internal static string maxOutputValueRelativeDesc {
            get {
                return ResourceManager.GetString("maxOutputValueRelativeDesc", resourceCulture);
            }
        }
        
        internal static string metrologyTool {
            get {
                return ResourceManager.GetString("metrologyTool", resourceCulture);
            }
        }
        
        internal static string metrologyToolDesc {
            get {
                return ResourceManager.GetString("metrologyToolDesc", resourceCulture);
            }
        }
        
        internal static string Milliseconds {
            get {
                return ResourceManager.GetString("Milliseconds", resourceCulture);
            }
        }
        
        internal static string MinimumAngleOfBorderTriangles {
            get {
                return ResourceManager.GetString("MinimumAngleOfBorderTriangles", resourceCulture);
            }
        }
        
        internal static string MinimumAngleOfBorderTrianglesDesc {
            get {
                return ResourceManager.GetString("MinimumAngleOfBorderTrianglesDesc", resourceCulture);
            }
        }
        
        internal static string minLineLengthMm {
            get {
                return ResourceManager.GetString("minLineLengthMm", resourceCulture);
            }
        }
        
        internal static string minLineLengthMmDesc {
            get {
                return ResourceManager.GetString("minLineLengthMmDesc", resourceCulture);
            }
        }
        
        internal static string minOutputValueAbsolute {
            get {
                return ResourceManager.GetString("minOutputValueAbsolute", resourceCulture);
            }
        }
        
        internal static string minOutputValueAbsoluteDesc {
            get {
                return ResourceManager.GetString("minOutputValueAbsoluteDesc", resourceCulture);
            }
        }
        
        internal static string minOutputValueRelative {
            get {
                return ResourceManager.GetString("minOutputValueRelative", resourceCulture);
            }
        }
        
        internal static string minOutputValueRelativeDesc {
            get {
                return ResourceManager.GetString("minOutputValueRelativeDesc", resourceCulture);
            }
        }
        
        internal static string minResolutionMmIn3d {
            get {
                return ResourceManager.GetString("minResolutionMmIn3d", resourceCulture);
            }
        }
        
        internal static string minResolutionMmIn3dDesc {
            get {
                return ResourceManager.GetString("minResolutionMmIn3dDesc", resourceCulture);
            }
        }
        
        internal static string minResolutionPercent {
            get {
                return ResourceManager.GetString("minResolutionPercent", resourceCulture);
            }
        }
        
        internal static string minResolutionPercentDesc {
            get {
                return ResourceManager.GetString("minResolutionPercentDesc", resourceCulture);
            }
        }
        
        internal static string minResolutionPx {
            get {
                return ResourceManager.GetString("minResolutionPx", resourceCulture);
            }
        }
        
        internal static string minResolutionPxDesc {
            get {
                return ResourceManager.GetString("minResolutionPxDesc", resourceCulture);
            }
        }
        
        internal static string movementSpeedMmPerSec {
            get {
                return ResourceManager.GetString("movementSpeedMmPerSec", resourceCulture);
            }
        }
        
        internal static string movementSpeedMmPerSecDesc {
            get {
                return ResourceManager.GetString("movementSpeedMmPerSecDesc", resourceCulture);
            }
        }
        
        internal static string neckDetection {
            get {
                return ResourceManager.GetString("neckDetection", resourceCulture);
            }
        }
        
        internal static string neckDetectionDesc {
            get {
                return ResourceManager.GetString("neckDetectionDesc", resourceCulture);
            }
        }
        
        internal static string numberOfDecimalPlacesInScale {
            get {
                return ResourceManager.GetString("numberOfDecimalPlacesInScale", resourceCulture);
            }
        }
        
        internal static string numberOfDecimalPlacesInScaleDesc {
            get {
                return ResourceManager.GetString("numberOfDecimalPlacesInScaleDesc", resourceCulture);
            }
        }
        
        internal static string NumberOfFrames {
            get {
                return ResourceManager.GetString("NumberOfFrames", resourceCulture);
            }
        }
        
        internal static string numDefinedDistortions {
            get {
                return ResourceManager.GetString("numDefinedDistortions", resourceCulture);
            }
        }
        
        internal static string numDefinedDistortionsDesc {
            get {
                return ResourceManager.GetString("numDefinedDistortionsDesc", resourceCulture);
            }
        }
        
        internal static string octaveAnalysisParameters {
            get {
                return ResourceManager.GetString("octaveAnalysisParameters", resourceCulture);
            }
        }
        
        internal static string octaveAnalysisParametersDesc {
            get {
                return ResourceManager.GetString("octaveAnalysisParametersDesc", resourceCulture);
            }
        }
        
        internal static string octaveFraction {
            get {
                return ResourceManager.GetString("octaveFraction", resourceCulture);
            }
        }
        
        internal static string octaveFractionDesc {
            get {
                return ResourceManager.GetString("octaveFractionDesc", resourceCulture);
            }
        }
        
        internal static string Orientation_Horizontal {
            get {
                return ResourceManager.GetString("Orientation_Horizontal", resourceCulture);
            }
        }
        
        internal static string Orientation_Vertical {
            get {
                return ResourceManager.GetString("Orientation_Vertical", resourceCulture);
            }
        }
        
        internal static string outputFormat {
            get {
                return ResourceManager.GetString("outputFormat", resourceCulture);
            }
        }
        
        internal static string outputFormatDesc {
            get {
                return ResourceManager.GetString("outputFormatDesc", resourceCulture);
            }
        }
        
        internal static string pairingTypeLongestDesc {
            get {
                return ResourceManager.GetString("pairingTypeLongestDesc", resourceCulture);
            }
        }
        
        internal static string pairingTypeOffDesc {
            get {
                return ResourceManager.GetString("pairingTypeOffDesc", resourceCulture);
            }
        }
        
        internal static string pairingTypeOptimalDesc {
            get {
                return ResourceManager.GetString("pairingTypeOptimalDesc", resourceCulture);
            }
        }
        
        internal static string pairingTypeRandomDesc {
            get {
                return ResourceManager.GetString("pairingTypeRandomDesc", resourceCulture);
            }
        }
        
        internal static string pairingTypeShortestDesc {
            get {
                return ResourceManager.GetString("pairingTypeShortestDesc", resourceCulture);
            }
        }
        
        internal static string plasticStrainRatioMax {
            get {
                return ResourceManager.GetString("plasticStrainRatioMax", resourceCulture);
            }
        }
        
        internal static string plasticStrainRatioMaxDesc {
            get {
                return ResourceManager.GetString("plasticStrainRatioMaxDesc", resourceCulture);
            }
        }
        
        internal static string plasticStrainRatioMin {
            get {
                return ResourceManager.GetString("plasticStrainRatioMin", resourceCulture);
            }
        }
        
        internal static string plasticStrainRatioMinDesc {
            get {
                return ResourceManager.GetString("plasticStrainRatioMinDesc", resourceCulture);
            }
        }
        
        internal static string playOnlyComputedFrames {
            get {
                return ResourceManager.GetString("playOnlyComputedFrames", resourceCulture);
            }
        }
        
        internal static string playOnlyComputedFramesDesc {
            get {
                return ResourceManager.GetString("playOnlyComputedFramesDesc", resourceCulture);
            }
        }
        
        internal static string pointFilteringParameters {
            get {
                return ResourceManager.GetString("pointFilteringParameters", resourceCulture);
            }
        }
        
        internal static string pointFilteringParametersDesc {
            get {
                return ResourceManager.GetString("pointFilteringParametersDesc", resourceCulture);
            }
        }
        
        internal static string poissonRatioMax {
            get {
                return ResourceManager.GetString("poissonRatioMax", resourceCulture);
            }
        }
        
        internal static string poissonRatioMaxDesc {
            get {
                return ResourceManager.GetString("poissonRatioMaxDesc", resourceCulture);
            }
        }
        
        internal static string poissonRatioMin {
            get {
                return ResourceManager.GetString("poissonRatioMin", resourceCulture);
            }
        }
        
        internal static string poissonRatioMinDesc {
            get {
                return ResourceManager.GetString("poissonRatioMinDesc", resourceCulture);
            }
        }
        
        internal static string postProcessingParameters {
            get {
                return ResourceManager.GetString("postProcessingParameters", resourceCulture);
            }
        }
        
        internal static string postProcessingParametersDesc {
            get {
                return ResourceManager.GetString("postProcessingParametersDesc", resourceCulture);
            }
        }
        
        internal static string recordedDataPlayback {
            get {
                return ResourceManager.GetString("recordedDataPlayback", resourceCulture);
            }
        }
        
        internal static string recordedDataPlaybackDesc {
            get {
                return ResourceManager.GetString("recordedDataPlaybackDesc", resourceCulture);
            }
        }
        
        internal static string recordedDataPlaybackFps {
            get {
                return ResourceManager.GetString("recordedDataPlaybackFps", resourceCulture);
            }
        }
        
        internal static string recordedDataPlaybackFpsCondition {
            get {
                return ResourceManager.GetString("recordedDataPlaybackFpsCondition", resourceCulture);
            }
        }
        
        internal static string recordedDataPlaybackFpsDesc {
            get {
                return ResourceManager.GetString("recordedDataPlaybackFpsDesc", resourceCulture);
            }
        }
        
        internal static string relativeRequiredSections {
            get {
                return ResourceManager.GetString("relativeRequiredSections", resourceCulture);
            }
        }
        
        internal static string relativeRequiredSectionsDesc {
            get {
                return ResourceManager.GetString("relativeRequiredSectionsDesc", resourceCulture);
            }
        }
        
        internal static string remotePresenter {
            get {
                return ResourceManager.GetString("remotePresenter", resourceCulture);
            }
        }
        
        internal static string remotePresenterDesc {
            get {
                return ResourceManager.GetString("remotePresenterDesc", resourceCulture);
            }
        }
        
        internal static string reportGeneration {
            get {
                return ResourceManager.GetString("reportGeneration", resourceCulture);
            }
        }
        
        internal static string reportGenerationDesc {
            get {
                return ResourceManager.GetString("reportGenerationDesc", resourceCulture);
            }
        }
        
        internal static string requestPassword {
            get {
                return ResourceManager.GetString("requestPassword", resourceCulture);
            }
        }
        
        internal static string requestPasswordDesc {
            get {
                return ResourceManager.GetString("requestPasswordDesc", resourceCulture);
            }
        }
        
        internal static string samplingRateHz {
            get {
                return ResourceManager.GetString("samplingRateHz", resourceCulture);
            }
        }
        
        internal static string samplingRateHzDesc {
            get {
                return ResourceManager.GetString("samplingRateHzDesc", resourceCulture);
            }
        }
        
        internal static string scaleStepMm {
            get {
                return ResourceManager.GetString("scaleStepMm", resourceCulture);
            }
        }
        
        internal static string scaleStepMmDesc {
            get {
                return ResourceManager.GetString("scaleStepMmDesc", resourceCulture);
            }
        }
        
        internal static string secondXLimitingLineMm {
            get {
                return ResourceManager.GetString("secondXLimitingLineMm", resourceCulture);
            }
        }
        
        internal static string secondXLimitingLineMmDesc {
            get {
                return ResourceManager.GetString("secondXLimitingLineMmDesc", resourceCulture);
            }
        }
        
        internal static string secondYLimitingLineMm {
            get {
                return ResourceManager.GetString("secondYLimitingLineMm", resourceCulture);
            }
        }
        
        internal static string secondYLimitingLineMmDesc {
            get {
                return ResourceManager.GetString("secondYLimitingLineMmDesc", resourceCulture);
            }
        }
        
        internal static string sectionCount {
            get {
                return ResourceManager.GetString("sectionCount", resourceCulture);
            }
        }
        
        internal static string sectionCountDesc {
            get {
                return ResourceManager.GetString("sectionCountDesc", resourceCulture);
            }
        }
        
        internal static string sectionSegmentCount {
            get {
                return ResourceManager.GetString("sectionSegmentCount", resourceCulture);
            }
        }
        
        internal static string sectionSegmentCountDesc {
            get {
                return ResourceManager.GetString("sectionSegmentCountDesc", resourceCulture);
            }
        }
        
        internal static string sectionSpacing {
            get {
                return ResourceManager.GetString("sectionSpacing", resourceCulture);
            }
        }
        
        internal static string sectionSpacingDesc {
            get {
                return ResourceManager.GetString("sectionSpacingDesc", resourceCulture);
            }
        }
        
        internal static string selectionMode {
            get {
                return ResourceManager.GetString("selectionMode", resourceCulture);
            }
        }
        
        internal static string selectionModeAbsChange {
            get {
                return ResourceManager.GetString("selectionModeAbsChange", resourceCulture);
            }
        }
        
        internal static string selectionModeAbsLength {
            get {
                return ResourceManager.GetString("selectionModeAbsLength", resourceCulture);
            }
        }
        
        internal static string selectionModeDesc {
            get {
                return ResourceManager.GetString("selectionModeDesc", resourceCulture);
            }
        }
        
        internal static string selectionModeRelative {
            get {
                return ResourceManager.GetString("selectionModeRelative", resourceCulture);
            }
        }
        
        internal static string selectLongest {
            get {
                return ResourceManager.GetString("selectLongest", resourceCulture);
            }
        }
        
        internal static string selectLongestDesc {
            get {
                return ResourceManager.GetString("selectLongestDesc", resourceCulture);
            }
        }
        
        internal static string sensorType {
            get {
                return ResourceManager.GetString("sensorType", resourceCulture);
            }
        }
        
        internal static string sensorTypeDesc {
            get {
                return ResourceManager.GetString("sensorTypeDesc", resourceCulture);
            }
        }
        
        internal static string serialPortOutput {
            get {
                return ResourceManager.GetString("serialPortOutput", resourceCulture);
            }
        }
        
        internal static string serialPortOutputDesc {
            get {
                return ResourceManager.GetString("serialPortOutputDesc", resourceCulture);
            }
        }
        
        internal static string seriesTypeLine {
            get {
                return ResourceManager.GetString("seriesTypeLine", resourceCulture);
            }
        }
        
        internal static string seriesTypePoint {
            get {
                return ResourceManager.GetString("seriesTypePoint", resourceCulture);
            }
        }
        
        internal static string seriesTypeSpline {
            get {
                return ResourceManager.GetString("seriesTypeSpline", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_AfterCenter {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_AfterCenter", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_AfterCenterDn {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_AfterCenterDn", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_BeforeCenter {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_BeforeCenter", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_BeforeCenterDn {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_BeforeCenterDn", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_Center {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_Center", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_CenterDn {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_CenterDn", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_Direction {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_Direction", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_DirectionDn {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_DirectionDn", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_MaxDistance {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_MaxDistance", resourceCulture);
            }
        }
        
        internal static string SimpleEdgeDetectorOptions_MaxDistanceDn {
            get {
                return ResourceManager.GetString("SimpleEdgeDetectorOptions_MaxDistanceDn", resourceCulture);
            }
        }
        
        internal static string slaveCameraTriggerParameters {
            get {
                return ResourceManager.GetString("slaveCameraTriggerParameters", resourceCulture);
            }
        }
        
        internal static string slaveCameraTriggerParametersDesc {
            get {
                return ResourceManager.GetString("slaveCameraTriggerParametersDesc", resourceCulture);
            }
        }
        
        internal static string splitComputedDataAmongMultipleFiles {
            get {
                return ResourceManager.GetString("splitComputedDataAmongMultipleFiles", resourceCulture);
            }
        }
        
        internal static string splitComputedDataAmongMultipleFilesDesc {
            get {
                return ResourceManager.GetString("splitComputedDataAmongMultipleFilesDesc", resourceCulture);
            }
        }
        
        internal static string standardSerialPortSendAll {
            get {
                return ResourceManager.GetString("standardSerialPortSendAll", resourceCulture);
            }
        }
        
        internal static string standardSerialPortSendAllDesc {
            get {
                return ResourceManager.GetString("standardSerialPortSendAllDesc", resourceCulture);
            }
        }
        
        internal static string stereoCorrelation {
            get {
                return ResourceManager.GetString("stereoCorrelation", resourceCulture);
            }
        }
        
        internal static string stereoCorrelationDesc {
            get {
                return ResourceManager.GetString("stereoCorrelationDesc", resourceCulture);
            }
        }
        
        internal static string stereoPairCorrealtionDesc {
            get {
                return ResourceManager.GetString("stereoPairCorrealtionDesc", resourceCulture);
            }
        }
        
        internal static string stereoPairCorrelation {
            get {
                return ResourceManager.GetString("stereoPairCorrelation", resourceCulture);
            }
        }
        
        internal static string storeDroppedCameraFramesInStorage {
            get {
                return ResourceManager.GetString("storeDroppedCameraFramesInStorage", resourceCulture);
            }
        }
        
        internal static string storeDroppedCameraFramesInStorageDesc {
            get {
                return ResourceManager.GetString("storeDroppedCameraFramesInStorageDesc", resourceCulture);
            }
        }
        
        internal static string StrainCropFactorPercent {
            get {
                return ResourceManager.GetString("StrainCropFactorPercent", resourceCulture);
            }
        }
        
        internal static string StrainCropFactorPercentDesc {
            get {
                return ResourceManager.GetString("StrainCropFactorPercentDesc", resourceCulture);
            }
        }
        
        internal static string subpixelModeEnabled {
            get {
                return ResourceManager.GetString("subpixelModeEnabled", resourceCulture);
            }
        }
        
        internal static string subpixelModeEnabledDesc {
            get {
                return ResourceManager.GetString("subpixelModeEnabledDesc", resourceCulture);
            }
        }
        
        internal static string templateSizeDesc {
            get {
                return ResourceManager.GetString("templateSizeDesc", resourceCulture);
            }
        }
        
        internal static string tensileTracker {
            get {
                return ResourceManager.GetString("tensileTracker", resourceCulture);
            }
        }
        
        internal static string tensileTrackerDesc {
            get {
                return ResourceManager.GetString("tensileTrackerDesc", resourceCulture);
            }
        }
        
        internal static string Tensor3DComputationMethod {
            get {
                return ResourceManager.GetString("Tensor3DComputationMethod", resourceCulture);
            }
        }
        
        internal static string Tensor3DComputationMethodDesc {
            get {
                return ResourceManager.GetString("Tensor3DComputationMethodDesc", resourceCulture);
            }
        }
        
        internal static string tensorType {
            get {
                return ResourceManager.GetString("tensorType", resourceCulture);
            }
        }
        
        internal static string tensorTypeDesc {
            get {
                return ResourceManager.GetString("tensorTypeDesc", resourceCulture);
            }
        }
        
        internal static string testGmbhComPort {
            get {
                return ResourceManager.GetString("testGmbhComPort", resourceCulture);
            }
        }
        
        internal static string testGmbhComPortDesc {
            get {
                return ResourceManager.GetString("testGmbhComPortDesc", resourceCulture);
            }
        }
        
        internal static string testRig {
            get {
                return ResourceManager.GetString("testRig", resourceCulture);
            }
        }
        
        internal static string testRigDesc {
            get {
                return ResourceManager.GetString("testRigDesc", resourceCulture);
            }
        }
        
        internal static string testRigOutputServiceSendIntervalHz {
            get {
                return ResourceManager.GetString("testRigOutputServiceSendIntervalHz", resourceCulture);
            }
        }
        
        internal static string testRigOutputServiceSendIntervalHzDesc {
            get {
                return ResourceManager.GetString("testRigOutputServiceSendIntervalHzDesc", resourceCulture);
            }
        }
        
        internal static string transformationCalculationMethodIn3D {
            get {
                return ResourceManager.GetString("transformationCalculationMethodIn3D", resourceCulture);
            }
        }
        
        internal static string transformationCalculationMethodIn3DDesc {
            get {
                return ResourceManager.GetString("transformationCalculationMethodIn3DDesc", resourceCulture);
            }
        }
        
        internal static string uiRefreshNthWhenRunning {
            get {
                return ResourceManager.GetString("uiRefreshNthWhenRunning", resourceCulture);
            }
        }
        
        internal static string uiRefreshNthWhenRunningDesc {
            get {
                return ResourceManager.GetString("uiRefreshNthWhenRunningDesc", resourceCulture);
            }
        }
        
        internal static string uiRefreshRateHzWhenIdle {
            get {
                return ResourceManager.GetString("uiRefreshRateHzWhenIdle", resourceCulture);
            }
        }
        
        internal static string uiRefreshRateHzWhenIdleDesc {
            get {
                return ResourceManager.GetString("uiRefreshRateHzWhenIdleDesc", resourceCulture);
            }
        }
        
        internal static string usbRelay {
            get {
                return ResourceManager.GetString("usbRelay", resourceCulture);
            }
        }
        
        internal static string usbRelayParamsDesc {
            get {
                return ResourceManager.GetString("usbRelayParamsDesc", resourceCulture);
            }
        }
        
        internal static string useExactNumberOfDecimalPlacesInScale {
            get {
                return ResourceManager.GetString("useExactNumberOfDecimalPlacesInScale", resourceCulture);
            }
        }
        
        internal static string useExactNumberOfDecimalPlacesInScaleDesc {
            get {
                return ResourceManager.GetString("useExactNumberOfDecimalPlacesInScaleDesc", resourceCulture);
            }
        }
        
        internal static string useOpenGlDebugContext {
            get {
                return ResourceManager.GetString("useOpenGlDebugContext", resourceCulture);
            }
        }
        
        internal static string useOpenGlDebugContextDesc {
            get {
                return ResourceManager.GetString("useOpenGlDebugContextDesc", resourceCulture);
            }
        }
        
        internal static string useSuperExponentialFormat {
            get {
                return ResourceManager.GetString("useSuperExponentialFormat", resourceCulture);
            }
        }
        
        internal static string useSuperExponentialFormatDesc {
            get {
                return ResourceManager.GetString("useSuperExponentialFormatDesc", resourceCulture);
            }
        }
        
        internal static string value {
            get {
                return ResourceManager.GetString("value", resourceCulture);
            }
        }
        
        internal static string valueA {
            get {
                return ResourceManager.GetString("valueA", resourceCulture);
            }
        }
        
        internal static string valueB {
            get {
                return ResourceManager.GetString("valueB", resourceCulture);
            }
        }
        
        internal static string valueC {
            get {
                return ResourceManager.GetString("valueC", resourceCulture);
            }
        }
        
        internal static string valueD {
            get {
                return ResourceManager.GetString("valueD", resourceCulture);
            }
        }
        
        internal static string valueDesc {
            get {
                return ResourceManager.GetString("valueDesc", resourceCulture);
            }
        }
        
        internal static string valueE {
            get {
                return ResourceManager.GetString("valueE", resourceCulture);
            }
        }
        
        internal static string valueF {
            get {
                return ResourceManager.GetString("valueF", resourceCulture);
            }
        }
        
        internal static string valueG {
            get {
                return ResourceManager.GetString("valueG", resourceCulture);
            }
        }
        
        internal static string valueH {
            get {
                return ResourceManager.GetString("valueH", resourceCulture);
            }
        }
        
        internal static string valueIndex {
            get {
                return ResourceManager.GetString("valueIndex", resourceCulture);
            }
        }
        
        internal static string valueIndexDesc {
            get {
                return ResourceManager.GetString("valueIndexDesc", resourceCulture);
            }
        }
        
        internal static string valueInRangeMsg {
            get {
                return ResourceManager.GetString("valueInRangeMsg", resourceCulture);
            }
        }
        
        internal static string valueLargerThanZeroMsg {
            get {
                return ResourceManager.GetString("valueLargerThanZeroMsg", resourceCulture);
            }
        }
        
        internal static string valueLowerThanZeroMsg {
            get {
                return ResourceManager.GetString("valueLowerThanZeroMsg", resourceCulture);
            }
        }
        
        internal static string vectorDensity {
            get {
                return ResourceManager.GetString("vectorDensity", resourceCulture);
            }
        }
        
        internal static string vectorDensityDesc {
            get {
                return ResourceManager.GetString("vectorDensityDesc", resourceCulture);
            }
        }
        
        internal static string vectorMultiplier {
            get {
                return ResourceManager.GetString("vectorMultiplier", resourceCulture);
            }
        }
        
        internal static string vectorMultiplierDesc {
            get {
                return ResourceManager.GetString("vectorMultiplierDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyBlackmanWindowDesc {
            get {
                return ResourceManager.GetString("vibrographyBlackmanWindowDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyFlatTopWindowDesc {
            get {
                return ResourceManager.GetString("vibrographyFlatTopWindowDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyHammingWindowDesc {
            get {
                return ResourceManager.GetString("vibrographyHammingWindowDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyHannWindowDesc {
            get {
                return ResourceManager.GetString("vibrographyHannWindowDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyParameters {
            get {
                return ResourceManager.GetString("vibrographyParameters", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersDataStep {
            get {
                return ResourceManager.GetString("vibrographyParametersDataStep", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersDataStepDesc {
            get {
                return ResourceManager.GetString("vibrographyParametersDataStepDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersDesc {
            get {
                return ResourceManager.GetString("vibrographyParametersDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersMethod {
            get {
                return ResourceManager.GetString("vibrographyParametersMethod", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersMethodDesc {
            get {
                return ResourceManager.GetString("vibrographyParametersMethodDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersWindowSize {
            get {
                return ResourceManager.GetString("vibrographyParametersWindowSize", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersWindowSizeDesc {
            get {
                return ResourceManager.GetString("vibrographyParametersWindowSizeDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersWindowType {
            get {
                return ResourceManager.GetString("vibrographyParametersWindowType", resourceCulture);
            }
        }
        
        internal static string vibrographyParametersWindowTypeDesc {
            get {
                return ResourceManager.GetString("vibrographyParametersWindowTypeDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyRectangularWindowDesc {
            get {
                return ResourceManager.GetString("vibrographyRectangularWindowDesc", resourceCulture);
            }
        }
        
        internal static string vibrographySingleSpectrumDesc {
            get {
                return ResourceManager.GetString("vibrographySingleSpectrumDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyTukeyWindowDesc {
            get {
                return ResourceManager.GetString("vibrographyTukeyWindowDesc", resourceCulture);
            }
        }
        
        internal static string vibrographyWelchsMethodDesc {
            get {
                return ResourceManager.GetString("vibrographyWelchsMethodDesc", resourceCulture);
            }
        }
        
        internal static string widthCorrelation {
            get {
                return ResourceManager.GetString("widthCorrelation", resourceCulture);
            }
        }
        
        internal static string widthCorrelationDesc {
            get {
                return ResourceManager.GetString("widthCorrelationDesc", resourceCulture);
            }
        }
        
        internal static string widthDetection {
            get {
                return ResourceManager.GetString("widthDetection", resourceCulture);
            }
        }
        
        internal static string widthDetectionDesc {
            get {
                return ResourceManager.GetString("widthDetectionDesc", resourceCulture);
            }
        }
        
        internal static string widthMeasurementParameters {
            get {
                return ResourceManager.GetString("widthMeasurementParameters", resourceCulture);
            }
        }
        
        internal static string widthMeasurementParametersDesc {
            get {
                return ResourceManager.GetString("widthMeasurementParametersDesc", resourceCulture);
            }
        }
        
        internal static string XYPlane {
            get {
                return ResourceManager.GetString("XYPlane", resourceCulture);
            }
        }
    }
}
