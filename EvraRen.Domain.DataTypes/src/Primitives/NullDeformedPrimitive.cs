/*
 * Stands in for a deformed primitive that has no data. It keeps only the primitive type it
 * replaces, always reports itself invalid, adds and takes no points in the measured-point queue,
 * and yields no graph data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name="N")]
    public sealed class NullDeformedPrimitive : DeformedPrimitiveBase
    {
        public NullDeformedPrimitive(PrimitiveType type)
        {
            _type = type;
        }

        /// <summary>
        /// The type is the only serialized state, stored under the short name T.
        /// </summary>
        [DataMember(Name ="T")]
        private PrimitiveType _type;

        public override PrimitiveType Type { get { return _type; } }

        public override bool IsValid { get { return false; } } 

        /// <summary>
        /// Neither method touches the queue, so a placeholder takes no entries from it and adds
        /// none.
        /// </summary>
        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
        }

        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
        }

        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            return new PrimitiveGraphDataUnit[0];
        }
    }
}
