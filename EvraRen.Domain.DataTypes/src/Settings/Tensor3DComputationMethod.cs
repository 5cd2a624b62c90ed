/*
 * Methods for computing the 3D tensor: FullUsingConstantVolume = 0, followed implicitly by XYPlane
 * = 1 and LocalSurface = 2. Each maps to a same-named localized key.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum Tensor3DComputationMethod
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "FullUsingConstantVolume")]
        FullUsingConstantVolume = 0,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "XYPlane")]
        XYPlane,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "LocalSurface")]
        LocalSurface
    }
}
