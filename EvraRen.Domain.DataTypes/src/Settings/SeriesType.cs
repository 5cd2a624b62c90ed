/*
 * Graph series styles with explicit values 1, 2 and 4; none is zero, so a zero-initialized value
 * matches no member.
 */
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    public enum SeriesType
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "seriesTypePoint")]
        Point = 1,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "seriesTypeLine")]
        Line = 2,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "seriesTypeSpline")]
        Spline = 4
    }
}
