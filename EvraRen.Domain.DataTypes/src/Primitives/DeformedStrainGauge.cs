namespace EvraRen.Domain.DataTypes.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.GraphData;
    using EvraRen.Utilities;

    /// <summary>
    /// Represents a strain gauge.
    /// </summary>
    [DataContract(Name = "SG")]
    public sealed class DeformedStrainGauge : DeformedPrimitiveBase, IQuad, IValidity, IMeasuredOnce, IVectorData
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="DeformedStrainGauge"/> class.
        /// </summary>
        /// <param name="refGauge">
        /// The ref strain gauge.
        /// </param>
        /// <param name="primitiveCategory">
        /// The category of the primitive.
        /// </param>
        internal DeformedStrainGauge(ReferenceStrainGauge refGauge, DeformedPrimitiveCategory primitiveCategory)
        {
            // Only a copied image primitive starts at the reference position; otherwise the quad
            // and centre keep their default values until points are dequeued into them.
            if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive)
            {
                Quad = refGauge.Quad;
                Center = refGauge.Center;
            }

            // Both tables start empty so the graph code can read averages without a null check.
            Averages = new TableOfAverages();
            Vectors = new TableOfVectors();
        }

        /// <summary>
        /// Gets or sets the statistics of this primitive computed over deformation.
        /// </summary>
        [DataMember(Name = "A")]
        public TableOfAverages Averages { get; set; }

        /// <summary>
        /// Gets the position of the vertices in <see cref="DeformedPrimitiveBase.CameraIDs"/>.
        /// </summary>
        [DataMember(Name = "Q", EmitDefaultValue = false)]
        public DoubleQuad Quad { get; private set; }

        /// <summary>
        /// Gets the position of the centre in each camera.
        /// </summary>
        [DataMember(Name = "C", EmitDefaultValue = false)]
        public DoublePoint Center { get; private set; }

        /// <inheritdoc />
        public IReadOnlyList<DoublePoint> AllPoints
        {
            get
            {
                return new[] { Quad.Point0, Quad.PointX, Quad.PointY, Quad.PointXY, Center };
            }
        }

        /// <summary>
        /// Gets the table of vectors.
        /// </summary>
        [DataMember(Name = "V")]
        public TableOfVectors Vectors { get; set; }

        /// <summary>
        /// When deserializing an old model, some data might not be available. We need to instantiate what is missing.
        /// </summary>
        /// <param name="context">
        /// The context for the streaming.
        /// </param>
        [OnDeserialized]
    // ReSharper disable once UnusedMember.Local
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Data from older models may lack the averages or vectors members, which would leave
            // them null after reading; empty tables are put in their place.
            if (Averages == null)
            {
                Averages = new TableOfAverages();
            }

            if (Vectors == null)
            {
                Vectors = new TableOfVectors();
            }
        }

        /// <inheritdoc />
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.StrainGauge;
            }
        }

        /// <inheritdoc />
        public override bool IsValid
        {
            get
            {
                return Quad.IsValid;
            }
        }

        /// <inheritdoc />
        internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        {
            // Five points are dequeued in the same order they are enqueued: four corners, then the
            // centre.
            Quad = new DoubleQuad(queue.Dequeue(), queue.Dequeue(), queue.Dequeue(), queue.Dequeue());
            Center = queue.Dequeue();
        }

        /// <inheritdoc />
        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            // All five points go out in the order the update methods read them back.
            AllPoints.ForEach(queue.Enqueue);
        }

        /// <inheritdoc />
        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            Quad = new DoubleQuad(queue.Dequeue(), queue.Dequeue(), queue.Dequeue(), queue.Dequeue());
            Center = queue.Dequeue();
        }

        /// <inheritdoc />
        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            // A missing xx or yy strain gives no Poisson ratio.
            var xx = Averages.Get(GraphDataValueType.StrainEXX);
            var yy = Averages.Get(GraphDataValueType.StrainEYY);
            // The ratio is left null when the divisor is zero or too small to be told apart from
            // zero, e.g. xx = 0.003 and yy = -0.01 give 0.3.
            double? poissonRatioXY =
                (xx.HasValue && yy.HasValue && Math.Abs(yy.Value) > double.Epsilon)
                    ? -xx / yy
                : null;
            // The inverse ratio needs a nonzero xx; with the same numbers it gives about 3.33.
            double? poissonRatioYX =
                (xx.HasValue && yy.HasValue && Math.Abs(xx.Value) > double.Epsilon)
                    ? -yy / xx
                : null;

            return new[]
            {
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainE1), GraphDataValueType.StrainE1, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainE2), GraphDataValueType.StrainE2, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(xx, GraphDataValueType.StrainEXX, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(yy, GraphDataValueType.StrainEYY, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainEXY), GraphDataValueType.StrainEXY, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(poissonRatioXY, GraphDataValueType.PoissonRatioXY, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(poissonRatioYX, GraphDataValueType.PoissonRatioYX, refPrimitiveInfo)
            };
        }
    }
}
