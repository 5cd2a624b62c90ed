using System;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>
    /// Names one graph data series. Identifiers are equal when they are of the same kind and name
    /// the same series (Key), so they serve as dictionary keys (aliases, service values). A plain
    /// instance names no series.
    /// </summary>
    [DataContract]
    [KnownType(typeof(PrimitiveGraphDataSeriesIdentifier))]
    [KnownType(typeof(MeasuredGraphDataSeriesIdentifier))]
    [KnownType(typeof(ExpressionGraphDataSeriesIdentifier))]
    [KnownType(typeof(FilteredGraphDataSeriesIdentifier))]
    [System.ComponentModel.TypeConverter(typeof(SeriesIdentifierTypeConverter))]
    public class GraphDataSeriesIdentifier : ICloneable
    {
        public GraphDataSeriesIdentifier()
        {
        }

        internal GraphDataSeriesIdentifier(GraphPhysicalUnit physicalUnit)
        {
            PhysicalUnit = physicalUnit;
        }

        [DataMember]
        public GraphPhysicalUnit PhysicalUnit { get; set; }

        /// <summary>A plain instance names no series: in a graph it stands for every series of the axis.</summary>
        public bool IsWildcard
        {
            get { return GetType() == typeof(GraphDataSeriesIdentifier); }
        }

        /// <summary>The name of the series before any alias.</summary>
        public virtual string OriginalName
        {
            get { return string.Empty; }
        }

        /// <summary>What tells this series from others of its kind.</summary>
        internal virtual string Key
        {
            get { return OriginalName; }
        }

        /// <summary>Called once the data members are restored after loading.</summary>
        internal virtual void SetValuesOnDeserialized()
        {
        }

        /// <summary>Rebuilds the cached name from the data members.</summary>
        protected virtual void RefreshCache()
        {
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>The alias the user gave the series, else its original name.</summary>
        public override string ToString()
        {
            string alias;
            var aliases = SettingsLocator.Instance.GetSettings<PresentationSettings>().AliasStorage.GraphDataAliases;
            return aliases.TryGetValue(this, out alias) ? alias : OriginalName;
        }

        public override bool Equals(object obj)
        {
            var other = obj as GraphDataSeriesIdentifier;
            return !ReferenceEquals(other, null) && other.GetType() == GetType() && other.PhysicalUnit == PhysicalUnit && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return (Key ?? string.Empty).GetHashCode() ^ (int)PhysicalUnit;
        }

        public static bool operator ==(GraphDataSeriesIdentifier left, GraphDataSeriesIdentifier right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GraphDataSeriesIdentifier left, GraphDataSeriesIdentifier right)
        {
            return !(left == right);
        }
    }
}
