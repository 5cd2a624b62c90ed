using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>Names the series of a measured quantity (time, test-rig and sync-box readings).</summary>
    [DataContract]
    public sealed class MeasuredGraphDataSeriesIdentifier : GraphDataSeriesIdentifier
    {
        internal MeasuredGraphDataSeriesIdentifier(MeasuredQuantityType type, GraphPhysicalUnit physicalUnit) : base(physicalUnit)
        {
            Type = type;
        }

        [DataMember]
        public MeasuredQuantityType Type { get; set; }

        public override string OriginalName
        {
            // The unit text follows the quantity description, so the same quantity in two units
            // gets two different names.
            get { return string.Format("{0} {1}", Type.GetDescription(), PhysicalUnit.GetDescription()); }
        }
    }
}
