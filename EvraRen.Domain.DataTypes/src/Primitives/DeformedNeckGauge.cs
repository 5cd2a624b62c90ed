/*
 * Holds one neck gauge in a deformed state: a main gauge line, a set of width lines across it, and
 * optional anchor points, all built from a reference gauge. Tracking and correlation code reads
 * and writes these points through queues, so each Append method and its matching Update method
 * must use the same order and count. GetGraphData compares this gauge with a reference copy of
 * itself and emits line, width, statistics, distance, ratio and stress data units. WidthLines,
 * AnchorPoints and SelectedWidthLineId are the shared state; a null AnchorPoints switches the
 * queue methods into per-anchor mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "NG")]
    public sealed class DeformedNeckGauge : DeformedPrimitiveBase,
        ILine, IValidity, IMultiWidthLines, IWidthTrackable, IStressComputable
    {
        /// <summary>
        /// When set, the end point is kept as it is by UpdateCorrelablePoints, and by the
        /// measured-point methods during motion removal, so it never has to match a queue entry.
        /// </summary>
        private readonly Boolean _isEndPointFixed;
        private readonly Boolean _isStartPointFixed;

        /// <summary>
        /// Starts empty so that GetGraphData can pass it to the stress graph code before
        /// SetStressValues has ever been called.
        /// </summary>
        [DataMember(Name = "SV")]
        private ValueNamePair[] _stressValues = new ValueNamePair[0];

        internal DeformedNeckGauge(ReferenceNeckGauge refGauge, DeformedPrimitiveCategory primitiveCategory)
        {
            if (refGauge == null)
            {
                throw new ArgumentNullException("refGauge");
            }
            // Fixed flags are copied before the branch because the non-copied case needs them to
            // decide which endpoints survive.
            _isStartPointFixed = refGauge.IsStartPointFixed;
            _isEndPointFixed = refGauge.IsEndPointFixed;
            // A copied image primitive takes the reference geometry; ToArray gives this gauge its
            // own arrays, so later in-place updates do not write into the reference arrays.
            if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive)
            {
                Line = refGauge.Line;
                WidthLines = refGauge.WidthLines.ToArray();
                if (refGauge.AnchorPointsEnabled)
                {
                    AnchorPoints = refGauge.AnchorPoints.ToArray();
                }
            }
            else
            {
                // Only fixed endpoints are kept from the reference; free ones start as the default
                // DoublePoint, which GetPerpendicularWidthVector's doc comment treats as invalid
                // until tracking fills them in.
                var startPoint = !_isStartPointFixed ? new DoublePoint() : refGauge.Line.StartPoint;
                var endPoint = !_isEndPointFixed ? new DoublePoint() : refGauge.Line.EndPoint;
                Line = new DoubleLine(startPoint, endPoint);
                // Width and anchor arrays get the reference lengths but default contents, so the
                // later queue updates know how many entries to dequeue.
                WidthLines = new DoubleLine[refGauge.WidthLines.Length];
                if (refGauge.AnchorPointsEnabled)
                {
                    AnchorPoints = new DoublePoint[refGauge.AnchorPoints.Length];
                }
            }
            // Copied in both branches, so the chosen width line survives even when the geometry is
            // not copied.
            SelectedWidthLineId = refGauge.SelectedWidthLineId;
        }

        #region Measured Points

        [DataMember(Name = "L", EmitDefaultValue = false)]
        public DoubleLine Line { get; private set; }

        public void SetStressValues(ValueNamePair[] stressValues)
        {
            _stressValues = stressValues;
        }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Data written without these members deserializes them as null; replacing them with
            // empty arrays lets the loops and Length checks below and in GetGraphData run without
            // null checks.
            if (_stressValues == null)
            {
                //version compatibility
                _stressValues = new ValueNamePair[0];
            }
            if (WidthLines == null)
            {
                //version compatibility
                WidthLines = new DoubleLine[0];
            }
            //version compatibility
            if (SelectedWidthLineId >= WidthLines.Length)
            {
                SelectedWidthLineId = -1;
            }
        }

        #endregion Measured Points

        #region IPrimitive

        public override PrimitiveType Type
        {
            get { return PrimitiveType.NeckGauge; }
        }

        public override Boolean IsValid
        {
            // Validity depends on the main line alone; invalid width lines only produce null
            // values in the graph data.
            get { return Line.IsValid; }
        }

        #endregion

        #region ICorrelablePrimitive

        internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        {
            // C# evaluates arguments left to right, so the start point is dequeued before the end
            // point; fixed endpoints take no queue entry. Width lines are not part of this
            // exchange, only the line endpoints and anchors.
            this.Line = new DoubleLine(
                _isStartPointFixed ? this.Line.StartPoint : queue.Dequeue(),
                _isEndPointFixed ? this.Line.EndPoint : queue.Dequeue());
            if (AnchorPointsEnabled)
            {
                for (var i = 0; i < AnchorPoints.Length; i++)
                {
                    AnchorPoints[i] = queue.Dequeue();
                }
            }
        }

        #endregion

        #region ITrackablePrimitive

        /// <summary>
        /// Order is start, end, each width line as a start/end pair, then anchors. Fixed endpoints
        /// are left out only for motion removal. With two width lines, three anchors and no motion
        /// removal this enqueues 2 + 4 + 3 = 9 points.
        /// </summary>
        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, Boolean reasonIsMotionRemoval)
        {
            if (!reasonIsMotionRemoval || !_isStartPointFixed)
            {
                queue.Enqueue(Line.StartPoint);
            }
            if (!reasonIsMotionRemoval || !_isEndPointFixed)
            {
                queue.Enqueue(Line.EndPoint);
            }
            foreach (var line in WidthLines)
            {
                queue.Enqueue(line.StartPoint);
                queue.Enqueue(line.EndPoint);
            }
            if (AnchorPointsEnabled)
            {
                AnchorPoints.ForEach(queue.Enqueue);
            }
        }

        /// <summary>
        /// Mirrors AppendAllMeasuredPoints exactly; with motion removal and a fixed start point the
        /// example above dequeues 8 points. A count mismatch makes Dequeue throw on an empty queue
        /// or shifts every later point.
        /// </summary>
        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, Boolean reasonIsMotionRemoval)
        {
            Line = new DoubleLine(
                reasonIsMotionRemoval && _isStartPointFixed ? Line.StartPoint : queue.Dequeue(),
                reasonIsMotionRemoval && _isEndPointFixed ? Line.EndPoint : queue.Dequeue());
            // Each width line is rebuilt from two dequeued points, in start-then-end order because
            // arguments are evaluated left to right.
            for (var i = 0; i < WidthLines.Length; i++)
            {
                WidthLines[i] = new DoubleLine(queue.Dequeue(), queue.Dequeue());
            }
            if (AnchorPointsEnabled)
            {
                for (var i = 0; i < AnchorPoints.Length; i++)
                {
                    AnchorPoints[i] = queue.Dequeue();
                }
            }
        }

        #endregion

        #region IDeformedPrimitive

        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            // Both reference objects must be neck gauges; any other primitive type is rejected
            // before any data is built.
            var refGaugeInfo = refPrimitiveInfo as ReferenceNeckGauge;
            var refGauge = refPrimitiveData as DeformedNeckGauge;
            if (refGaugeInfo == null || refGauge == null)
            {
                throw new NotSupportedException("Invalid reference primitive type.");
            }
            // Per-width data is built once and shared by the selected, statistical and independent
            // sections below.
            var allWidthData = GetAllWidthData(refGaugeInfo, refGauge);
            var returnList = new List<PrimitiveGraphDataUnit>();
            // Output order is main line data, selected width line, statistics, independent width
            // lines, ratios, then stress.
            returnList.AddRange(PrimitiveGraphDataGeneration.GetLineGraphDataUnits(
                Line.Vector, refGauge.Line.Vector, refPrimitiveInfo, refGaugeInfo.Line,
                GraphDataSelectorType.None, null));
            returnList.AddRange(GetSelectedWidthLineData(refGaugeInfo, allWidthData));
            returnList.AddRange(GetStatisticalWidthLineData(refGaugeInfo, allWidthData));
            returnList.AddRange(GetIndependentWidthLineData(refGaugeInfo, allWidthData));
            returnList.AddRange(GetRatioData(refGaugeInfo, refGauge));
            returnList.AddRange(PrimitiveGraphDataGeneration.GetStressGraphDataUnits(
                _stressValues, Line.Vector, refGauge.Line.Vector,
                refPrimitiveInfo, refGaugeInfo.Line, GraphDataSelectorType.None, null));
            return returnList;
        }

        #endregion

        #region IMultiWidthLinesPrimitive

        [DataMember(Name = "WL", EmitDefaultValue = false)]
        public DoubleLine[] WidthLines { get; private set; }

        [DefaultValue(-1)]
        [DataMember(Name = "SWL")]
        public Int32 SelectedWidthLineId { get; set; }

        #endregion IMultiWidthLinesPrimitive

        #region IWidthTrackable

        [DataMember(Name = "AP", EmitDefaultValue = false)]
        public DoublePoint[] AnchorPoints { get; private set; }

        /// <summary>
        /// Anchors are only allocated when the reference gauge has them enabled, so a null array is
        /// the off state.
        /// </summary>
        public Boolean AnchorPointsEnabled
        {
            get { return AnchorPoints != null; }
        }

        /// <summary>
        /// With anchors, each anchor goes out as a zero-length line from the point to itself;
        /// without them the whole gauge line is the one tracked line.
        /// </summary>
        public void AppendWidthTrackedLine(Queue<DoubleLine> queue)
        {
            if (AnchorPointsEnabled)
            {
                AnchorPoints.ForEach(pt => queue.Enqueue(new DoubleLine(pt, pt)));
            }
            else
            {
                queue.Enqueue(Line);
            }
        }

        /// <summary>
        /// With anchors, each width line goes out as its own single-element array, one per tracked
        /// item; without them the whole array is one item.
        /// </summary>
        public void AppendWidthLines(Queue<DoubleLine[]> queue)
        {
            if (AnchorPointsEnabled)
            {
                WidthLines.ForEach(line => queue.Enqueue(new[] {line}));
            }
            else
            {
                queue.Enqueue(WidthLines);
            }
        }

        /// <summary>
        /// Must match AppendWidthLines: with anchors it dequeues WidthLines.Length arrays, one per
        /// width line.
        /// </summary>
        public void UpdateWidthLines(Queue<DoubleLine[]> linesQueue)
        {
            if (AnchorPointsEnabled)
            {
                for (var i = 0; i < WidthLines.Length; i++)
                {
                    var line = linesQueue.Dequeue();
                    // A null entry leaves that width line unchanged; Single throws unless the
                    // array holds exactly one line.
                    if (line != null)
                    {
                        WidthLines[i] = line.Single();
                    }
                }
            }
            else
            {
                // Without anchors one dequeue replaces the whole array, which can change its
                // length; SelectedWidthLineId is not adjusted here, and the graph code checks its
                // range.
                var widthLines = linesQueue.Dequeue();
                if (widthLines != null)
                {
                    WidthLines = widthLines;
                }
            }
        }

        #endregion

        #region Graph Data

        /// <summary>
        /// Get the vector for the minimum distance between the gauge line and the width line that is perpendicular
        /// to the width line. The returned vector magnitude is above zero if start and end points of the width line are on the same side of
        /// the gauge line, else it is under zero.
        /// </summary>
        /// <param name="widthIndex">Width line index in WidthLines list.</param>
        /// <returns>Valid DoublePoint if calculation succeeded, invalid DoublePoint in all other cases.</returns>
        private DoublePoint GetPerpendicularWidthVector(Int32 widthIndex)
        {
            if (!Line.IsValid || widthIndex < 0 || widthIndex >= WidthLines.Length || !WidthLines[widthIndex].IsValid)
            {
                return new DoublePoint();
            }
            // Example: gauge (0,0)-(10,0) gives unit vector (1,0) and perpendicular (0,-1). Width
            // line (5,-2)-(5,3) has vector (0,5); the dot product is -5, so the result is
            // (0,-1)*-5 = (0,5), length 5. Any part of the width line along the gauge contributes
            // nothing.
            var lineVector = Line.Vector.GetNormalized();
            var perpendicularLineVector = new DoublePoint(lineVector.Y, -lineVector.X);
            var widthVectorComponent = WidthLines[widthIndex].Vector.Dot(perpendicularLineVector);
            return perpendicularLineVector*widthVectorComponent;
        }

        private Double? CalculateWidthLength(Int32 lineId)
        {
            var pt1Pt2Vector = GetPerpendicularWidthVector(lineId);
            // An invalid vector from the guard above gives no usable length; GetRatioData counts
            // only width lines whose change has a value.
            return pt1Pt2Vector.NullableLength;
        }

        private Double? CalculateWidthRelativeChange(Int32 lineId, DeformedNeckGauge refGauge)
        {
            const Double N_to_percents = 100;
            // Nullable arithmetic makes the result null when either width is missing. Example:
            // width 9 against reference 10 gives 0.9, so (0.9 - 1) * 100 = -10 percent.
            var width = CalculateWidthLength(lineId);
            var refWidth = refGauge.CalculateWidthLength(lineId);
            var delta = width / refWidth;
            return (delta - 1) * N_to_percents;
        }

        private IList<PrimitiveGraphDataUnit> GetSelectedWidthLineData(
            ReferenceNeckGauge refInfo,
            ICollection<PrimitiveGraphDataUnit>[] allWidthData)
        {
            // The settings choice only changes the selector label on the emitted units; which
            // width line is used still comes from SelectedWidthLineId.
            var longestChosen = SettingsLocator.Instance
                .GetSettings<ComputationSettings>().WidthMeasurementParameters
                .NeckDetectionParameters.SelectLongest;
            var sectionSelector = longestChosen
                ? GraphDataSelectorType.SectionLongest
                : GraphDataSelectorType.SectionShortest;
            var returnList = new List<PrimitiveGraphDataUnit>();
            if (SelectedWidthLineId >= 0 && SelectedWidthLineId < allWidthData.Length)
            {
                // The selected width line's units are copied with the section selector so they can
                // be told apart from the unselected per-width data.
                returnList.AddRange(allWidthData[SelectedWidthLineId].Select(item =>
                {
                    return new PrimitiveGraphDataUnit(
                        item.DataValue, item.ValueType, item.SourcePrimitive, sectionSelector, null);
                }));
            }
            else
            {
                // With no valid selection, placeholder units built from invalid inputs are
                // emitted, so the output keeps the same set of value types.
                returnList.AddRange(PrimitiveGraphDataGeneration
                    .GetWidthGraphDataUnits(DoublePoint.Invalid, DoublePoint.Invalid, refInfo,
                        DoubleLine.Invalid, sectionSelector, null));
            }
            // GetWidthLineDistanceData indexes WidthLines directly. An id at or past allWidthData,
            // which has the same length as WidthLines, is passed as -1 instead.
            returnList.AddRange(GetWidthLineDistanceData(refInfo,
                SelectedWidthLineId < allWidthData.Length ? SelectedWidthLineId : -1, sectionSelector));
            return returnList;
        }

        private IList<PrimitiveGraphDataUnit> GetIndependentWidthLineData(
            ReferenceNeckGauge refInfo,
            ICollection<PrimitiveGraphDataUnit>[] allWidthData)
        {
            // Per-width-line output is produced only when the reference marks its width lines as
            // independent.
            if (!refInfo.AreWidthLinesIndependent)
            {
                return new PrimitiveGraphDataUnit[0];
            }
            var returnList = new List<PrimitiveGraphDataUnit>();
            // allWidthData was built from WidthLines in the same GetGraphData call, so index i is
            // valid in both.
            for (var i = 0; i < WidthLines.Length; i++)
            {
                // The label from the index lets each width line's units be told apart in the
                // output.
                var descriptor = i.GenerateLabelFromId();
                returnList.AddRange(allWidthData[i].Select(item =>
                {
                    return new PrimitiveGraphDataUnit(
                        item.DataValue, item.ValueType, item.SourcePrimitive,
                        GraphDataSelectorType.Section, descriptor);
                }));
                returnList.AddRange(GetWidthLineDistanceData(refInfo, i, GraphDataSelectorType.Section));
            }
            return returnList;
        }

        private ICollection<PrimitiveGraphDataUnit>[] GetAllWidthData(ReferenceNeckGauge refInfo, DeformedNeckGauge refGauge)
        {
            // One collection per width line, indexed like WidthLines.
            var returnList = new ICollection<PrimitiveGraphDataUnit>[WidthLines.Length];
            for (var i = 0; i < returnList.Length; i++)
            {
                var widthVector = GetPerpendicularWidthVector(i);
                // The reference gauge returns an invalid vector when it has fewer width lines, but
                // refInfo.WidthLines is indexed directly and must have at least WidthLines.Length
                // entries.
                var refWidthVector = refGauge.GetPerpendicularWidthVector(i);
                var refWidth = refInfo.WidthLines[i];
                returnList[i] = PrimitiveGraphDataGeneration.GetWidthGraphDataUnits(
                    widthVector,
                    refWidthVector,
                    refInfo,
                    refWidth,
                    GraphDataSelectorType.None, null);
            }
            return returnList;
        }

        private IList<PrimitiveGraphDataUnit> GetStatisticalWidthLineData(ReferenceNeckGauge refInfo, ICollection<PrimitiveGraphDataUnit>[] allWidthData)
        {
            var returnList = new List<PrimitiveGraphDataUnit>();
            // Statistics are computed only for the value types chosen on the reference, across all
            // width lines.
            foreach (var valueType in refInfo.SelectedValueTypes)
            {
                // Loop value copied into a local that the lambdas below capture.
                var refraiseNotSupportedExceptionForValueType = valueType;
                // A value type missing from any width line's data is skipped entirely, which also
                // keeps the Single call below from throwing for lack of a match. Single still
                // throws if one width line holds that type twice.
                if (allWidthData.Any(item => item.All(dataUnit => dataUnit.ValueType != refraiseNotSupportedExceptionForValueType)))
                {
                    continue;
                }
                // Null values are dropped, so the statistics use only width lines that produced a
                // value; if none did, every statistic below is null.
                var values = allWidthData
                    .Select(item => item.Single(dataUnit => dataUnit.ValueType == refraiseNotSupportedExceptionForValueType).DataValue)
                    .Where(item => item.HasValue).Select(item => item.Value).ToArray();
                if (refInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Average))
                {
                    var value = values.Length == 0 ? null : (Double?) values.Average();
                    returnList.Add(new PrimitiveGraphDataUnit(
                        value, valueType, refInfo, GraphDataSelectorType.Average, null));
                }
                if (refInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Minimum))
                {
                    var value = values.Length == 0 ? null : (Double?) values.Min();
                    returnList.Add(new PrimitiveGraphDataUnit(
                        value, valueType, refInfo, GraphDataSelectorType.Minimum, null));
                }
                if (refInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Maximum))
                {
                    var value = values.Length == 0 ? null : (Double?) values.Max();
                    returnList.Add(new PrimitiveGraphDataUnit(
                        value, valueType, refInfo, GraphDataSelectorType.Maximum, null));
                }
                if (refInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Median))
                {
                    // For an even count this takes the upper middle value: {1,3,5,7} gives index
                    // 2, so the median is 5.
                    var value = values.Length == 0 ? null : (Double?) values.OrderBy(item => item).ElementAt(values.Length/2);
                    returnList.Add(new PrimitiveGraphDataUnit(
                        value, valueType, refInfo, GraphDataSelectorType.Median, null));
                }
                if (refInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.StandardDeviation))
                {
                    var averageValue = values.Length == 0 ? null : (Double?) values.Average();
                    // Population standard deviation, dividing by the count: {2,4} has average 3,
                    // squared deviations 1 and 1, so the result is sqrt(1) = 1.
                    var value = values.Length == 0
                        ? null
                        : (Double?) (Math.Sqrt(values.Average(item => Math.Pow(item - averageValue.Value, 2))));
                    returnList.Add(new PrimitiveGraphDataUnit(
                        value, valueType, refInfo, GraphDataSelectorType.StandardDeviation, null));
                }
            }
            return returnList;
        }

        /// <summary>
        /// Get gauge line to width line distance datum.
        /// </summary>
        /// <param name="refInfo">Reference gauge to get reference gauge graph value type parameters.</param>
        /// <param name="widthLineId">
        /// Width line to calculate distance to. Pass id smaller than zero to calculate for non-existing width line.
        /// </param>
        /// <param name="selectorType">
        /// Graph data selector type that should be pushed into the new <see cref="PrimitiveGraphDataUnit"/>.
        /// </param>
        /// <returns>Two ended collection.</returns>
        private ICollection<PrimitiveGraphDataUnit> GetWidthLineDistanceData(
            ReferenceNeckGauge refInfo,
            Int32 widthLineId,
            GraphDataSelectorType selectorType)
        {
            // Negative ids mean no width line; ids past the end would throw, so callers pass only
            // valid indexes or a negative one.
            var widthLine = widthLineId >= 0 ? WidthLines[widthLineId] : DoubleLine.Invalid;
            var widthLineDescriptor = widthLineId >= 0 ? widthLineId.GenerateLabelFromId() : null;
            if (!widthLine.IsValid)
            {
                // An invalid or missing width line still yields both units, with null values, so
                // the output always has a start and an end entry.
                return new PrimitiveGraphDataUnit[]
                {
                    new PrimitiveGraphDataUnit(null,
                        GraphDataValueType.DistanceFromStartPoint, refInfo, selectorType, widthLineDescriptor),
                    new PrimitiveGraphDataUnit(null,
                        GraphDataValueType.DistanceFromEndPoint, refInfo, selectorType, widthLineDescriptor)
                };
            }
            Double? distStart, distEnd;
            // Distances are measured along one axis only, from each gauge endpoint to the width
            // line's midpoint. Example, horizontal: width line x values 4 and 6 give midpoint 5,
            // so a gauge start at x = 1 is 4 away.
            if (refInfo.LineIsHorizontal)
            {
                var x = (widthLine.StartPoint.X + widthLine.EndPoint.X)/2;
                // An invalid gauge endpoint gives a null distance for that end only.
                distStart = Line.StartPoint.IsValid ? Math.Abs(Line.StartPoint.X - x) : (Double?) null;
                distEnd = Line.EndPoint.IsValid ? Math.Abs(Line.EndPoint.X - x) : (Double?) null;
            }
            else
            {
                var y = (widthLine.StartPoint.Y + widthLine.EndPoint.Y)/2;
                distStart = Line.StartPoint.IsValid ? Math.Abs(Line.StartPoint.Y - y) : (Double?) null;
                distEnd = Line.EndPoint.IsValid ? Math.Abs(Line.EndPoint.Y - y) : (Double?) null;
            }
            return new PrimitiveGraphDataUnit[]
            {
                new PrimitiveGraphDataUnit(distStart,
                    GraphDataValueType.DistanceFromStartPoint, refInfo, selectorType, widthLineDescriptor),
                new PrimitiveGraphDataUnit(distEnd,
                    GraphDataValueType.DistanceFromEndPoint, refInfo, selectorType, widthLineDescriptor)
            };
        }

        private ICollection<PrimitiveGraphDataUnit> GetRatioData(ReferencePrimitiveBase refInfo, DeformedNeckGauge refGauge)
        {
            var lRef = refGauge.Line.NullableLength;
            var l = Line.NullableLength;
            // widthChange holds the main line's relative length change, not a width change; it is
            // the denominator of the Poisson ratio below.
            var widthChange = Line.RelativeLengthChangeTo(refGauge.Line);
            var sumDWidthRef = 0D;
            var sumDWidth = 0D;
            var sumWidthChange = 0D;
            var dWidthRefCount = 0;
            var dWidthCount = 0;
            var widthChangeCount = 0;
            for (var i = 0; i < WidthLines.Length; i++)
            {
                // refGauge.WidthLines is indexed directly, so the reference gauge must have at
                // least as many width lines as this one.
                var dWidthRef = refGauge.WidthLines[i].NullableLength;
                if (dWidthRef.HasValue)
                {
                    sumDWidthRef += dWidthRef.Value;
                    dWidthRefCount ++;
                }
                // Mean widths use the raw width line lengths, while the relative change uses the
                // perpendicular widths.
                var dWidth = WidthLines[i].NullableLength;
                if (dWidth.HasValue)
                {
                    sumDWidth += dWidth.Value;
                    dWidthCount++;
                }
                var widthRelativeChange = CalculateWidthRelativeChange(i, refGauge);
                if (widthRelativeChange.HasValue)
                {
                    sumWidthChange += widthRelativeChange.Value;
                    widthChangeCount ++;
                }
            }
            // Each mean is null when no width line contributed, which makes the ratios that depend
            // on it null.
            var meanDWidthRef = dWidthRefCount <= 0 ? null : (Double?) (sumDWidthRef/dWidthRefCount);
            var meanDWidth = dWidthCount <= 0 ? null : (Double?) (sumDWidth/dWidthCount);
            var meanWidthChange = widthChangeCount <= 0 ? null : (Double?) sumWidthChange/widthChangeCount;

            // Example: mean width change -3 and line change 10 give 0.3. A line change that is
            // zero or within Double.Epsilon of zero gives null instead of dividing.
            var poissonRatio = meanWidthChange == null || widthChange == null || Math.Abs(widthChange.Value) <= Double.Epsilon
                ? null
                : (Double?) -meanWidthChange.Value/widthChange.Value;
            // Natural log of reference over current mean width, ln(w0/w).
            var logRatioWidths = meanDWidthRef == null || meanDWidth == null
                ? null
                : (Double?) Math.Log(meanDWidthRef.Value/meanDWidth.Value);
            // ln(l*w / (l0*w0)), the log of the current over the reference product of length and
            // mean width.
            var logRatioLengths = lRef == null || l == null || meanDWidthRef == null || meanDWidth == null
                ? null
                : (Double?) Math.Log(l.Value*meanDWidth.Value/(lRef.Value*meanDWidthRef.Value));
            // Example: w0 = 10, w = 9, l0 = 50, l = 60 gives ln(10/9) ≈ 0.1054 over ln(1.08) ≈
            // 0.0770, about 1.37. A denominator near zero gives null.
            var plasticStrainRatio = logRatioWidths == null || logRatioLengths == null || Math.Abs(logRatioLengths.Value) <= Double.Epsilon
                ? null
                : (Double?) logRatioWidths.Value/logRatioLengths.Value;
            // Both ratios are always emitted, possibly null, with the selector that marks them as
            // covering all sections.
            return new PrimitiveGraphDataUnit[]
            {
                new PrimitiveGraphDataUnit(
                    poissonRatio, GraphDataValueType.PoissonRatio,
                    refInfo, GraphDataSelectorType.SectionsAll, null),
                new PrimitiveGraphDataUnit(
                    plasticStrainRatio, GraphDataValueType.PlasticStrainRatio,
                    refInfo, GraphDataSelectorType.SectionsAll, null)
            };
        }

        #endregion
    }
}
