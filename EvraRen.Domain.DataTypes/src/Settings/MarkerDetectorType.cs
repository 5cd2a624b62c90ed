/*
 * Lists the marker detector kinds as a data contract enum whose members are serialized by name.
 * DescriptionEnumConverter is attached as its type converter, and each member except NoDetection
 * carries a localized description key from the Settings resources.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// Values follow declaration order after CircleMarker = 0, so new members belong at the end.
    /// </summary>
    [DataContract]
    [System.ComponentModel.TypeConverter(typeof(DescriptionEnumConverter))]
    public enum MarkerDetectorType
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "detectorTypeCircleMarkerDesc")]
        CircleMarker = 0,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "detectorTypeQrCodeDesc")]
        QrCode,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "detectorTypeCrossDesc")]
        Cross,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "detectorTypeDotDesc")]
        Dot,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "detectorTypeLineDesc")]
        Line,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "detectorTypeEdgeDesc")]
        Edge,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "detectorTypeMarkedLineDesc")]
        MarkedLine,
        /// <summary>
        /// NoDetection has no LocalizedDescription, unlike all other members; counting from
        /// CircleMarker = 0, its value is 7.
        /// </summary>
        [EnumMember]
        NoDetection
    }
}
