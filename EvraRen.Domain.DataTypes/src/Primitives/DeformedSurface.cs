namespace EvraRen.Domain.DataTypes.Primitives
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.GraphData;

    /// <summary>
    /// Represents a surface.
    /// </summary>
    [DataContract(Name = "S")]
    public sealed class DeformedSurface : DeformedPrimitiveBase, IPolygon, IMeasuredOnce
    {
        /// <summary>
        /// The vertices in each camera known by <see cref="DeformedPrimitiveBase.CameraIDs"/>.
        /// </summary>
        [DataMember(Name = "Ver")]
        private readonly DoublePoint[] _vertices;

        /// <summary>
        /// Initialises a new instance of the <see cref="DeformedSurface"/> class.
        /// </summary>
        /// <param name="refArea">
        /// The reference primitive.
        /// </param>
        /// <param name="primitiveCategory">
        /// The category of the primitive.
        /// </param>
        internal DeformedSurface(ReferenceSurface refArea, DeformedPrimitiveCategory primitiveCategory)
        {
            // A copied image starts at the reference vertices; otherwise the array holds default
            // points of the same count, ready to be filled.
            _vertices = primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive
                ? refArea.Polygon.Vertices.ToArray()
                : new DoublePoint[refArea.Polygon.Vertices.Count];

            // Both tables start empty so graph code can read averages at once.
            Averages = new TableOfAverages();
            Vectors = new TableOfVectors();
        }

        /// <summary>
        /// Gets or sets the statistics of this primitive computed over deformation.
        /// </summary>
        [DataMember(Name = "A")]
        public TableOfAverages Averages { get; set; }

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
            // Older models may lack these members, leaving them null after reading; empty tables
            // are put in their place.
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
        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            // Vertices are queued in array order, which the update methods read back in the same
            // order.
            foreach (var doublePoint in Vertices)
            {
                queue.Enqueue(doublePoint);
            }
        }

        /// <inheritdoc />
        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            // Exactly one point per vertex is dequeued; the queue must hold at least this many
            // points, or Dequeue throws.
            for (var index = 0; index < this._vertices.Length; index++)
            {
                this._vertices[index] = queue.Dequeue();
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<DoublePoint> Vertices
        {
            get
            {
                return this._vertices;
            }
        }

        /// <summary>
        /// Gets the result of the computation of the 3D vectors for each node.
        /// </summary>
        [DataMember(Name = "Vec")]
        public TableOfVectors Vectors { get; set; }

        /// <inheritdoc />
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.Surface;
            }
        }

        /// <inheritdoc />
        public override bool IsValid
        {
            get
            {
                // The surface is valid only when every vertex is valid; an empty vertex list
                // counts as valid.
                return Vertices.All(item => item.IsValid);
            }
        }

        /// <inheritdoc />
        internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        {
            // The vertex count is fixed at construction, so each update consumes exactly that many
            // points.
            for (var index = 0; index < this._vertices.Length; index++)
            {
                this._vertices[index] = queue.Dequeue();
            }
        }

        /// <inheritdoc />
        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            return new[]
            {
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainE1), GraphDataValueType.StrainE1, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainE2), GraphDataValueType.StrainE2, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainE3), GraphDataValueType.StrainE3, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainEXX), GraphDataValueType.StrainEXX, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainEYY), GraphDataValueType.StrainEYY, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainEXY), GraphDataValueType.StrainEXY, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainEXZ), GraphDataValueType.StrainEXZ, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainEYZ), GraphDataValueType.StrainEYZ, refPrimitiveInfo),
               new PrimitiveGraphDataUnit(Averages.Get(GraphDataValueType.StrainEZZ), GraphDataValueType.StrainEZZ, refPrimitiveInfo)
            };
        }
    }
}
