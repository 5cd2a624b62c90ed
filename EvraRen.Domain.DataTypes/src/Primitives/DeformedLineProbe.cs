/*
 * Holds the deformed state of a probe line, a main line plus an optional width line, set up from a
 * reference probe when it is built. Point-exchange methods push the probe's points onto shared
 * queues and later read updated points back in the same order. Endpoints marked fixed on the
 * reference are left out of some of these exchanges. GetGraphData compares this probe with a
 * second deformed probe to produce length, width, angle, Poisson, stress and polar values. Any
 * other value type the reference supports is then read from the Values table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>
    /// Represents an probe line created during an experiment.
    /// </summary>
    [DataContract(Name = "LP")]
    public sealed class DeformedLineProbe : DeformedPrimitiveBase, ILine, IValidity, ISingleWidthLine, IWidthTrackable, IStressComputable
    {
        /// <summary>
        /// Copied from the reference probe in the constructor; they decide whether an endpoint is
        /// kept or taken from a queue during point updates.
        /// </summary>
        readonly bool isEndPointFixed;
        readonly bool isStartPointFixed;

        /// <summary>
        /// An array of values stored as ValueNamePair arrays
        /// </summary>
        [DataMember(Name = "SV")]
        ValueNamePair[] stressValues = new ValueNamePair[0];

        #region Construction
        /// <summary>
        /// Creates new deformed line.
        /// </summary>
        /// <param name="refProbe"> Reference line probe. </param>
        /// <param name="primitiveCategory"> Primitive category </param>
        internal DeformedLineProbe(ReferenceLineProbe refProbe, DeformedPrimitiveCategory primitiveCategory)
        {
            isStartPointFixed = refProbe.IsStartPointFixed;
            isEndPointFixed = refProbe.IsEndPointFixed;
            IsWidthTracked = refProbe.IsWidthTracked;

            // A copied-image probe takes both lines unchanged. A post-forming probe keeps only the
            // fixed endpoints and sets the free ones to default points. WidthLine is not assigned
            // in that branch, so it keeps its default value.
            switch (primitiveCategory)
            {
                case DeformedPrimitiveCategory.CopiedImagePrimitive:
                    Line = refProbe.Line;
                    WidthLine = refProbe.WidthLine;
                    break;

                case DeformedPrimitiveCategory.PostFormingPrimitive:
                    Line = new DoubleLine(isStartPointFixed ? refProbe.Line.StartPoint : new DoublePoint(),
                        isEndPointFixed ? refProbe.Line.EndPoint : new DoublePoint());
                    break;
                default:
                    Debug.Fail("Invalid primitive category");
                    break;
            }

            // Every constructed probe starts with an empty table of averages, which GetGraphData
            // reads for value types it does not compute.
            Values = new TableOfAverages();
        }
        #endregion

        /// <summary>
        /// The (deformed) probe line.
        /// </summary>
        [DataMember(Name = "L", EmitDefaultValue = false)]
        public DoubleLine Line { get; private set; }

        /// <summary>
        /// Table of computed average values
        /// </summary>
        [DataMember]
        public TableOfAverages Values { get; set; }

        /// <summary>
        /// Sets the array of stress values types to be computed
        /// </summary>
        /// <param name="stressValues">The array of stress values</param>
        public void SetStressValues(ValueNamePair[] stressValues)
        {
            // The array is stored as given and later passed to GetStressGraphDataUnits.
            this.stressValues = stressValues;
        }

        /// <summary>
        /// Creates new values (e.g. for old results format).
        /// </summary>
        /// <param name="context">The context.</param>
        [OnDeserialized()]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Data contract deserialization does not run constructors or field initializers, so
            // members missing from the stored data arrive as null. Both are replaced with empty
            // instances here.
            if (this.stressValues == null)
            {
                this.stressValues = new ValueNamePair[0];
            }

            if (this.Values == null)
            {
                this.Values = new TableOfAverages();
            }
        }

        /// <summary>
        /// Gets the type of the deformed primitive.
        /// </summary>
        /// <value>The type of the deformed primitive.</value>
        public override PrimitiveType Type => PrimitiveType.LineProbe;

        /// <summary>
        /// Replaces both lines with default DoubleLine values; IsValid reports Line.IsValid.
        /// </summary>
        internal void Invalidate()
        {
            Line = new DoubleLine();
            WidthLine = new DoubleLine();
        }

        /// <summary>
        /// Validates object.
        /// </summary>
        public override bool IsValid => Line.IsValid;

        /// <summary>
        /// Dequeues one point for each endpoint that is not fixed, start before end. For example,
        /// with the start fixed and the end free, a single point is dequeued and becomes the new
        /// end point.
        /// </summary>
        internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        {
            Line = new DoubleLine(isStartPointFixed ? Line.StartPoint : queue.Dequeue(),
                isEndPointFixed ? Line.EndPoint : queue.Dequeue());
        }

        /// <summary>
        /// Fixed endpoints are left out only when the reason is motion removal. The queue order is
        /// start, end, then the width line's start and end if width is tracked. For example, motion
        /// removal with both ends fixed and width tracked enqueues two points.
        /// </summary>
        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            if (!reasonIsMotionRemoval || !isStartPointFixed) queue.Enqueue(Line.StartPoint);
            if (!reasonIsMotionRemoval || !isEndPointFixed) queue.Enqueue(Line.EndPoint);

            if (IsWidthTracked)
            {
                queue.Enqueue(WidthLine.StartPoint);
                queue.Enqueue(WidthLine.EndPoint);
            }
        }

        /// <summary>
        /// Must consume exactly what AppendAllMeasuredPoints enqueued, in the same order and under
        /// the same conditions, or later points shift onto the wrong members.
        /// </summary>
        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            Line = new DoubleLine((reasonIsMotionRemoval && isStartPointFixed) ? Line.StartPoint : queue.Dequeue(),
                (reasonIsMotionRemoval && isEndPointFixed) ? Line.EndPoint : queue.Dequeue());

            if (IsWidthTracked) WidthLine = new DoubleLine(queue.Dequeue(), queue.Dequeue());
        }

        #region Deformation measurement
        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo,
            DeformedPrimitiveBase refPrimitiveData)
        {
            // Both arguments must have the matching concrete types; anything else throws.
            var refLineProbe = refPrimitiveInfo as ReferenceLineProbe;
            var lineProbeFit = refPrimitiveData as DeformedLineProbe;
            if (refLineProbe == null || lineProbeFit == null)
                throw new NotSupportedException("Invalid reference primitive type.");

            // This is the unit vector along +x, used so the angle is measured against the
            // horizontal axis.
            var xAxis = new DoubleLine(new DoublePoint(0, 0), new DoublePoint(1, 0));

            var angleRads = Line.AngleRadTo(xAxis);
            // Converts radians to degrees; for example, π/2 gives 90.
            var angle = angleRads * 180 / Math.PI;

            var relLengthChange = Line.RelativeLengthChangeTo(lineProbeFit.Line);
            var relWidthChange = WidthLine.RelativeLengthChangeTo(lineProbeFit.WidthLine);
            // Poisson ratio is minus the relative width change over the relative length change.
            // For example, a length change of 0.10 and a width change of -0.03 give 0.3. It is
            // null if either change is missing or the length change is within double.Epsilon of
            // zero.
            var poisson = (relWidthChange.HasValue && relLengthChange.HasValue &&
                Math.Abs(relLengthChange.Value) > double.Epsilon)
                ? (-relWidthChange / relLengthChange)
                : (double?)null;

            // Differences of the endpoints in polar form for this line and the other probe's line.
            // The width vector below uses this probe's width line only.
            var vector = Line.EndPoint.ToPolarDoublePoint() - Line.StartPoint.ToPolarDoublePoint();
            var cfdVector = lineProbeFit.Line.EndPoint.ToPolarDoublePoint() -
                lineProbeFit.Line.StartPoint.ToPolarDoublePoint();
            var cfdWidthVector = WidthLine.EndPoint.ToPolarDoublePoint() - WidthLine.StartPoint.ToPolarDoublePoint();

            var list = new List<PrimitiveGraphDataUnit>();

            list.AddRange(
                PrimitiveGraphDataGeneration.GetLineGraphDataUnits(
                    Line.Vector,
                    lineProbeFit.Line.Vector,
                    refPrimitiveInfo,
                    refLineProbe.Line,
                    GraphDataSelectorType.None, null));

            list.AddRange(
                PrimitiveGraphDataGeneration.GetWidthGraphDataUnits(
                    WidthLine.Vector,
                    lineProbeFit.WidthLine.Vector,
                    refPrimitiveInfo,
                    refLineProbe.WidthLine,
                    GraphDataSelectorType.None));

            list.Add(new PrimitiveGraphDataUnit(angleRads, GraphDataValueType.AngleToXAxisRadians, refPrimitiveInfo,
                refLineProbe.Line, GraphDataSelectorType.None));
            list.Add(new PrimitiveGraphDataUnit(angle, GraphDataValueType.AngleToXAxisDegrees, refPrimitiveInfo,
                refLineProbe.Line, GraphDataSelectorType.None));
            list.Add(new PrimitiveGraphDataUnit(poisson, GraphDataValueType.PoissonRatio, refPrimitiveInfo,
                    GraphDataSelectorType.None));

            list.AddRange(
                PrimitiveGraphDataGeneration.GetStressGraphDataUnits(
                    stressValues,
                    Line.Vector,
                    lineProbeFit.Line.Vector,
                    refPrimitiveInfo,
                    refLineProbe.Line,
                    GraphDataSelectorType.None));

            list.AddRange(
                PrimitiveGraphDataGeneration.GetPolarLineGraphDataUnits(
                    vector,
                    cfdVector,
                    refPrimitiveInfo,
                    refLineProbe.Line,
                    GraphDataSelectorType.None, null));

            list.AddRange(
                PrimitiveGraphDataGeneration.GetPolarWidthGraphDataUnits(
                    cfdWidthVector,
                    refPrimitiveInfo,
                    refLineProbe.WidthLine,
                    GraphDataSelectorType.None));

            // The selector query is only run when Except is enumerated, which happens before the
            // loop adds any units.
            var computedTypes = list.Select(unit => unit.ValueType);

            // Except yields each missing supported type once, and its value comes from the Values
            // table.
            foreach (var missingValueType in refPrimitiveInfo.AllSupportedGraphDataValues.Except(computedTypes))
                list.Add(new PrimitiveGraphDataUnit(Values.Get(missingValueType), missingValueType, refPrimitiveInfo,
                    refLineProbe.Line, GraphDataSelectorType.None));
            return list;
        }
        #endregion

        #region ISingleWidthLine implementation
        /// <summary>
        /// The width line's anchor is the point where it crosses the main line.
        /// </summary>
        DoublePoint ISingleWidthLine.WidthAnchorPoint => this.Line.Intersect2D(this.WidthLine);


        [DataMember(Name = "WL", EmitDefaultValue = false)]
        public DoubleLine WidthLine { get; set; }

        public bool IsWidthTracked { get; private set; }

        public void AppendWidthTrackedLine(Queue<DoubleLine> queue)
        {
            // Enqueues the main line, not the width line, and only when width is tracked.
            if (IsWidthTracked) queue.Enqueue(Line);
        }

        public void AppendWidthLines(Queue<DoubleLine[]> queue)
        {
            if (!IsWidthTracked) return;
            // Enqueues a single-element array; UpdateWidthLines reads it back under the same
            // IsWidthTracked check.
            queue.Enqueue(new[] { WidthLine });
        }

        public void UpdateWidthLines(Queue<DoubleLine[]> linesQueue)
        {
            if (!IsWidthTracked) return;
            var lines = linesQueue.Dequeue();
            // A null entry resets the width line to a default line; otherwise only the first line
            // of the array is used.
            WidthLine = lines == null ? new DoubleLine() : lines.First();
        }

        #endregion ISingleWidthLine implementation
    }
}
