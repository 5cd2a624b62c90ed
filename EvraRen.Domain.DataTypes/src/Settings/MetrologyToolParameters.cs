using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>The metrology tool: its scale lattice, limiting lines and sub-pixel mode.</summary>
    [DataContract]
    public class MetrologyToolParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// DataContractSerializer skips this constructor, so stored data without ScaleStepMm reads
        /// 0, not 10. No contract namespace is given, so the default one follows the CLR namespace,
        /// and moving the class changes the contract.
        /// </summary>
        public MetrologyToolParameters()
        {
            ScaleStepMm = 10;
        }

        /// <summary>
        /// This is the lattice step in millimetres; the default draws a line every 10 mm.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "scaleStepMm")]
        [LocalizedDescription(ResourceType.Settings, "scaleStepMmDesc")]
        public double ScaleStepMm { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "subpixelModeEnabled")]
        [LocalizedDescription(ResourceType.Settings, "subpixelModeEnabledDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool SubpixelModeEnabled { get; set; }

        /// <summary>An extra lattice line at this X (mm); 0 draws none.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "firstXLimitingLineMm")]
        [LocalizedDescription(ResourceType.Settings, "firstXLimitingLineMmDesc")]
        public double FirstXLimitingLineMm { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "secondXLimitingLineMm")]
        [LocalizedDescription(ResourceType.Settings, "secondXLimitingLineMmDesc")]
        public double SecondXLimitingLineMm { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "firstYLimitingLineMm")]
        [LocalizedDescription(ResourceType.Settings, "firstYLimitingLineMmDesc")]
        public double FirstYLimitingLineMm { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "secondYLimitingLineMm")]
        [LocalizedDescription(ResourceType.Settings, "secondYLimitingLineMmDesc")]
        public double SecondYLimitingLineMm { get; set; }

        /// <summary>
        /// This returns empty text rather than the type name wherever the object is turned into a
        /// string.
        /// </summary>
        public override string ToString() => string.Empty;
    }
}
