/*
 * Tracks a crack probe in a deformed image: an axis line, the current position of the crack end
 * and a table of averaged values for graph output. Its measured points go through a queue that
 * AppendAllMeasuredPoints fills and UpdateAllMeasuredPoints reads back in the same order. Both
 * must therefore be called with the same reasonIsMotionRemoval flag. Graph data is built against
 * the axis of the matching ReferenceCrackProbe.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Session;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract]
    public sealed class DeformedCrackProbe : DeformedPrimitiveBase, ILine, IValidity
    {
        public DeformedCrackProbe(ReferenceCrackProbe refProbe, DeformedPrimitiveCategory primitiveCategory)
        {
            // Only the reference image and copied-image categories take the reference axis as is.
            // Any other category starts with an invalid axis.
            switch (primitiveCategory)
            {
                case DeformedPrimitiveCategory.ReferenceImage:
                case DeformedPrimitiveCategory.CopiedImagePrimitive:
                    Axis = refProbe.Axis;
                    break;
                default:
                    Axis = DoubleLine.Invalid;
                    break;
            }
        }

        public override PrimitiveType Type {get { return PrimitiveType.CrackProbe; } }

        /// <summary>
        /// For categories other than the reference and copied image, the axis is invalid from the
        /// constructor. It becomes valid only once UpdateAllMeasuredPoints replaces it without the
        /// motion-removal flag.
        /// </summary>
        public override bool IsValid { get { return Axis.IsValid && CurrentCrackEnd.IsValid; } }        

        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            ReferenceCrackProbe refData = refPrimitiveInfo as ReferenceCrackProbe;
            // Graph units need the reference probe's axis, so any other reference type is
            // rejected.
            if (refData == null) throw new InvalidOperationException("Invalid reference primitive type.");

            // When Values is null, each unit receives a null value instead of throwing. The three
            // value types match ReferenceCrackProbe's 2D list.
            PrimitiveGraphDataUnit[] graphData = new[] { 
                new PrimitiveGraphDataUnit(Values?.Get(GraphDataValueType.LengthEuclidean), GraphDataValueType.LengthEuclidean, refPrimitiveInfo, refData.Axis), 
                new PrimitiveGraphDataUnit(Values?.Get(GraphDataValueType.AngleChangeDegrees), GraphDataValueType.AngleChangeDegrees, refPrimitiveInfo, refData.Axis), 
                new PrimitiveGraphDataUnit(Values?.Get(GraphDataValueType.AngleChangeRadians), GraphDataValueType.AngleChangeRadians, refPrimitiveInfo, refData.Axis), 
            };
            return graphData;
        }

        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            // With motion removal only the crack end is queued, one point. Otherwise the axis
            // start, the axis end and then the crack end are queued, three points.
            if (!reasonIsMotionRemoval)
            {
                queue.Enqueue(Axis.StartPoint);
                queue.Enqueue(Axis.EndPoint);
            }
            queue.Enqueue(CurrentCrackEnd);
        }

        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            if (!reasonIsMotionRemoval)
            {
                // C# evaluates arguments left to right, so the first dequeued point becomes the
                // start, matching the enqueue order.
                Axis = new DoubleLine(queue.Dequeue(), queue.Dequeue());
            }
            CurrentCrackEnd = queue.Dequeue();
        }

        [DataMember(EmitDefaultValue = false)]
        public DoubleLine Axis { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public DoublePoint CurrentCrackEnd { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public TableOfAverages Values { get; set; }

        /// <summary>
        /// The line runs from the axis start to the current crack end, not to the axis end.
        /// </summary>
        DoubleLine ILine.Line
        {
            get { return new DoubleLine(Axis.StartPoint, CurrentCrackEnd); }
        }
    }
}
