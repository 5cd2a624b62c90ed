namespace EvraRen.Domain.DataTypes.Primitives
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.GraphData;
    using EvraRen.Utilities;

    /// <summary>
    /// The reference state of a strain gauge.
    /// </summary>
    [DataContract(Name = "StrainGauge")]
    public sealed class ReferenceStrainGauge : DecorableReferencePrimitive<ReferenceStrainGauge>, IQuad, IValidity, IVectorInfo
    {
        /// <summary>
        /// The width of this strain gauge.
        /// </summary>
        [DataMember(Name = "Width", EmitDefaultValue = false)]
        private double _width;

        /// <summary>
        /// The height of this strain gauge.
        /// </summary>
        [DataMember(Name = "Height", EmitDefaultValue = false)]
        private double _height;

        /// <summary>
        /// The rotation of this strain gauge around its centre.
        /// </summary>
        [DataMember(Name = "Rotation", EmitDefaultValue = false)]
        private double _rotation;

        /// <summary>
        /// Determines whether visual changes keep aspect ratio.
        /// </summary>
        [DataMember(Name = "KeepAspectRatio", EmitDefaultValue = false)]
        private bool _keepAspectRatio;

        /// <summary>
        /// Determines whether vectors are hidden from the user interface
        /// </summary>
        [DataMember(Name = "HideVectors", EmitDefaultValue = false)]
        private bool _hideVectors;

        /// <summary>
        /// Initialises a new instance of the <see cref="ReferenceStrainGauge"/> class.
        /// </summary>
        /// <param name="position0">
        /// The location of the position 0 vertex.
        /// </param>
        /// <param name="positionX">
        /// The location of the positionX vertex.
        /// </param>
        /// <param name="positionY">
        /// The location of the positionY vertex.
        /// </param>
        /// <param name="positionXY">
        /// The location of the positionXY vertex.
        /// </param>
        /// <param name="size">
        /// The size of this strain gauge
        /// </param>
        internal ReferenceStrainGauge(DoublePoint position0, DoublePoint positionX, DoublePoint positionY, DoublePoint positionXY, double size)
        {
            // The quad holds the four vertices as given; the centre is derived once from their
            // average and is not recomputed when the quad later moves.
            Quad = new DoubleQuad(position0, positionX, positionY, positionXY);
            var squarePoints = new[] { Quad.Point0, Quad.PointX, Quad.PointY, Quad.PointXY };
            // The centre is the plain mean of the four corners, e.g. corners (0,0), (10,0),
            // (0,10), (10,10) give (5,5).
            Center = squarePoints.Average();
            // The gauge starts square, so width and height share the one size argument, and aspect
            // ratio is locked to keep it square under visual edits.
            Width = Height = size;
            KeepAspectRatio = true;
            // Vectors start hidden for a new gauge.
            HideVectors = true;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ReferenceStrainGauge"/> class.
        /// </summary>
        /// <param name="primitiveToDecorate">
        /// The primitive to decorate.
        /// </param>
        internal ReferenceStrainGauge(ReferenceStrainGauge primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            // A decorator keeps its own quad and centre values, while width, height, rotation and
            // the flags are read through the common source and so stay shared with the decorated
            // gauge.
            Quad = primitiveToDecorate.Quad;
            Center = primitiveToDecorate.Center;
        }

        /// <inheritdoc />
        [DataMember]
        public DoubleQuad Quad { get; private set; }

        /// <inheritdoc />
        [DataMember]
        public DoublePoint Center { get; internal set; }

        /// <inheritdoc />
        public double Width
        {
            get
            {
                // Width, height, rotation and the flags are stored on the common source, so every
                // decorator of one gauge sees the same values.
                return CommonSource._width;
            }
            internal set
            {
                CommonSource._width = value;
            }
        }

        /// <inheritdoc />
        public double Height
        {
            get
            {
                return CommonSource._height;
            }
            internal set
            {
                CommonSource._height = value;
            }
        }

        /// <inheritdoc />
        public double Rotation
        {
            get
            {
                return CommonSource._rotation;
            }

            internal set
            {
                CommonSource._rotation = value;
            }
        }

        /// <inheritdoc />
        public bool KeepAspectRatio
        {
            get
            {
                return CommonSource._keepAspectRatio;
            }

            set
            {
                CommonSource._keepAspectRatio = value;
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

        /// <inheritdoc />
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.StrainGauge;
            }
        }

        /// <inheritdoc />
        internal override void Move(DoublePoint location0, DoublePoint locationX = new DoublePoint(), DoublePoint locationY = new DoublePoint(), DoublePoint locationXY = new DoublePoint())
        {
            // All four corners are replaced together; the centre is left as it was.
            Quad = new DoubleQuad(location0, locationX, locationY, locationXY);
        }

        /// <inheritdoc />
        internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
        {
            // The order Point0, PointX, PointY, PointXY, then Center must match the dequeue order
            // in the deformed gauge's point updates, or corners are swapped.
            queue.Enqueue(Quad.Point0);
            queue.Enqueue(Quad.PointX);
            queue.Enqueue(Quad.PointY);
            queue.Enqueue(Quad.PointXY);
            queue.Enqueue(Center);
        }

        /// <inheritdoc />
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get
            {
                // Sorting merges the two Poisson ratios into the strain list in enum order rather
                // than appending them at the end.
                return GraphDataValueTypeExtensions.Strains
                    .Concat(new[] { GraphDataValueType.PoissonRatioXY, GraphDataValueType.PoissonRatioYX })
                    .OrderBy(item => item)
                    .ToArray();
            }
        }

        /// <inheritdoc />
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D
        {
            get
            {
                // A strain gauge offers no 3D graph values.
                return new GraphDataValueType[0];
            }
        }
    }
}
