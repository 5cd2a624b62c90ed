using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>How results are shown: vectors, cross sections and the FLC analysis.</summary>
    [DataContract]
    public class PostProcessingParameters : MemberwiseEqualityAndClonableObject
    {
        public PostProcessingParameters()
        {
            VectorDensity = 1;
            VectorMultiplier = 1f;
            SectionCount = 3;
            SectionSegmentCount = 10;
            SectionSpacing = 10;
        }

        /// <summary>Every VectorDensity-th grid point shows its vector.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "vectorDensity")]
        [LocalizedDescription(ResourceType.Settings, "vectorDensityDesc")]
        public int VectorDensity { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "vectorMultiplier")]
        [LocalizedDescription(ResourceType.Settings, "vectorMultiplierDesc")]
        public float VectorMultiplier { get; set; }

        /// <summary>Number of cross sections, the drawn line included.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "sectionCount")]
        [LocalizedDescription(ResourceType.Settings, "sectionCountDesc")]
        public int SectionCount { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "sectionSegmentCount")]
        [LocalizedDescription(ResourceType.Settings, "sectionSegmentCountDesc")]
        public int SectionSegmentCount { get; set; }

        /// <summary>Distance between cross sections, in percent of the drawn line's length.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "sectionSpacing")]
        [LocalizedDescription(ResourceType.Settings, "sectionSpacingDesc")]
        public double SectionSpacing { get; set; }

        /// <summary>Specimen size relative to the path for the FLC crack analysis; 0 or less turns it off.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "FlcAnalysisRelativeSpecimenSize")]
        [LocalizedDescription(ResourceType.Settings, "FlcAnalysisRelativeSpecimenSizeDesc")]
        public double FlcAnalysisRelativespecimenSize { get; set; }

        public override string ToString() => string.Empty;
    }
}
