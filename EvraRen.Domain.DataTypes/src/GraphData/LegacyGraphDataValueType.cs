using System;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>
    /// The selection of value types as older projects and result tables stored it, one bit per
    /// value type. The bits of that format are not known here, so only None stands; an old file
    /// with any bit set fails to load (GraphDataValueTypeExtensions.LegacyGraphDataValueTypeUpdate
    /// has no entry for it).
    /// </summary>
    [Flags]
    public enum LegacyGraphDataValueType : long
    {
        None = 0,
    }
}
