/*
 * Deformed state of a rigid plane probe: a single position that takes part only in the
 * motion-removal point exchange and produces no graph data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using Qualato.Geometry;
using ResourcesDataTypes = EvraRen.Domain.DataTypes.Properties.DataTypes;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "RPP")]
    public sealed class DeformedRigidPlaneProbe : DeformedPrimitiveBase, IPoint, IValidity
    {
        #region Construction and Destruction

        internal DeformedRigidPlaneProbe(ReferenceRigidPlaneProbe refProbe, DeformedPrimitiveCategory primitiveCategory)
        {
            // Only a copied-image primitive starts at the reference position; other categories
            // keep a default Position until a queue update writes one.
            if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive)
            {
                Position = refProbe.Position;
            }
        }
        #endregion

        #region DeformedPrimitiveBase Members
        /// <summary>
        /// With EmitDefaultValue false, a default position is left out of the serialized data and
        /// comes back as the default.
        /// </summary>
        [DataMember(Name = "P", EmitDefaultValue = false)]
        public DoublePoint Position { get; private set; }

        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.RigidPlaneProbe;
            }
        }

        public override bool IsValid
        {
            get
            {
                return Position.IsValid;
            }
        }

        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            // Contributes exactly one point, and only for motion removal, matching the single
            // dequeue in UpdateAllMeasuredPoints.
            if (reasonIsMotionRemoval)
                queue.Enqueue(Position);
        }

        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            if (reasonIsMotionRemoval)
                Position = queue.Dequeue();
        }
        #endregion

        /// <summary>
        /// Unlike UpdateAllMeasuredPoints, this dequeues without checking a flag, so the queue must
        /// hold a point for this probe.
        /// </summary>
        internal void UpdateMotionRemovalPoint(Queue<DoublePoint> queue)
        {
            Position = queue.Dequeue();
        }

        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            return new PrimitiveGraphDataUnit[0];
        }
    }
}
