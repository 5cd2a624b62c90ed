namespace EvraRen.Domain.DataTypes.Primitives
{
    using EvraRen.Domain.DataTypes.GraphData;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    ///     Reference PIV area targeted for PIV/PTV/LPT measurements
    /// </summary>
    [DataContract(Name = "PivField")]
    public sealed class ReferencePivField : ReferencePolygonalArea
    {
        /// <summary>
        /// Kept as a constant so the base constructor and the DefaultRangeType override always
        /// agree on Local.
        /// </summary>
        private const DataRangeType DefaultRangeTypePrivate = DataRangeType.Local;

        internal ReferencePivField()
            : base(DefaultRangeTypePrivate)
        {
        }

        /// <summary>
        /// Must return the same value passed to the base constructor, or a reset to default would
        /// change the range type.
        /// </summary>
        protected override DataRangeType DefaultRangeType
        {
            get
            {
                return DefaultRangeTypePrivate;
            }
        }

        /// <summary>
        ///     Gets the type of this primitive.
        /// </summary>
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.PivField;
            }
        }

        /// <summary>
        ///     Gets the GraphDataValueType values suppported in 2D measurement mode for this primitive.
        /// </summary>
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get
            {
                // The 2D list is the Cartesian and polar displacement, velocity and acceleration
                // types, sorted by enum value. No position or width types are offered for a field.
                return GraphDataValueTypeExtensions.Displacements
                                                   .Concat(GraphDataValueTypeExtensions.Velocities)
                                                   .Concat(GraphDataValueTypeExtensions.Accelerations)
                                                   .Concat(GraphDataValueTypeExtensions.PolarDisplacements)
                                                   .Concat(GraphDataValueTypeExtensions.PolarVelocities)
                                                   .Concat(GraphDataValueTypeExtensions.PolarAccelerations)
                                                   .OrderBy(item => item)
                                                   .ToArray();
            }
        }

        /// <summary>
        ///     Gets the GraphDataValueType values suppported in 3D measurement mode for this primitive.
        /// </summary>
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D
        {
            get
            {
                // A field has no 3D chart values; callers get an empty array rather than null.
                return new GraphDataValueType[] { };
            }
        }
    }
}
