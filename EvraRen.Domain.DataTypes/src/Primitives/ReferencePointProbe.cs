namespace EvraRen.Domain.DataTypes.Primitives
{
    using EvraRen.Domain.DataTypes.Geometry;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using GraphData = EvraRen.Domain.DataTypes.GraphData;

    /// <summary>
    ///     Reference PointProbe targeted for PIV/PTV/LPT measurements
    /// </summary>
    [DataContract(Name = "PointProbe")]
    public sealed class ReferencePointProbe : EstimatedReferencePrimitive<ReferencePointProbe>, IPoint, IValidity, ISingleWidthLine, IVectorSelectionInfo
    {
        /// <summary>
        /// Read and written only through CommonSource, so every clone that shares a source shows
        /// the same vector type.
        /// </summary>
        [DataMember(Name = "ShownVectorType", EmitDefaultValue = false)]
        private GraphData.GraphDataValueType _shownVectorType;

        /// <summary>
        ///     Constructor to create initial state of this type of PointProbe: from MMI and data converter only
        /// </summary>
        internal ReferencePointProbe(DoublePoint position)
            : base(1)
        {
            // A probe tracks exactly one correlable point, matching the count of 1 passed to the
            // base.
            Position = position;
        }

        /// <summary>
        ///     Clone constructor.
        ///     Initializes a new instance using another primitive of same type.
        /// </summary>
        /// <param name="primitiveToDecorate">The primitive to decorate to initialize this primitive.</param>
        internal ReferencePointProbe(ReferencePointProbe primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            // Values are immutable, so not cloned
            Position = primitiveToDecorate.Position;
            // WidthLine is copied along with Position so a clone keeps the same width-tracking
            // line.
            WidthLine = primitiveToDecorate.WidthLine;
        }

        /// <summary>
        ///     Initial point position.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DoublePoint Position { get; private set; }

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
        ///     Moves this instance of primitive.
        /// </summary>
        /// <param name="location0">The location of initial corner (e.g. point location, center coordinates of other shapes).</param>
        /// <param name="locationX">New location of X corner (ignored if not applicable).</param>
        /// <param name="locationY">New location of Y corner (ignored if not applicable).</param>
        /// <param name="locationXY">New location of XY corner (ignored if not applicable).</param>
        internal override void Move(
            DoublePoint location0,
            DoublePoint locationX = default(DoublePoint),
            DoublePoint locationY = default(DoublePoint),
            DoublePoint locationXY = default(DoublePoint))
        {
            // Only location0 is used; a point has no X, Y or XY corners, so the other arguments
            // are ignored.
            Position = location0;
        }

        /// <summary>
        ///     Gets the GraphDataValueType values suppported in 2D measurement mode for this primitive.
        /// </summary>
        protected override GraphData.GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get
            {
                // The 2D list is a superset of the 3D list. It adds width, width-change and polar
                // types, then sorts the whole set by enum value.
                return SupportedGraphDataValueTypes3D
                       .Concat(GraphData.GraphDataValueTypeExtensions.Widths)
                       .Concat(GraphData.GraphDataValueTypeExtensions.WidthChanges)
                       .Concat(GraphData.GraphDataValueTypeExtensions.PolarPositions)
                       .Concat(GraphData.GraphDataValueTypeExtensions.PolarDisplacements)
                       .Concat(GraphData.GraphDataValueTypeExtensions.PolarWidths)
                       .Concat(GraphData.GraphDataValueTypeExtensions.PolarVelocities)
                       .Concat(GraphData.GraphDataValueTypeExtensions.PolarAccelerations)
                       .OrderBy(item => item)
                       .ToArray();
            }
        }

        /// <summary>
        ///     Gets the GraphDataValueType values suppported in 3D measurement mode for this primitive.
        /// </summary>
        public override GraphData.GraphDataValueType[] SupportedGraphDataValueTypes3D
        {
            get
            {
                // Positions are included here, unlike the field, because a probe has a single
                // tracked position.
                return GraphData.GraphDataValueTypeExtensions.Positions
                                                             .Concat(GraphData.GraphDataValueTypeExtensions.Displacements)
                                                             .Concat(GraphData.GraphDataValueTypeExtensions.Velocities)
                                                             .Concat(GraphData.GraphDataValueTypeExtensions.Accelerations)
                                                             .OrderBy(item => item)
                                                             .ToArray();
            }
        }

        /// <summary>
        ///     Appends dynamic correlation points into the provided queue.
        /// </summary>
        /// <param name="queue">The queue to append the points into.</param>
        internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
        {
            // Exactly one point is enqueued; DeformedPointProbe.UpdateCorrelablePoints dequeues
            // exactly one, so the counts must stay matched.
            queue.Enqueue(Position);
        }

        DoublePoint ISingleWidthLine.WidthAnchorPoint
        {
            get
            {
                return Position;
            }
        }

        /// <summary>
        ///     Line to be used for particle width tracking.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DoubleLine WidthLine { get; set; }

        public GraphData.GraphDataValueType ShownVectorType
        {
            get
            {
                // Goes through CommonSource so the setting is shared rather than held per
                // instance.
                return CommonSource._shownVectorType;
            }
            set
            {
                CommonSource._shownVectorType = value;
            }
        }
    }
}
