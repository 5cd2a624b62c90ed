namespace EvraRen.UI.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class UiStrings
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UiStrings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvraRen.UI.Properties.UiStrings", typeof(UiStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string activateAOISelection
        {
            get
            {
                return ResourceManager.GetString("activateAOISelection", resourceCulture);
            }
        }

        public static string activeStereoCamera
        {
            get
            {
                return ResourceManager.GetString("activeStereoCamera", resourceCulture);
            }
        }

        public static string addTestRigUserValueWarning
        {
            get
            {
                return ResourceManager.GetString("addTestRigUserValueWarning", resourceCulture);
            }
        }

        public static string adjustAxesRanges
        {
            get
            {
                return ResourceManager.GetString("adjustAxesRanges", resourceCulture);
            }
        }

        public static string adjustedToMaximalStr
        {
            get
            {
                return ResourceManager.GetString("adjustedToMaximalStr", resourceCulture);
            }
        }

        public static string adjustedToMinimalStr
        {
            get
            {
                return ResourceManager.GetString("adjustedToMinimalStr", resourceCulture);
            }
        }

        public static string allValues
        {
            get
            {
                return ResourceManager.GetString("allValues", resourceCulture);
            }
        }

        public static string alreadyExistsStr
        {
            get
            {
                return ResourceManager.GetString("alreadyExistsStr", resourceCulture);
            }
        }

        public static string amplitudeAxis
        {
            get
            {
                return ResourceManager.GetString("amplitudeAxis", resourceCulture);
            }
        }

        public static string amplitudeGraphTitle
        {
            get
            {
                return ResourceManager.GetString("amplitudeGraphTitle", resourceCulture);
            }
        }

        public static string amplitudeStr
        {
            get
            {
                return ResourceManager.GetString("amplitudeStr", resourceCulture);
            }
        }

        public static string animateODS
        {
            get
            {
                return ResourceManager.GetString("animateODS", resourceCulture);
            }
        }

        public static string applyAOISelection
        {
            get
            {
                return ResourceManager.GetString("applyAOISelection", resourceCulture);
            }
        }

        public static string autoTemplateSize
        {
            get
            {
                return ResourceManager.GetString("autoTemplateSize", resourceCulture);
            }
        }

        public static string batchesStr
        {
            get
            {
                return ResourceManager.GetString("batchesStr", resourceCulture);
            }
        }

        public static string cameraCalibratedStr
        {
            get
            {
                return ResourceManager.GetString("cameraCalibratedStr", resourceCulture);
            }
        }

        public static string cameraCalibrationInactiveStr
        {
            get
            {
                return ResourceManager.GetString("cameraCalibrationInactiveStr", resourceCulture);
            }
        }

        public static string cameraCalibrationStatusButtonToolTip
        {
            get
            {
                return ResourceManager.GetString("cameraCalibrationStatusButtonToolTip", resourceCulture);
            }
        }

        public static string cameraIsUsed
        {
            get
            {
                return ResourceManager.GetString("cameraIsUsed", resourceCulture);
            }
        }

        public static string cameraNotCalibratedStr
        {
            get
            {
                return ResourceManager.GetString("cameraNotCalibratedStr", resourceCulture);
            }
        }

        public static string camerasCalibratedStr
        {
            get
            {
                return ResourceManager.GetString("camerasCalibratedStr", resourceCulture);
            }
        }

        public static string camerasNotCalibratedStr
        {
            get
            {
                return ResourceManager.GetString("camerasNotCalibratedStr", resourceCulture);
            }
        }

        public static string camerasSelectionErrorFound
        {
            get
            {
                return ResourceManager.GetString("camerasSelectionErrorFound", resourceCulture);
            }
        }

        public static string cameraStr
        {
            get
            {
                return ResourceManager.GetString("cameraStr", resourceCulture);
            }
        }

        public static string camerasUnitCamerasInPairIsNotUnique
        {
            get
            {
                return ResourceManager.GetString("camerasUnitCamerasInPairIsNotUnique", resourceCulture);
            }
        }

        public static string camerasUnitImportedImageCntMismatch
        {
            get
            {
                return ResourceManager.GetString("camerasUnitImportedImageCntMismatch", resourceCulture);
            }
        }

        public static string camerasUnitMonoCamerasIsNotUnique
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMonoCamerasIsNotUnique", resourceCulture);
            }
        }

        public static string camerasUnitMonoNotFinished
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMonoNotFinished", resourceCulture);
            }
        }

        public static string camerasUnitMonoNotUnique
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMonoNotUnique", resourceCulture);
            }
        }

        public static string camerasUnitMonoStitchedFrameSizeMismatch
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMonoStitchedFrameSizeMismatch", resourceCulture);
            }
        }

        public static string camerasUnitMonoStitchedNotFinished
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMonoStitchedNotFinished", resourceCulture);
            }
        }

        public static string camerasUnitMonoStitchedNotUnique
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMonoStitchedNotUnique", resourceCulture);
            }
        }

        public static string camerasUnitMustBeChecked
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMustBeChecked", resourceCulture);
            }
        }

        public static string camerasUnitMustBeSelected
        {
            get
            {
                return ResourceManager.GetString("camerasUnitMustBeSelected", resourceCulture);
            }
        }

        public static string camerasUnitStereoFrameSizeMismatch
        {
            get
            {
                return ResourceManager.GetString("camerasUnitStereoFrameSizeMismatch", resourceCulture);
            }
        }

        public static string camerasUnitStereoImportedImageCntMismatch
        {
            get
            {
                return ResourceManager.GetString("camerasUnitStereoImportedImageCntMismatch", resourceCulture);
            }
        }

        public static string camerasUnitStereoNotFinished
        {
            get
            {
                return ResourceManager.GetString("camerasUnitStereoNotFinished", resourceCulture);
            }
        }

        public static string camerasUnitStereoNotUnique
        {
            get
            {
                return ResourceManager.GetString("camerasUnitStereoNotUnique", resourceCulture);
            }
        }

        public static string CannotRevertProjectFile
        {
            get
            {
                return ResourceManager.GetString("CannotRevertProjectFile", resourceCulture);
            }
        }

        public static string canvasNotEmptyWarningStr
        {
            get
            {
                return ResourceManager.GetString("canvasNotEmptyWarningStr", resourceCulture);
            }
        }

        public static string centerOfGraphStr
        {
            get
            {
                return ResourceManager.GetString("centerOfGraphStr", resourceCulture);
            }
        }

        public static string changeSelectedData
        {
            get
            {
                return ResourceManager.GetString("changeSelectedData", resourceCulture);
            }
        }

        public static string clearAllWarningStr
        {
            get
            {
                return ResourceManager.GetString("clearAllWarningStr", resourceCulture);
            }
        }

        public static string computationSettingsResetStr
        {
            get
            {
                return ResourceManager.GetString("computationSettingsResetStr", resourceCulture);
            }
        }

        public static string computationSettingsWarning
        {
            get
            {
                return ResourceManager.GetString("computationSettingsWarning", resourceCulture);
            }
        }

        public static string configureCustomSeries
        {
            get
            {
                return ResourceManager.GetString("configureCustomSeries", resourceCulture);
            }
        }

        public static string contextMenuGraphAnnotations
        {
            get
            {
                return ResourceManager.GetString("contextMenuGraphAnnotations", resourceCulture);
            }
        }

        public static string contextMenuGraphType
        {
            get
            {
                return ResourceManager.GetString("contextMenuGraphType", resourceCulture);
            }
        }

        public static string copyGraph
        {
            get
            {
                return ResourceManager.GetString("copyGraph", resourceCulture);
            }
        }

        public static string copyGraphPreset
        {
            get
            {
                return ResourceManager.GetString("copyGraphPreset", resourceCulture);
            }
        }

        public static string copyGraphPresetCaption
        {
            get
            {
                return ResourceManager.GetString("copyGraphPresetCaption", resourceCulture);
            }
        }

        public static string copyPresetCaption
        {
            get
            {
                return ResourceManager.GetString("copyPresetCaption", resourceCulture);
            }
        }

        public static string copyPresetSettings
        {
            get
            {
                return ResourceManager.GetString("copyPresetSettings", resourceCulture);
            }
        }

        public static string daysStr
        {
            get
            {
                return ResourceManager.GetString("daysStr", resourceCulture);
            }
        }

        public static string decibelsAmplitudeAxis
        {
            get
            {
                return ResourceManager.GetString("decibelsAmplitudeAxis", resourceCulture);
            }
        }

        public static string deformedUpperStr
        {
            get
            {
                return ResourceManager.GetString("deformedUpperStr", resourceCulture);
            }
        }

        public static string degreesAmplitudeAxis
        {
            get
            {
                return ResourceManager.GetString("degreesAmplitudeAxis", resourceCulture);
            }
        }

        public static string DeleteExampleQuestion
        {
            get
            {
                return ResourceManager.GetString("DeleteExampleQuestion", resourceCulture);
            }
        }

        public static string deleteFilter
        {
            get
            {
                return ResourceManager.GetString("deleteFilter", resourceCulture);
            }
        }

        public static string deleteFilterQuestion
        {
            get
            {
                return ResourceManager.GetString("deleteFilterQuestion", resourceCulture);
            }
        }

        public static string deleteProjectStr
        {
            get
            {
                return ResourceManager.GetString("deleteProjectStr", resourceCulture);
            }
        }

        public static string DeleteQuestion
        {
            get
            {
                return ResourceManager.GetString("DeleteQuestion", resourceCulture);
            }
        }

        public static string deleteQuestionStr
        {
            get
            {
                return ResourceManager.GetString("deleteQuestionStr", resourceCulture);
            }
        }

        public static string deleteTestRigPreset
        {
            get
            {
                return ResourceManager.GetString("deleteTestRigPreset", resourceCulture);
            }
        }

        public static string deleteTestRigPresetCaption
        {
            get
            {
                return ResourceManager.GetString("deleteTestRigPresetCaption", resourceCulture);
            }
        }

        public static string displacementMultiplier
        {
            get
            {
                return ResourceManager.GetString("displacementMultiplier", resourceCulture);
            }
        }

        public static string displayedValue
        {
            get
            {
                return ResourceManager.GetString("displayedValue", resourceCulture);
            }
        }

        public static string Download
        {
            get
            {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }

        public static string Downloaded
        {
            get
            {
                return ResourceManager.GetString("Downloaded", resourceCulture);
            }
        }

        public static string DownloadedFiles
        {
            get
            {
                return ResourceManager.GetString("DownloadedFiles", resourceCulture);
            }
        }

        public static string Downloading
        {
            get
            {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }

        public static string energyGraphTitle
        {
            get
            {
                return ResourceManager.GetString("energyGraphTitle", resourceCulture);
            }
        }

        public static string energyStr
        {
            get
            {
                return ResourceManager.GetString("energyStr", resourceCulture);
            }
        }

        public static string enterPinStr
        {
            get
            {
                return ResourceManager.GetString("enterPinStr", resourceCulture);
            }
        }

        public static string errorPxExceptionStr
        {
            get
            {
                return ResourceManager.GetString("errorPxExceptionStr", resourceCulture);
            }
        }

        public static string errorsFound
        {
            get
            {
                return ResourceManager.GetString("errorsFound", resourceCulture);
            }
        }

        public static string Example
        {
            get
            {
                return ResourceManager.GetString("Example", resourceCulture);
            }
        }

        public static string ExampleBrowserInitalizing
        {
            get
            {
                return ResourceManager.GetString("ExampleBrowserInitalizing", resourceCulture);
            }
        }

        public static string ExampleCanNotBeDeleted
        {
            get
            {
                return ResourceManager.GetString("ExampleCanNotBeDeleted", resourceCulture);
            }
        }

        public static string ExampleDeleteError
        {
            get
            {
                return ResourceManager.GetString("ExampleDeleteError", resourceCulture);
            }
        }

        public static string ExampleDownloadError
        {
            get
            {
                return ResourceManager.GetString("ExampleDownloadError", resourceCulture);
            }
        }

        public static string ExampleDownloadFile
        {
            get
            {
                return ResourceManager.GetString("ExampleDownloadFile", resourceCulture);
            }
        }

        public static string ExampleDownloadInit
        {
            get
            {
                return ResourceManager.GetString("ExampleDownloadInit", resourceCulture);
            }
        }

        public static string ExampleIsNotDownloaded
        {
            get
            {
                return ResourceManager.GetString("ExampleIsNotDownloaded", resourceCulture);
            }
        }

        public static string ExampleIsNotDownloadedWrn
        {
            get
            {
                return ResourceManager.GetString("ExampleIsNotDownloadedWrn", resourceCulture);
            }
        }

        public static string ExampleLocalBrowserInitError
        {
            get
            {
                return ResourceManager.GetString("ExampleLocalBrowserInitError", resourceCulture);
            }
        }

        public static string ExampleNotAvailable
        {
            get
            {
                return ResourceManager.GetString("ExampleNotAvailable", resourceCulture);
            }
        }

        public static string ExampleNotSelect
        {
            get
            {
                return ResourceManager.GetString("ExampleNotSelect", resourceCulture);
            }
        }

        public static string ExamplesFailedToConnect
        {
            get
            {
                return ResourceManager.GetString("ExamplesFailedToConnect", resourceCulture);
            }
        }

        public static string exportData
        {
            get
            {
                return ResourceManager.GetString("exportData", resourceCulture);
            }
        }

        public static string exportSingleItemSelectionWarning
        {
            get
            {
                return ResourceManager.GetString("exportSingleItemSelectionWarning", resourceCulture);
            }
        }

        public static string extensometerCalibrationIsActive
        {
            get
            {
                return ResourceManager.GetString("extensometerCalibrationIsActive", resourceCulture);
            }
        }

        public static string extensometerCalibrationNotAvailable
        {
            get
            {
                return ResourceManager.GetString("extensometerCalibrationNotAvailable", resourceCulture);
            }
        }

        public static string ExtractingImages
        {
            get
            {
                return ResourceManager.GetString("ExtractingImages", resourceCulture);
            }
        }

        public static string featureLimitedByLicense
        {
            get
            {
                return ResourceManager.GetString("featureLimitedByLicense", resourceCulture);
            }
        }

        public static string finishStr
        {
            get
            {
                return ResourceManager.GetString("finishStr", resourceCulture);
            }
        }

        public static string flcAnalysisToolStartFailed
        {
            get
            {
                return ResourceManager.GetString("flcAnalysisToolStartFailed", resourceCulture);
            }
        }

        public static string frameCountExceedsTimestamps
        {
            get
            {
                return ResourceManager.GetString("frameCountExceedsTimestamps", resourceCulture);
            }
        }

        public static string framesExposedWarningStr
        {
            get
            {
                return ResourceManager.GetString("framesExposedWarningStr", resourceCulture);
            }
        }

        public static string framesSelectedStr
        {
            get
            {
                return ResourceManager.GetString("framesSelectedStr", resourceCulture);
            }
        }

        public static string framesStr
        {
            get
            {
                return ResourceManager.GetString("framesStr", resourceCulture);
            }
        }

        public static string frameStr
        {
            get
            {
                return ResourceManager.GetString("frameStr", resourceCulture);
            }
        }

        public static string freeRun
        {
            get
            {
                return ResourceManager.GetString("freeRun", resourceCulture);
            }
        }

        public static string frequencyAxis
        {
            get
            {
                return ResourceManager.GetString("frequencyAxis", resourceCulture);
            }
        }

        public static string frequencyStr
        {
            get
            {
                return ResourceManager.GetString("frequencyStr", resourceCulture);
            }
        }

        public static string graphConfigurator
        {
            get
            {
                return ResourceManager.GetString("graphConfigurator", resourceCulture);
            }
        }

        public static string GraphConfiguratorDialog_ReadOnlyPresetModificationCannotBeSaved
        {
            get
            {
                return ResourceManager.GetString("GraphConfiguratorDialog_ReadOnlyPresetModificationCannotBeSaved", resourceCulture);
            }
        }

        public static string graphConfiguratorNoDataSelected
        {
            get
            {
                return ResourceManager.GetString("graphConfiguratorNoDataSelected", resourceCulture);
            }
        }

        public static string graphConfiguratorTitlesWarning
        {
            get
            {
                return ResourceManager.GetString("graphConfiguratorTitlesWarning", resourceCulture);
            }
        }

        public static string gridNotFoundForCameraCalibrationStr
        {
            get
            {
                return ResourceManager.GetString("gridNotFoundForCameraCalibrationStr", resourceCulture);
            }
        }

        public static string gridNotFoundForCoordinateCalibrationStr
        {
            get
            {
                return ResourceManager.GetString("gridNotFoundForCoordinateCalibrationStr", resourceCulture);
            }
        }

        public static string helpFileOpenError
        {
            get
            {
                return ResourceManager.GetString("helpFileOpenError", resourceCulture);
            }
        }

        public static string hideColorMap
        {
            get
            {
                return ResourceManager.GetString("hideColorMap", resourceCulture);
            }
        }

        public static string hideColorScale
        {
            get
            {
                return ResourceManager.GetString("hideColorScale", resourceCulture);
            }
        }

        public static string hideLabels
        {
            get
            {
                return ResourceManager.GetString("hideLabels", resourceCulture);
            }
        }

        public static string hideTextures
        {
            get
            {
                return ResourceManager.GetString("hideTextures", resourceCulture);
            }
        }

        public static string highspeedCameraWarrning
        {
            get
            {
                return ResourceManager.GetString("highspeedCameraWarrning", resourceCulture);
            }
        }

        public static string highSpeedErasesDataWarningStr
        {
            get
            {
                return ResourceManager.GetString("highSpeedErasesDataWarningStr", resourceCulture);
            }
        }

        public static string imagesSelectedStr
        {
            get
            {
                return ResourceManager.GetString("imagesSelectedStr", resourceCulture);
            }
        }

        public static string importedCamera
        {
            get
            {
                return ResourceManager.GetString("importedCamera", resourceCulture);
            }
        }

        public static string importedModelStr
        {
            get
            {
                return ResourceManager.GetString("importedModelStr", resourceCulture);
            }
        }

        public static string importedValuesGraphTitle
        {
            get
            {
                return ResourceManager.GetString("importedValuesGraphTitle", resourceCulture);
            }
        }

        public static string importImageFiles
        {
            get
            {
                return ResourceManager.GetString("importImageFiles", resourceCulture);
            }
        }

        public static string importMercuryProject
        {
            get
            {
                return ResourceManager.GetString("importMercuryProject", resourceCulture);
            }
        }

        public static string importProjectFileFailed
        {
            get
            {
                return ResourceManager.GetString("importProjectFileFailed", resourceCulture);
            }
        }

        public static string importTestRigPresetFailed
        {
            get
            {
                return ResourceManager.GetString("importTestRigPresetFailed", resourceCulture);
            }
        }

        public static string importVideoFile
        {
            get
            {
                return ResourceManager.GetString("importVideoFile", resourceCulture);
            }
        }

        public static string increasingEnvelopeFreqWarning
        {
            get
            {
                return ResourceManager.GetString("increasingEnvelopeFreqWarning", resourceCulture);
            }
        }

        public static string indexOfImportedData
        {
            get
            {
                return ResourceManager.GetString("indexOfImportedData", resourceCulture);
            }
        }

        public static string invalidPassword
        {
            get
            {
                return ResourceManager.GetString("invalidPassword", resourceCulture);
            }
        }

        public static string invertColors
        {
            get
            {
                return ResourceManager.GetString("invertColors", resourceCulture);
            }
        }

        public static string leftUpperStr
        {
            get
            {
                return ResourceManager.GetString("leftUpperStr", resourceCulture);
            }
        }

        public static string LicenseCameraWarning
        {
            get
            {
                return ResourceManager.GetString("LicenseCameraWarning", resourceCulture);
            }
        }

        public static string linearAxis
        {
            get
            {
                return ResourceManager.GetString("linearAxis", resourceCulture);
            }
        }

        public static string linearRegerssion
        {
            get
            {
                return ResourceManager.GetString("linearRegerssion", resourceCulture);
            }
        }

        public static string lineProbeStr
        {
            get
            {
                return ResourceManager.GetString("lineProbeStr", resourceCulture);
            }
        }

        public static string liteViewShortcutCreated
        {
            get
            {
                return ResourceManager.GetString("liteViewShortcutCreated", resourceCulture);
            }
        }

        public static string liteViewShortcutCreationFailed
        {
            get
            {
                return ResourceManager.GetString("liteViewShortcutCreationFailed", resourceCulture);
            }
        }

        public static string liveCameraRunStr
        {
            get
            {
                return ResourceManager.GetString("liveCameraRunStr", resourceCulture);
            }
        }

        public static string liveCameraStopStr
        {
            get
            {
                return ResourceManager.GetString("liveCameraStopStr", resourceCulture);
            }
        }

        public static string lockReferenceToolTip
        {
            get
            {
                return ResourceManager.GetString("lockReferenceToolTip", resourceCulture);
            }
        }

        public static string lockRotationPivot
        {
            get
            {
                return ResourceManager.GetString("lockRotationPivot", resourceCulture);
            }
        }

        public static string logarithmicAxis
        {
            get
            {
                return ResourceManager.GetString("logarithmicAxis", resourceCulture);
            }
        }

        public static string masterCameraMonoTitle
        {
            get
            {
                return ResourceManager.GetString("masterCameraMonoTitle", resourceCulture);
            }
        }

        public static string masterCameraReferencePrefix
        {
            get
            {
                return ResourceManager.GetString("masterCameraReferencePrefix", resourceCulture);
            }
        }

        public static string masterCameraStereoTitleLeft
        {
            get
            {
                return ResourceManager.GetString("masterCameraStereoTitleLeft", resourceCulture);
            }
        }

        public static string masterCameraStereoTitleRight
        {
            get
            {
                return ResourceManager.GetString("masterCameraStereoTitleRight", resourceCulture);
            }
        }

        public static string masterCameraStitchedMonoTitle
        {
            get
            {
                return ResourceManager.GetString("masterCameraStitchedMonoTitle", resourceCulture);
            }
        }

        public static string mdEndAndFrequency
        {
            get
            {
                return ResourceManager.GetString("mdEndAndFrequency", resourceCulture);
            }
        }

        public static string mdStartAndEnd
        {
            get
            {
                return ResourceManager.GetString("mdStartAndEnd", resourceCulture);
            }
        }

        public static string mdStartAndFrequency
        {
            get
            {
                return ResourceManager.GetString("mdStartAndFrequency", resourceCulture);
            }
        }

        public static string measuredValuesGraphTitle
        {
            get
            {
                return ResourceManager.GetString("measuredValuesGraphTitle", resourceCulture);
            }
        }

        public static string measurementNextRecord
        {
            get
            {
                return ResourceManager.GetString("measurementNextRecord", resourceCulture);
            }
        }

        public static string measurementRecordingPaused
        {
            get
            {
                return ResourceManager.GetString("measurementRecordingPaused", resourceCulture);
            }
        }

        public static string measurementRecordingResumed
        {
            get
            {
                return ResourceManager.GetString("measurementRecordingResumed", resourceCulture);
            }
        }

        public static string Modified
        {
            get
            {
                return ResourceManager.GetString("Modified", resourceCulture);
            }
        }

        public static string motionRemovalFailed
        {
            get
            {
                return ResourceManager.GetString("motionRemovalFailed", resourceCulture);
            }
        }

        public static string motorOff
        {
            get
            {
                return ResourceManager.GetString("motorOff", resourceCulture);
            }
        }

        public static string motorOn
        {
            get
            {
                return ResourceManager.GetString("motorOn", resourceCulture);
            }
        }

        public static string nameAlreadyTakenError
        {
            get
            {
                return ResourceManager.GetString("nameAlreadyTakenError", resourceCulture);
            }
        }

        public static string nameEmptyError
        {
            get
            {
                return ResourceManager.GetString("nameEmptyError", resourceCulture);
            }
        }

        public static string noDataToExport
        {
            get
            {
                return ResourceManager.GetString("noDataToExport", resourceCulture);
            }
        }

        public static string noDataToImport
        {
            get
            {
                return ResourceManager.GetString("noDataToImport", resourceCulture);
            }
        }

        public static string noFullfieldDataToExport
        {
            get
            {
                return ResourceManager.GetString("noFullfieldDataToExport", resourceCulture);
            }
        }

        public static string noIOServicePresent
        {
            get
            {
                return ResourceManager.GetString("noIOServicePresent", resourceCulture);
            }
        }

        public static string noOutputFile
        {
            get
            {
                return ResourceManager.GetString("noOutputFile", resourceCulture);
            }
        }

        public static string noRecordedDataToExport
        {
            get
            {
                return ResourceManager.GetString("noRecordedDataToExport", resourceCulture);
            }
        }

        public static string noTimeSliceMarkSet
        {
            get
            {
                return ResourceManager.GetString("noTimeSliceMarkSet", resourceCulture);
            }
        }

        public static string NotValidRemoteSource
        {
            get
            {
                return ResourceManager.GetString("NotValidRemoteSource", resourceCulture);
            }
        }

        public static string octaveEnergyGraphTitle
        {
            get
            {
                return ResourceManager.GetString("octaveEnergyGraphTitle", resourceCulture);
            }
        }

        public static string octavePowerGraphTitle
        {
            get
            {
                return ResourceManager.GetString("octavePowerGraphTitle", resourceCulture);
            }
        }

        public static string octavesFrequencyAxis
        {
            get
            {
                return ResourceManager.GetString("octavesFrequencyAxis", resourceCulture);
            }
        }

        public static string Online
        {
            get
            {
                return ResourceManager.GetString("Online", resourceCulture);
            }
        }

        public static string orthographicProjection
        {
            get
            {
                return ResourceManager.GetString("orthographicProjection", resourceCulture);
            }
        }

        public static string OutOfDate
        {
            get
            {
                return ResourceManager.GetString("OutOfDate", resourceCulture);
            }
        }

        public static string outputFileNotRooted
        {
            get
            {
                return ResourceManager.GetString("outputFileNotRooted", resourceCulture);
            }
        }

        public static string pairStr
        {
            get
            {
                return ResourceManager.GetString("pairStr", resourceCulture);
            }
        }

        public static string parametersNotDetected
        {
            get
            {
                return ResourceManager.GetString("parametersNotDetected", resourceCulture);
            }
        }

        public static string passwordDoesNotMatch
        {
            get
            {
                return ResourceManager.GetString("passwordDoesNotMatch", resourceCulture);
            }
        }

        public static string passwordEmpty
        {
            get
            {
                return ResourceManager.GetString("passwordEmpty", resourceCulture);
            }
        }

        public static string phaseAxis
        {
            get
            {
                return ResourceManager.GetString("phaseAxis", resourceCulture);
            }
        }

        public static string phaseGraphTitle
        {
            get
            {
                return ResourceManager.GetString("phaseGraphTitle", resourceCulture);
            }
        }

        public static string phaseStr
        {
            get
            {
                return ResourceManager.GetString("phaseStr", resourceCulture);
            }
        }

        public static string pointProbeStr
        {
            get
            {
                return ResourceManager.GetString("pointProbeStr", resourceCulture);
            }
        }

        public static string polylineProbeStr
        {
            get
            {
                return ResourceManager.GetString("polylineProbeStr", resourceCulture);
            }
        }

        public static string powerGraphTitle
        {
            get
            {
                return ResourceManager.GetString("powerGraphTitle", resourceCulture);
            }
        }

        public static string powerStr
        {
            get
            {
                return ResourceManager.GetString("powerStr", resourceCulture);
            }
        }

        public static string presentationSettingsResetStr
        {
            get
            {
                return ResourceManager.GetString("presentationSettingsResetStr", resourceCulture);
            }
        }

        public static string presentationSettingsWarning
        {
            get
            {
                return ResourceManager.GetString("presentationSettingsWarning", resourceCulture);
            }
        }

        public static string presetNameAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("presetNameAlreadyExists", resourceCulture);
            }
        }

        public static string projectSettingsLoadStr
        {
            get
            {
                return ResourceManager.GetString("projectSettingsLoadStr", resourceCulture);
            }
        }

        public static string projectSettingsSaveStr
        {
            get
            {
                return ResourceManager.GetString("projectSettingsSaveStr", resourceCulture);
            }
        }

        public static string projectStr
        {
            get
            {
                return ResourceManager.GetString("projectStr", resourceCulture);
            }
        }

        public static string pts
        {
            get
            {
                return ResourceManager.GetString("pts", resourceCulture);
            }
        }

        public static string radiansSlashPiAmplitudeAxis
        {
            get
            {
                return ResourceManager.GetString("radiansSlashPiAmplitudeAxis", resourceCulture);
            }
        }

        public static string readyButtonText
        {
            get
            {
                return ResourceManager.GetString("readyButtonText", resourceCulture);
            }
        }

        public static string referenceUpperStr
        {
            get
            {
                return ResourceManager.GetString("referenceUpperStr", resourceCulture);
            }
        }

        public static string RevertProject
        {
            get
            {
                return ResourceManager.GetString("RevertProject", resourceCulture);
            }
        }

        public static string rightUpperStr
        {
            get
            {
                return ResourceManager.GetString("rightUpperStr", resourceCulture);
            }
        }

        public static string saveCustomSeries
        {
            get
            {
                return ResourceManager.GetString("saveCustomSeries", resourceCulture);
            }
        }

        public static string saveCustomSeriesCaption
        {
            get
            {
                return ResourceManager.GetString("saveCustomSeriesCaption", resourceCulture);
            }
        }

        public static string saveGraphAs
        {
            get
            {
                return ResourceManager.GetString("saveGraphAs", resourceCulture);
            }
        }

        public static string saveGraphConfiguratorCaption
        {
            get
            {
                return ResourceManager.GetString("saveGraphConfiguratorCaption", resourceCulture);
            }
        }

        public static string saveGraphConfiguratorChanges
        {
            get
            {
                return ResourceManager.GetString("saveGraphConfiguratorChanges", resourceCulture);
            }
        }

        public static string savePresetCaption
        {
            get
            {
                return ResourceManager.GetString("savePresetCaption", resourceCulture);
            }
        }

        public static string savePresetSettings
        {
            get
            {
                return ResourceManager.GetString("savePresetSettings", resourceCulture);
            }
        }

        public static string saveVideoSequence
        {
            get
            {
                return ResourceManager.GetString("saveVideoSequence", resourceCulture);
            }
        }

        public static string setMark
        {
            get
            {
                return ResourceManager.GetString("setMark", resourceCulture);
            }
        }

        public static string showCoordSystemToolTip
        {
            get
            {
                return ResourceManager.GetString("showCoordSystemToolTip", resourceCulture);
            }
        }

        public static string showMarkers
        {
            get
            {
                return ResourceManager.GetString("showMarkers", resourceCulture);
            }
        }

        public static string showOrHideSeries
        {
            get
            {
                return ResourceManager.GetString("showOrHideSeries", resourceCulture);
            }
        }

        public static string showRightCameraWindowToolTip
        {
            get
            {
                return ResourceManager.GetString("showRightCameraWindowToolTip", resourceCulture);
            }
        }

        public static string signalCrestFactor
        {
            get
            {
                return ResourceManager.GetString("signalCrestFactor", resourceCulture);
            }
        }

        public static string signalMaximum
        {
            get
            {
                return ResourceManager.GetString("signalMaximum", resourceCulture);
            }
        }

        public static string signalMinimum
        {
            get
            {
                return ResourceManager.GetString("signalMinimum", resourceCulture);
            }
        }

        public static string signalPeak
        {
            get
            {
                return ResourceManager.GetString("signalPeak", resourceCulture);
            }
        }

        public static string signalPeakToPeak
        {
            get
            {
                return ResourceManager.GetString("signalPeakToPeak", resourceCulture);
            }
        }

        public static string signalRootMeanSquare
        {
            get
            {
                return ResourceManager.GetString("signalRootMeanSquare", resourceCulture);
            }
        }

        public static string specify3dPointPositions
        {
            get
            {
                return ResourceManager.GetString("specify3dPointPositions", resourceCulture);
            }
        }

        public static string ssgStartFailed
        {
            get
            {
                return ResourceManager.GetString("ssgStartFailed", resourceCulture);
            }
        }

        public static string stereoCameraCalibratedStr
        {
            get
            {
                return ResourceManager.GetString("stereoCameraCalibratedStr", resourceCulture);
            }
        }

        public static string stereoCameraNotCalibratedStr
        {
            get
            {
                return ResourceManager.GetString("stereoCameraNotCalibratedStr", resourceCulture);
            }
        }

        public static string stopButtonText
        {
            get
            {
                return ResourceManager.GetString("stopButtonText", resourceCulture);
            }
        }

        public static string stopVideoSequence
        {
            get
            {
                return ResourceManager.GetString("stopVideoSequence", resourceCulture);
            }
        }

        public static string subsetSweepTime
        {
            get
            {
                return ResourceManager.GetString("subsetSweepTime", resourceCulture);
            }
        }

        public static string surfaceStr
        {
            get
            {
                return ResourceManager.GetString("surfaceStr", resourceCulture);
            }
        }

        public static string syncBoxFrameCountNotApplicable
        {
            get
            {
                return ResourceManager.GetString("syncBoxFrameCountNotApplicable", resourceCulture);
            }
        }

        public static string syncBoxMaxFreqNotApplicable
        {
            get
            {
                return ResourceManager.GetString("syncBoxMaxFreqNotApplicable", resourceCulture);
            }
        }

        public static string syncBoxSignalFrequencyNotDetected
        {
            get
            {
                return ResourceManager.GetString("syncBoxSignalFrequencyNotDetected", resourceCulture);
            }
        }

        public static string systemSettingsResetStr
        {
            get
            {
                return ResourceManager.GetString("systemSettingsResetStr", resourceCulture);
            }
        }

        public static string testRigMotorOff
        {
            get
            {
                return ResourceManager.GetString("testRigMotorOff", resourceCulture);
            }
        }

        public static string testRigMotorOn
        {
            get
            {
                return ResourceManager.GetString("testRigMotorOn", resourceCulture);
            }
        }

        public static string timestampFile
        {
            get
            {
                return ResourceManager.GetString("timestampFile", resourceCulture);
            }
        }

        public static string timestampsExceedFrameCount
        {
            get
            {
                return ResourceManager.GetString("timestampsExceedFrameCount", resourceCulture);
            }
        }

        public static string timestampsFound
        {
            get
            {
                return ResourceManager.GetString("timestampsFound", resourceCulture);
            }
        }

        public static string timestampsFoundTitle
        {
            get
            {
                return ResourceManager.GetString("timestampsFoundTitle", resourceCulture);
            }
        }

        public static string timestampsMatchFrameCount
        {
            get
            {
                return ResourceManager.GetString("timestampsMatchFrameCount", resourceCulture);
            }
        }

        public static string timestampsNotFound
        {
            get
            {
                return ResourceManager.GetString("timestampsNotFound", resourceCulture);
            }
        }

        public static string timestampsNotFoundTitle
        {
            get
            {
                return ResourceManager.GetString("timestampsNotFoundTitle", resourceCulture);
            }
        }

        public static string totalStr
        {
            get
            {
                return ResourceManager.GetString("totalStr", resourceCulture);
            }
        }

        public static string trialDaysStr
        {
            get
            {
                return ResourceManager.GetString("trialDaysStr", resourceCulture);
            }
        }

        public static string unavailableStr
        {
            get
            {
                return ResourceManager.GetString("unavailableStr", resourceCulture);
            }
        }

        public static string unknownStr
        {
            get
            {
                return ResourceManager.GetString("unknownStr", resourceCulture);
            }
        }

        public static string unsetMark
        {
            get
            {
                return ResourceManager.GetString("unsetMark", resourceCulture);
            }
        }

        public static string unsupportedCoordinateSystemWindowFileFormat
        {
            get
            {
                return ResourceManager.GetString("unsupportedCoordinateSystemWindowFileFormat", resourceCulture);
            }
        }

        public static string unsupportedCoordinateSystemWindowFileFormatTitle
        {
            get
            {
                return ResourceManager.GetString("unsupportedCoordinateSystemWindowFileFormatTitle", resourceCulture);
            }
        }

        public static string useAsTimestampSource
        {
            get
            {
                return ResourceManager.GetString("useAsTimestampSource", resourceCulture);
            }
        }

        public static string viewAreasStr
        {
            get
            {
                return ResourceManager.GetString("viewAreasStr", resourceCulture);
            }
        }

        public static string viewRotationPivot
        {
            get
            {
                return ResourceManager.GetString("viewRotationPivot", resourceCulture);
            }
        }

        public static string viewSurfacesSlashAreas
        {
            get
            {
                return ResourceManager.GetString("viewSurfacesSlashAreas", resourceCulture);
            }
        }

        public static string viewSurfacesStr
        {
            get
            {
                return ResourceManager.GetString("viewSurfacesStr", resourceCulture);
            }
        }

        public static string yAxisMaximum
        {
            get
            {
                return ResourceManager.GetString("yAxisMaximum", resourceCulture);
            }
        }

        public static string yAxisMinimum
        {
            get
            {
                return ResourceManager.GetString("yAxisMinimum", resourceCulture);
            }
        }

        public static string yieldStrengthAnalysis
        {
            get
            {
                return ResourceManager.GetString("yieldStrengthAnalysis", resourceCulture);
            }
        }
    }
}
