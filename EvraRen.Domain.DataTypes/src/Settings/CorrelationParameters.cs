using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using DigitalImageCorrelation;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// How points are correlated: in time in one camera, between the cameras of a stereo pair,
    /// with incremental reference resets and a loss guard, and for the tensile tracker.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    public class CorrelationParameters : MemberwiseEqualityAndClonableObject
    {
        public CorrelationParameters()
        {
            // DataContractSerializer runs no constructor, so the defaults live in the
            // OnDeserializing method and the constructor reuses it. Both paths then start from the
            // same values.
            SetDefaults(new StreamingContext());
        }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "correlationInTime")]
        [LocalizedDescription(ResourceType.Settings, "correlationInTimeDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CorrelationOptions SingleCameraCorrelationParameters { get; set; }

        /// <summary>
        /// Only CorrelationOptions3D passes these on; the 2D options ignore them.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "stereoPairCorrelation")]
        [LocalizedDescription(ResourceType.Settings, "stereoPairCorrealtionDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CorrelationOptions LeftToRightCameraCorrelationParameters { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "incrementalCorrelation")]
        [LocalizedDescription(ResourceType.Settings, "incrementalCorrelationDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public IncrementalCorrelationOptions IncrementalCorrelationParameters { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "stereoCorrelation")]
        [LocalizedDescription(ResourceType.Settings, "stereoCorrelationDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public StereoCorrelationParameters StereoCorrelationParameters { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "tensileTracker")]
        [LocalizedDescription(ResourceType.Settings, "tensileTrackerDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TensileTrackerParameters TensileTrackerParameters { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "correlationLossGuard")]
        [LocalizedDescription(ResourceType.Settings, "correlationLossGuardDesc")]
        public CorrelationLossGuard CorrelationLossGuard { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "evaluatePatternQuality")]
        [LocalizedDescription(ResourceType.Settings, "evaluatePatternQualityDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool EvaluatePatternQuality { get; set; }

        /// <summary>
        /// Reads the nested options on each access, so SingleCameraCorrelationParameters must be
        /// non-null.
        /// </summary>
        [Browsable(false)]
        public Size SingleCameraCorrelationTemplate =>
            new Size(SingleCameraCorrelationParameters.TemplateSizeWidth, SingleCameraCorrelationParameters.TemplateSizeHeight);

        [Browsable(false)]
        public Size LeftToRightCameraCorrelationTemplate =>
            new Size(LeftToRightCameraCorrelationParameters.TemplateSizeWidth, LeftToRightCameraCorrelationParameters.TemplateSizeHeight);

        /// <summary>What a correlator in one camera is given; built anew on each read.</summary>
        [Browsable(false)]
        public CorrelationOptions2D CorrelationOptions2D
        {
            get
            {
                // Only the single-camera and incremental options go in here; the stereo settings
                // are used by CorrelationOptions3D alone.
                var options = new CorrelationOptions2D { CorrelationLossGuard_ = CorrelationLossGuard };
                options.SetCorrelationOption(SingleCameraCorrelationParameters);
                options.SetIncrementalOptions(IncrementalCorrelationParameters);
                return options;
            }
        }

        /// <summary>What a stereo correlator is given; built anew on each read.</summary>
        [Browsable(false)]
        public CorrelationOptions3D CorrelationOptions3D
        {
            get
            {
                // Unlike the 2D options, these also take the left-to-right options and the
                // triangulation limit.
                var options = new CorrelationOptions3D
                {
                    MaximumAcceptedTriangulationError = StereoCorrelationParameters.MaximumAcceptedTriangulationError,
                    CorrelationLossGuard_ = CorrelationLossGuard
                };
                options.SetCorrelationOption(SingleCameraCorrelationParameters);
                options.SetStereoCorrelationOption(LeftToRightCameraCorrelationParameters);
                options.SetIncrementalOptions(IncrementalCorrelationParameters);
                return options;
            }
        }

        /// <summary>Runs before the stored values, so that members missing from older data keep defaults.</summary>
        [OnDeserializing]
        private void SetDefaults(StreamingContext context)
        {
            // Members present in stored data overwrite these afterwards, and absent ones keep
            // them. For example, older data without EvaluatePatternQuality reads as true.
            SingleCameraCorrelationParameters = new CorrelationOptions();
            LeftToRightCameraCorrelationParameters = new CorrelationOptions();
            IncrementalCorrelationParameters = new IncrementalCorrelationOptions();
            StereoCorrelationParameters = new StereoCorrelationParameters();
            TensileTrackerParameters = new TensileTrackerParameters();
            CorrelationLossGuard = CorrelationLossGuard.Disabled;
            EvaluatePatternQuality = true;
        }
    }

    /// <summary>Settings of the stereo pair correlation.</summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    public class StereoCorrelationParameters : MemberwiseEqualityAndClonableObject
    {
        public StereoCorrelationParameters()
        {
            // Only the constructor sets this default, and DataContractSerializer does not run it.
            // A deserialized instance gets this member's value from the stored data alone.
            MaximumAcceptedTriangulationError = 2.0;
        }

        /// <summary>Largest reprojection error (px) of a triangulated point that is kept.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "maximumAcceptedTriangulationError")]
        [LocalizedDescription(ResourceType.Settings, "maximumAcceptedTriangulationErrorDesc")]
        public double MaximumAcceptedTriangulationError { get; set; }

        /// <summary>
        /// Returns empty text, so the collapsed row of this nested setting in the property grid
        /// shows nothing beside its name.
        /// </summary>
        public override string ToString() => string.Empty;
    }

    /// <summary>Settings of the tensile tracker.</summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    public class TensileTrackerParameters : MemberwiseEqualityAndClonableObject
    {
        public TensileTrackerParameters()
        {
            // This is a share of the sections: the default 0.5 is half of them, e.g. 5 of 10.
            RelativeRequiredSections = 0.5;
        }

        /// <summary>Share of the sections that must be found for the tracked points to count.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "relativeRequiredSections")]
        [LocalizedDescription(ResourceType.Settings, "relativeRequiredSectionsDesc")]
        public double RelativeRequiredSections { get; set; }

        /// <summary>
        /// Returns empty text for the same reason as in StereoCorrelationParameters.
        /// </summary>
        public override string ToString() => string.Empty;
    }
}
