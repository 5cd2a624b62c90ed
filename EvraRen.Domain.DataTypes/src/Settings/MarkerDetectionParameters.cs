/*
 * Holds marker detection settings: detector type, pairing mode, and the nested line and edge
 * option objects, all serialized as data members. There is no OnDeserializing hook, so the
 * constructor's defaults do not reach deserialized instances. Instead, OnDeserialized repairs the
 * result after loading.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// Holds parameters for marker detection algorithms.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    public class MarkerDetectionParameters : MemberwiseEqualityAndClonableObject
    {
        public MarkerDetectionParameters()
        {
            Type = MarkerDetectorType.Cross;
            AutoPair = AutoPairingType.Optimal;
            LineOptions = new ExtendedLineDetectorOptions();
            EdgeOptions = new ExtendedEdgeDetectorOptions();
        }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "markerDetectionType")]
        [LocalizedDescription(ResourceType.Settings, "markerDetectionTypeDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public MarkerDetectorType Type { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "autoPairingType")]
        [LocalizedDescription(ResourceType.Settings, "autoPairingTypeDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public AutoPairingType AutoPair { get; set; }

        /// <summary>
        /// Shown as an expandable node in a property grid, so its own members are edited in place.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "markerDetectionLineOpts")]
        [LocalizedDescription(ResourceType.Settings, "markerDetectionLineOptsDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ExtendedLineDetectorOptions LineOptions { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "markerDetectionEdgeOpts")]
        [LocalizedDescription(ResourceType.Settings, "markerDetectionEdgeOptsDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ExtendedEdgeDetectorOptions EdgeOptions { get; set; }

        /// <summary>
        /// Option objects missing from stored data stay null until they are recreated here. Enum
        /// values for which IsEnumObsolete reports true are reset to the same defaults the
        /// constructor uses, so callers can read LineOptions and EdgeOptions without a null check.
        /// </summary>
        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            if (this.Type.IsEnumObsolete())
                this.Type = MarkerDetectorType.Cross;
            if (this.AutoPair.IsEnumObsolete())
                this.AutoPair = AutoPairingType.Optimal;
            if (this.LineOptions == null)
                this.LineOptions = new ExtendedLineDetectorOptions();
            if (this.EdgeOptions == null)
                this.EdgeOptions = new ExtendedEdgeDetectorOptions();
        }
    }
}
