/*
 * Declares serializable category flags and the data range kinds used with graph data.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.GraphData
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Flags]
    [DataContract(Name = "GDCT")]
    public enum GraphDataCategoryType
    {
        /// <summary>
        /// None is bit 1, not zero, so it combines with other flags, and
        /// default(GraphDataCategoryType), which is 0, names no member; the contract name and short
        /// EnumMember values are what serialized data holds, so renaming them stops stored values
        /// from being read.
        /// </summary>
        [EnumMember(Value = "non")]
        [LocalizedDescription(ResourceType.DataTypes, "none")]
        None = 1 << 0,

        [EnumMember(Value = "rel")]
        [LocalizedDescription(ResourceType.DataTypes, "relative")]
        Relative = 1 << 1,

        [EnumMember(Value = "abs")]
        [LocalizedDescription(ResourceType.DataTypes, "absolute")]
        Absolute = 1 << 2,

        [EnumMember(Value = "str")]
        [LocalizedDescription(ResourceType.DataTypes, "strain")]
        Strain = 1 << 3,
    }

    
    [DataContract]
    public enum DataRangeType
    {
        [EnumMember]
        Global = 0,
        
        [EnumMember]
        Local = 1,
        
        [EnumMember]
        Custom = 2
    }
}
