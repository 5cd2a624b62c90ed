/*
 * Holds debugging settings as plain properties for a property grid: thirteen boolean switches and
 * two integer buffer limits. Each property gets its displayed name and description from a pair of
 * keys in the Settings resources. The class does nothing beyond storing values; only the
 * constructor runs any code, and it sets the two integer defaults.
 */
using EvraRen.Utilities;
using System.ComponentModel;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class DebuggingParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Only the two integer limits get explicit defaults here: 5 for the saving buffer and 1
        /// for the computation buffer. Every boolean starts as false by the C# default, so a new
        /// instance has all thirteen switches off.
        /// </summary>
        public DebuggingParameters()
        {
            MaximumSavingBufferSize = 5;
            MaximumComputationBufferSize = 1;
        }

        /// <summary>
        /// Each boolean uses YesNoBooleanConverter as its TypeConverter, so a property grid
        /// converts its value through that converter instead of the standard boolean one. The two
        /// localization attributes take a resource key for the display name and one for the
        /// description.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "doNotShowClearAllDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowClearAllDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowClearAllDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowClearComputedDataDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowClearComputedDataDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowClearComputedDataDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowQuitAppDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowQuitAppDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowQuitAppDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowLiteViewQuitAppDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowQuitAppDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowLiteViewQuitAppDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowApplyCameraCalibrationDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowApplyCameraCalibrationDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowApplyCameraCalibrationDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowApplyCoordinateSystemDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowApplyCoordinateSystemDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowApplyCoordinateSystemDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowCameraLibrarySelectionDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowCameraLibrarySelectionDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowCameraLibrarySelectionDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowCoordinateSystemOutsideAoiDialog")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowCoordinateSystemOutsideAoiDialogDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowCoordinateSystemOutsideAoiDialog { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotShowRunInHighSpeedPreviewMode")]
        [LocalizedDescription(ResourceType.Settings, "doNotShowRunInHighSpeedPreviewModeDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotShowRunInHighSpeedPreviewMode { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "storeDroppedCameraFramesInStorage")]
        [LocalizedDescription(ResourceType.Settings, "storeDroppedCameraFramesInStorageDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool StoreDroppedCameraFramesInStorage { get; set; }

        /// <summary>
        /// The two integer limits have no TypeConverter and no range check. The setter stores any
        /// int as given, including zero or negative values.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "maximumSavingBufferSize")]
        [LocalizedDescription(ResourceType.Settings, "maximumSavingBufferSizeDesc")]
        public int MaximumSavingBufferSize { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "maximumComputationBufferSize")]
        [LocalizedDescription(ResourceType.Settings, "maximumComputationBufferSizeDesc")]
        public int MaximumComputationBufferSize { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "splitComputedDataAmongMultipleFiles")]
        [LocalizedDescription(ResourceType.Settings, "splitComputedDataAmongMultipleFilesDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool SplitComputedDataAmongMultipleFiles { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "useOpenGlDebugContext")]
        [LocalizedDescription(ResourceType.Settings, "useOpenGlDebugContextDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool UseOpenGlDebugContext { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doNotUseImmutableTextureStorage")]
        [LocalizedDescription(ResourceType.Settings, "doNotUseImmutableTextureStorageDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool DoNotUseImmutableTextureStorage { get; set; }
    }
}
