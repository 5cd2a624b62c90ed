/*
 * Lists single-bit flags for selecting graph series: by source, point, gauge, section or profile,
 * by statistic over everything or within a sector, and by the kinds of value offered in menus.
 * Each member carries a display description for the DescriptionEnumConverter.
 * GraphDataSelectorTypeExtensions groups the five statistics without the InSector suffix into one
 * mask.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.GraphData
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Flags]
    [DataContract]
    public enum GraphDataSelectorType
    {
        /// <summary>
        /// None is 0 and, unlike every other member, has no EnumMember attribute; its empty
        /// description displays nothing.
        /// </summary>
        [Description("")]
        None = 0,

        /// <summary>
        /// Its description is the format placeholder {0} rather than fixed or localized text.
        /// </summary>
        [EnumMember]
        [Description("{0}")]
        StressSource = 1 << 0,

        /// <summary>
        /// Each member from here on takes its own bit, 1 &lt;&lt; 1 up to 1 &lt;&lt; 26, so values
        /// can be OR-combined and tested with HasFlag or a mask.
        /// </summary>
        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "point")]
        Point = 1 << 1,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "longestGauge")]
        LongestGauge = 1 << 2,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "totalOverSections")]
        TotalOverSections = 1 << 3,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "profile")]
        Profile = 1 << 4,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "section")]
        Section = 1 << 5,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "shortestSection")]
        SectionShortest = 1 << 6,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "longestSection")]
        SectionLongest = 1 << 7,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "allSections")]
        SectionsAll = 1 << 8,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "average")]
        Average = 1 << 9,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "averageInSector")]
        AverageInSector = 1 << 10,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "minimum")]
        Minimum = 1 << 11,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "minimumInSector")]
        MinimumInSector = 1 << 12,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "maximum")]
        Maximum = 1 << 13,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "maximumInSector")]
        MaximumInSector = 1 << 14,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "median")]
        Median = 1 << 15,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "medianInSector")]
        MedianInSector = 1 << 16,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "standardDeviation")]
        StandardDeviation = 1 << 17,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "standardDeviationInSector")]
        StandardDeviationInSector = 1 << 18,

        // 030's overlays and context menus: a primitive's own series, the total over a line and
        // over its gauges, and the menu entries for the grid and probe value selections.
        [EnumMember]
        [Description("Primitive")]
        Primitive = 1 << 19,

        /// <summary>
        /// From Primitive on, descriptions are fixed English strings in Description attributes
        /// rather than LocalizedDescription keys into the DataTypes resources.
        /// </summary>
        [EnumMember]
        [Description("Total")]
        Total = 1 << 20,

        [EnumMember]
        [Description("Total Gauge Value")]
        TotalGaugeValue = 1 << 21,

        [EnumMember]
        [Description("Deviation")]
        Deviation = 1 << 22,

        [EnumMember]
        [Description("Value")]
        Value = 1 << 23,

        [EnumMember]
        [Description("Displacement")]
        Displacement = 1 << 24,

        [EnumMember]
        [Description("Stress")]
        Stress = 1 << 25,

        /// <summary>
        /// Strain uses bit 26, the highest one taken; a new member needs an unused bit, and bit 31
        /// would make the int value negative.
        /// </summary>
        [EnumMember]
        [Description("Strain")]
        Strain = 1 << 26
    }

    public static class GraphDataSelectorTypeExtensions
    {
        /// <summary>
        /// Combines Average, Minimum, Maximum, Median and StandardDeviation (bits 9, 11, 13, 15 and
        /// 17, value 174592) and leaves out their InSector variants, so (selector &amp;
        /// StatisticalTypes) != 0 tells whether a selector includes any of these five.
        /// </summary>
        public const GraphDataSelectorType StatisticalTypes =
            GraphDataSelectorType.Average |
            GraphDataSelectorType.Minimum |
            GraphDataSelectorType.Maximum |
            GraphDataSelectorType.Median |
            GraphDataSelectorType.StandardDeviation;
    }
}
