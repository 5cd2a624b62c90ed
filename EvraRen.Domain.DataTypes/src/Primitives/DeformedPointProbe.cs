namespace EvraRen.Domain.DataTypes.Primitives
{
    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.GraphData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    ///     "Deformed" implementation of PointProbe.
    /// </summary>
    [DataContract(Name = "PP")]
    public sealed class DeformedPointProbe : DeformedPrimitiveBase, IPoint, IValidity, ISingleWidthLine, IWidthTrackable, IVectorData
    {
        /// <summary>
        ///     Initializes a new instance of the DeformedPointProbe class.
        /// </summary>
        internal DeformedPointProbe(ReferencePointProbe refProbe, DeformedPrimitiveCategory primitiveCategory)
        {
            // Only a copied-image probe starts from the reference geometry. Other categories keep
            // default Position and WidthLine until tracking fills them, so they report invalid.
            if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive)
            {
                Position = refProbe.Position;
                WidthLine = refProbe.WidthLine;
            }

            // Tables are always created here, and OnDeserialized recreates them, so Values and
            // Vectors are never null.
            Values = new TableOfAverages();
            Vectors = new TableOfVectors();

            // Fixed at construction from the reference; it decides whether the queue methods below
            // move one point or three.
            IsWidthTracked = refProbe.IsWidthTracked;
        }

        /// <summary>
        ///     Value map for a specific point.
        /// </summary>
        /// <remarks>
        ///     If the point of interest is in out-of-range zone, no error will be thrown.
        ///     All of GraphDataValueType except for XY position types are handled.
        /// </remarks>
        [DataMember(Name = "Va")]
        public TableOfAverages Values { get; set; }

        [DataMember(Name = "P", EmitDefaultValue = false)]
        public DoublePoint Position { get; private set; }

        [DataMember(Name = "Ve")]
        public TableOfVectors Vectors { get; set; }

        /// <summary>
        /// Data serialized without these tables leaves them null, so they are recreated empty after
        /// loading.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Values == null)
            {
                Values = new TableOfAverages();
            }

            if (Vectors == null)
            {
                Vectors = new TableOfVectors();
            }
        }

        /// <summary>
        ///     Gets the type of this primitive.
        /// </summary>
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.PointProbe;
            }
        }

        /// <summary>
        ///     Invalidates this object.
        /// </summary>
        internal void Invalidate()
        {
            // Resetting to default makes IsValid false, since validity depends only on Position.
            Position = default(DoublePoint);
            WidthLine = default(DoubleLine);
        }

        public override bool IsValid
        {
            get
            {
                return Position.IsValid;
            }
        }

        /// <summary>
        ///     Updates dynamic correlation points with the values in the provided queue.
        /// </summary>
        /// <param name="queue">The queue to retrieve the values from.</param>
        internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        {
            // Reads exactly one point, mirroring the single point
            // ReferencePointProbe.AppendCorrelablePoints enqueues.
            Position = queue.Dequeue();
        }

        /// <summary>
        ///     Appends multiple correlations computed inside this primitive to provided queue.
        /// </summary>
        /// <param name="queue">The queue to append the points into.</param>
        /// <param name="reasonIsMotionRemoval">>True if the caller is motion removal; otherwise, false.</param>
        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            // The order is Position, then width start and end. UpdateAllMeasuredPoints must
            // dequeue in the same order and count, which is 1 point, or 3 when width is tracked.
            queue.Enqueue(Position);

            if (IsWidthTracked)
            {
                queue.Enqueue(WidthLine.StartPoint);
                queue.Enqueue(WidthLine.EndPoint);
            }
        }

        /// <summary>
        ///     Updates multiple correlations computed inside this primitive with the values in provided queue.
        /// </summary>
        /// <param name="queue">The queue to retrieve the values from.</param>
        /// <param name="reasonIsMotionRemoval">>True if the caller is motion removal; otherwise, false.</param>
        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            Position = queue.Dequeue();

            if (IsWidthTracked)
            {
                // C# evaluates arguments left to right, so the start point is dequeued before the
                // end point, matching the enqueue order.
                WidthLine = new DoubleLine(queue.Dequeue(), queue.Dequeue());
            }
        }

        /// <summary>
        ///     Obtains graph data from this object.
        /// </summary>
        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            var refPointPrimitiveInfo = refPrimitiveInfo as ReferencePointProbe;
            var refPointPrimitiveData = refPrimitiveData as DeformedPointProbe;

            // Both references must be point probes, because their Position and WidthLine are read
            // below.
            if (refPointPrimitiveInfo == null || refPointPrimitiveData == null)
            {
                throw new NotSupportedException("Invalid reference primitive type.");
            }

            var widthVector = WidthLine.Vector;
            var refWidthVector = refPointPrimitiveData.WidthLine.Vector;

            PolarDoublePoint polarPosition = Position.ToPolarDoublePoint();
            // Polar width data comes from the difference of the width line ends after each end is
            // converted to polar form.
            PolarDoublePoint polarDisplacementVector = WidthLine.EndPoint.ToPolarDoublePoint() - WidthLine.StartPoint.ToPolarDoublePoint();

            var units = new List<PrimitiveGraphDataUnit>();

            units.AddRange(PrimitiveGraphDataGeneration.GetPositionGraphDataUnits(Position, refPrimitiveInfo, refPointPrimitiveInfo.Position));
            units.AddRange(PrimitiveGraphDataGeneration.GetWidthGraphDataUnits(widthVector, refWidthVector, refPrimitiveInfo, refPointPrimitiveInfo.WidthLine));

            units.AddRange(PrimitiveGraphDataGeneration.GetPolarPositionGraphDataUnits(polarPosition, refPrimitiveInfo, refPointPrimitiveInfo.Position));
            units.AddRange(PrimitiveGraphDataGeneration.GetPolarWidthGraphDataUnits(polarDisplacementVector, refPrimitiveInfo, refPointPrimitiveInfo.WidthLine));

            var usedValueTypes = units.Select(unit => unit.ValueType);

            // Any supported type not produced above is taken from the Values table, so every
            // supported type yields exactly one unit.
            foreach (var unusedValueType in refPrimitiveInfo.AllSupportedGraphDataValues.Except(usedValueTypes))
            {
                units.Add(new PrimitiveGraphDataUnit(Values.Get(unusedValueType), unusedValueType, refPrimitiveInfo, refPointPrimitiveInfo.Position));
            }

            return units;
        }

        #region IWidthTrackableLine members

        DoublePoint ISingleWidthLine.WidthAnchorPoint
        {
            get
            {
                return Position;
            }
        }

        [DataMember(Name = "WL", EmitDefaultValue = false)]
        public DoubleLine WidthLine { get; set; }

        public bool IsWidthTracked { get; private set; }

        public void AppendWidthTrackedLine(Queue<DoubleLine> queue)
        {
            // Width line is not used, but have to return some value.
            if (IsWidthTracked)
            {
                // Tracking needs one line per primitive, so a zero-length line at Position keeps
                // the queue count aligned.
                queue.Enqueue(new DoubleLine(Position, Position));
            }
        }

        public void AppendWidthLines(Queue<DoubleLine[]> queue)
        {
            if (IsWidthTracked)
            {
                var lines = new[] { WidthLine };
                queue.Enqueue(lines);
            }
        }

        public void UpdateWidthLines(Queue<DoubleLine[]> linesQueue)
        {
            if (IsWidthTracked)
            {
                DoubleLine[] lines = linesQueue.Dequeue();
                // A null entry clears the width line to default; only the first line of the array
                // is used.
                WidthLine = lines != null ? lines.First() : default(DoubleLine);
            }
        }

        #endregion
    }
}
