namespace EvraRen.Domain.DataTypes.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.Serialization;

    using DigitalImageCorrelation;

    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.GraphData;

    using SharedCvTypes;

    /// <summary>
    /// The reference state of a surface.
    /// </summary>
    [DataContract(Name = "Surface")]
    public sealed class ReferenceSurface : DecorableReferencePrimitive<ReferenceSurface>, IPolygon, IAggregatePolygon, IVectorInfo, ICorrelationEstimated
    {
        /// <summary>
        /// The polygon containing this surface information.
        /// </summary>
        [DataMember(Name = "Polygon")]
        private readonly PolygonComponent _polygon; 

        /// <summary>
        /// Determines whether or not vectors are hidden in the GUI
        /// </summary>
        [DataMember(Name = "HideVectors", EmitDefaultValue = false)]
        private bool _hideVectors;

        /// <summary>
        /// The triangles for this area, computed lazily.
        /// </summary>
        private Vec3I[] _triangles;

        /// <summary>
        /// Initialises a new instance of the <see cref="ReferenceSurface" /> class.
        /// </summary>
        /// <param name="firstVertexPos">The first vertex position.</param>
        internal ReferenceSurface(DoublePoint firstVertexPos)
        {
            // The polygon starts with the first vertex twice, giving a degenerate two-point shape.
            _polygon = new PolygonComponent(new[] { firstVertexPos, firstVertexPos });
            HideVectors = true; // Never show vectors by default.

            // Any vertex change clears the cached triangles so they are rebuilt on the next
            // request.
            _polygon.VerticesChanged += (sender, args) => _triangles = null;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ReferenceSurface" /> class.
        /// </summary>
        /// <param name="primitiveToDecorate">The primitive to decorate.</param>
        internal ReferenceSurface(ReferenceSurface primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            // The decorator wraps a copy built from the source polygon instead of holding the same
            // instance.
            _polygon = new PolygonComponent(primitiveToDecorate._polygon);
        }

        /// <inheritdoc />
        public PolygonComponent Polygon
        {
            get
            {
                return _polygon;
            }
        }

        /// <inheritdoc />
        public void AppendCorrelationEstimates(Queue<PerspectiveTransformMatrix?> queue)
        {
            Polygon.AppendCorrelationEstimates(queue);
        }

        /// <summary>
        /// Gets the vertices of this surface.
        /// </summary>
        public IReadOnlyList<DoublePoint> Vertices
        {
            get
            {
                return Polygon.Vertices;
            }
        }

        /// <inheritdoc />
        public bool HideVectors
        {
            get
            {
                return CommonSource._hideVectors;
            }

            set
            {
                CommonSource._hideVectors = value;
            }
        }

        /// <summary>
        /// Recomputes the triangles of this primitive, if the vertices changed since the last computation.
        /// </summary>
        private void RecomputeTrianglesIfRequired()
        {
            // A non-null cache means the vertices are unchanged since the last triangulation.
            if (_triangles != null)
            {
                return;
            }

            // The whole vertex list doubles as the single closed boundary; there are no open
            // lines.
            var closedLinePoints = new[] { CommonSource._polygon.Vertices.ToArrayOfPoint() };
            var openLinePoints = new Point[0][];
            // The triangulation result is disposable, so the triangles are read out before it is
            // disposed.
            using (var computedTriangles = TriangulationComputer.Triangulate(CommonSource._polygon.Vertices.ToArrayOfPoint(), closedLinePoints, openLinePoints))
            {
                _triangles = computedTriangles.GetTriangles();
            }
        }

        /// <inheritdoc />
        public Vec3I[] GetOrComputeTriangles()
        {
            // The cache is kept on the common source, so every decorator of a surface shares one
            // set of triangles.
            CommonSource.RecomputeTrianglesIfRequired();
            return CommonSource._triangles;
        }

        /// <inheritdoc />
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.Surface;
            }
        }

        /// <inheritdoc />
        internal override void Move(DoublePoint location0, DoublePoint locationX = new DoublePoint(), DoublePoint locationY = new DoublePoint(), DoublePoint locationXY = new DoublePoint())
        {
            // A surface is not moved as a whole - it may only be moved vertex by vertex.
        }

        /// <inheritdoc />
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get
            {
                // Surfaces expose strains only as 3D graph values, with none in 2D.
                return new GraphDataValueType[0];
            }
        }

        /// <inheritdoc />
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D
        {
            get
            {
                return GraphDataValueTypeExtensions.Strains;
            }
        }

        /// <inheritdoc />
        internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
        {
            // Vertex order here must match the dequeue order in the deformed surface's point
            // updates.
            foreach (var vertex in _polygon.Vertices)
            {
                queue.Enqueue(vertex);
            }
        }
    }
}
