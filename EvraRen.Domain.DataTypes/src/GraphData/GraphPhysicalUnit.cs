using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>
    /// The physical unit of a graph data series; its description is the unit text shown with the
    /// series name and on axis titles.
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [DataContract]
    public enum GraphPhysicalUnit
    {
        [EnumMember] [Description("[-]")] NonDimensional,
        [EnumMember] [Description("[mm]")] Millimeter,
        [EnumMember] [Description("[mm²]")] MillimeterSquared,
        [EnumMember] [Description("[mm/s]")] MillimeterPerSecond,
        [EnumMember] [Description("[mm/s²]")] MillimeterPerSecondSquared,
        [EnumMember] [Description("[%]")] Percentage,
        [EnumMember] [Description("[rad]")] Radian,
        [EnumMember] [Description("[°]")] Degree,
        [EnumMember] [Description("[rad/s]")] RadianPerSecond,
        [EnumMember] [Description("[°/s]")] DegreePerSecond,
        [EnumMember] [Description("[rad/s²]")] RadianPerSecondSquared,
        [EnumMember] [Description("[°/s²]")] DegreePerSecondSquared,
        [EnumMember] [Description("[N]")] Newton,
        [EnumMember] [Description("[MPa]")] MegaPascal,
        [EnumMember] [Description("[s]")] Second,
        [EnumMember] [Description("[Hz]")] Hertz,
    }
}
