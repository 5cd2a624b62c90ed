/*
 * Holds the measured position of one calibration probe in a deformed state and passes it through
 * shared point queues. AppendAllMeasuredPoints adds the position to a queue, and
 * UpdateCorrelablePoints and UpdateAllMeasuredPoints each take one point back off. A caller that
 * visits primitives in the same order on both sides therefore keeps each point with its probe.
 * Graph data is the displacement from another deformed probe's position, placed at the reference
 * probe's position.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>Probe of the displacement field measurement result for <see cref="EvraRen.Domain.DataTypes.Primitives.ReferenceCalibrationProbe"/>.</summary>
    [DataContract(Name = "CP")]
    public sealed class DeformedCalibrationProbe : DeformedPrimitiveBase, IPoint, IValidity
    {
        #region core

        internal DeformedCalibrationProbe(ReferenceCalibrationProbe refProbe, DeformedPrimitiveCategory primitiveCategory)
        {
            // Any other category leaves Position at its default until a queue update sets it.
            if(primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive) //if copied, fill with reference values
            {
                Position = refProbe.Position;
            }
        }

        #endregion

        #region instance properties

        /// <summary>
        /// Gets the calibration probe position.
        /// This member can be serialized.
        /// </summary>
        [DataMember(Name = "P", EmitDefaultValue = false)]
        public DoublePoint Position { get; private set; }

        public override PrimitiveType Type => PrimitiveType.CalibrationProbe;

        internal void Invalidate()
        {
            Position = default(DoublePoint);
        }

        #endregion

        #region instance methods

        public override bool IsValid => Position.IsValid;

        internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        {
            // Exactly one point is consumed, so a queue shared by several primitives stays aligned
            // only if each takes as many points as it contributed.
            Position = queue.Dequeue();
        }

        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            queue.Enqueue(Position);
        }

        /// <summary>
        /// reasonIsMotionRemoval is ignored because the single position is always replaced.
        /// </summary>
        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            Position = queue.Dequeue();
        }

        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            ReferenceCalibrationProbe refProjectProbe = refPrimitiveInfo as ReferenceCalibrationProbe;
            DeformedCalibrationProbe refProbeData = refPrimitiveData as DeformedCalibrationProbe;
            // Both arguments must be calibration probes, or the call throws instead of returning
            // an empty list.
            if (refProjectProbe == null || refProbeData == null)
            {
                throw new NotSupportedException("Invalid reference primitive type.");
            }

            List<PrimitiveGraphDataUnit> list = new List<PrimitiveGraphDataUnit>();
            // The displacement is this position minus the other deformed probe's position, for
            // example (5,3) minus (4,1) gives (1,2).
            list.AddRange(PrimitiveGraphDataGeneration.GetDisplacementGraphDataUnits(Position - refProbeData.Position, refPrimitiveInfo, refProjectProbe.Position, GraphDataSelectorType.None, null));
            return list;
        }
        #endregion
    }
}
