using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>
    /// The groups of value types the primitives offer, and the unit and category of each value
    /// type.
    /// </summary>
    public static class GraphDataValueTypeExtensions
    {
        /// <summary>
        /// As2D drops PositionZ from this group, so As2D(Positions) gives PositionX and PositionY
        /// in that order.
        /// </summary>
        public static readonly GraphDataValueType[] Positions =
            { GraphDataValueType.PositionX, GraphDataValueType.PositionY, GraphDataValueType.PositionZ };

        /// <summary>
        /// Phi appears twice, in radians and in degrees. The unit table gives rho in millimetres
        /// and the two phi types in radians and degrees.
        /// </summary>
        public static readonly GraphDataValueType[] PolarPositions =
            { GraphDataValueType.PositionRho, GraphDataValueType.PositionPhiRadians, GraphDataValueType.PositionPhiDegrees };

        /// <summary>
        /// DisplacementEuclidean is the fourth member. As2D drops only DisplacementInZ, so a 2D
        /// group keeps X, Y and the Euclidean displacement.
        /// </summary>
        public static readonly GraphDataValueType[] Displacements =
            { GraphDataValueType.DisplacementInX, GraphDataValueType.DisplacementInY, GraphDataValueType.DisplacementInZ, GraphDataValueType.DisplacementEuclidean };

        public static readonly GraphDataValueType[] PolarDisplacements =
            { GraphDataValueType.DisplacementInRho, GraphDataValueType.DisplacementInPhiRadians, GraphDataValueType.DisplacementInPhiDegrees };

        /// <summary>
        /// Velocity, with no axis, is the fourth member. As2D drops only VelocityZ, and all four
        /// are in millimetres per second.
        /// </summary>
        public static readonly GraphDataValueType[] Velocities =
            { GraphDataValueType.VelocityX, GraphDataValueType.VelocityY, GraphDataValueType.VelocityZ, GraphDataValueType.Velocity };

        public static readonly GraphDataValueType[] PolarVelocities =
            { GraphDataValueType.VelocityRho, GraphDataValueType.VelocityPhiRadians, GraphDataValueType.VelocityPhiDegrees };

        /// <summary>
        /// As with Velocities, As2D drops only AccelerationZ. All four are in millimetres per
        /// second squared.
        /// </summary>
        public static readonly GraphDataValueType[] Accelerations =
            { GraphDataValueType.AccelerationX, GraphDataValueType.AccelerationY, GraphDataValueType.AccelerationZ, GraphDataValueType.Acceleration };

        public static readonly GraphDataValueType[] PolarAccelerations =
            { GraphDataValueType.AccelerationRho, GraphDataValueType.AccelerationPhiRadians, GraphDataValueType.AccelerationPhiDegrees };

        public static readonly GraphDataValueType[] Lengths =
            { GraphDataValueType.LengthInX, GraphDataValueType.LengthInY, GraphDataValueType.LengthInZ, GraphDataValueType.LengthEuclidean };

        public static readonly GraphDataValueType[] PolarLengths =
            { GraphDataValueType.LengthInRho, GraphDataValueType.LengthInPhiRadians, GraphDataValueType.LengthInPhiDegrees };

        /// <summary>The change of each axis-aligned extent of a line.</summary>
        public static readonly GraphDataValueType[] LengthAxisAlignedAbsoluteChanges =
            { GraphDataValueType.LengthChangeInX, GraphDataValueType.LengthChangeInY, GraphDataValueType.LengthChangeInZ };

        /// <summary>What PrimitiveGraphDataGeneration gives for a line besides its lengths.</summary>
        public static readonly GraphDataValueType[] LengthChanges =
            LengthAxisAlignedAbsoluteChanges.Concat(new[] { GraphDataValueType.LengthExtensionMm, GraphDataValueType.LengthExtensionPercentage, GraphDataValueType.TrueStrain }).ToArray();

        /// <summary>
        /// The phi members are in radians and in degrees, and all three are relative, as are the
        /// Cartesian length changes.
        /// </summary>
        public static readonly GraphDataValueType[] PolarLengthChanges =
            { GraphDataValueType.LengthChangeInRho, GraphDataValueType.LengthChangeInPhiRadians, GraphDataValueType.LengthChangeInPhiDegrees };

        /// <summary>
        /// There is no WidthInZ here, so As2D leaves this group whole. WidthZ is a separate value
        /// type that belongs to no group.
        /// </summary>
        public static readonly GraphDataValueType[] Widths =
            { GraphDataValueType.WidthInX, GraphDataValueType.WidthInY, GraphDataValueType.WidthEuclidean };

        public static readonly GraphDataValueType[] PolarWidths =
            { GraphDataValueType.WidthInRho, GraphDataValueType.WidthInPhiRadians, GraphDataValueType.WidthInPhiDegrees };

        public static readonly GraphDataValueType[] WidthChanges =
            { GraphDataValueType.WidthExtensionMm, GraphDataValueType.WidthExtensionPercentage };

        /// <summary>
        /// Static fields start in the order they are written, so Widths, PolarWidths and
        /// WidthChanges must stay above this line. Moved below it, they would still be null here
        /// and type initialization would fail.
        /// </summary>
        public static readonly GraphDataValueType[] AllWidthTypes = Widths.Concat(PolarWidths).Concat(WidthChanges).ToArray();

        /// <summary>
        /// The unit table makes Angles absolute and AngleChanges relative, though both come in
        /// radians and degrees.
        /// </summary>
        public static readonly GraphDataValueType[] Angles =
            { GraphDataValueType.AngleToXAxisRadians, GraphDataValueType.AngleToXAxisDegrees };

        public static readonly GraphDataValueType[] AngleChanges =
            { GraphDataValueType.AngleChangeRadians, GraphDataValueType.AngleChangeDegrees };

        public static readonly GraphDataValueType[] AngularVelocities =
            { GraphDataValueType.InPlaneAngularVelocityRadPerS, GraphDataValueType.InPlaneAngularVelocityDegPerS };

        public static readonly GraphDataValueType[] AngularAccelerations =
            { GraphDataValueType.InPlaneAngularAccelerationRadPerS2, GraphDataValueType.InPlaneAngularAccelerationDegPerS2 };

        /// <summary>
        /// This group mixes categories: the unit table makes the curvatures absolute and the
        /// curvature changes relative.
        /// </summary>
        public static readonly GraphDataValueType[] Curvatures =
        {
            GraphDataValueType.CurvatureRadians, GraphDataValueType.CurvatureDegrees,
            GraphDataValueType.CurvatureChangeRadians, GraphDataValueType.CurvatureChangeDegrees
        };

        /// <summary>
        /// As2D drops EZZ, EXZ, EYZ and E3, so As2D(Strains) keeps 5 of the 9: EXX, EYY, EXY, E1
        /// and E2. All are percentages.
        /// </summary>
        public static readonly GraphDataValueType[] Strains =
        {
            GraphDataValueType.StrainEXX, GraphDataValueType.StrainEYY, GraphDataValueType.StrainEZZ,
            GraphDataValueType.StrainEXY, GraphDataValueType.StrainEXZ, GraphDataValueType.StrainEYZ,
            GraphDataValueType.StrainE1, GraphDataValueType.StrainE2, GraphDataValueType.StrainE3
        };

        /// <summary>
        /// Unlike Stresses and SpecialStresses, this group fills the unit table. StressX, StressY,
        /// StressXY and VonMisesStress are in both, so a second Add of them would throw.
        /// </summary>
        public static readonly GraphDataValueType[] AllStresses =
        {
            GraphDataValueType.StressX, GraphDataValueType.StressY, GraphDataValueType.StressXY,
            GraphDataValueType.Stress1, GraphDataValueType.Stress2,
            GraphDataValueType.VonMisesStress, GraphDataValueType.TrescaStress
        };

        /// <summary>
        /// The principal values, whose vectors are directions without a sense: 030's grid
        /// overlay draws them both ways.
        /// </summary>
        public static readonly GraphDataValueType[] ValueTypesWithBidirectionalVectors =
        {
            GraphDataValueType.StrainE1, GraphDataValueType.StrainE2, GraphDataValueType.StrainE3,
            GraphDataValueType.Stress1, GraphDataValueType.Stress2
        };

        /// <summary>The Cartesian velocities and accelerations (DerivativesComputer).</summary>
        public static readonly GraphDataValueType[] TimeDerivatives = Velocities.Concat(Accelerations).ToArray();

        /// <summary>The polar velocities and accelerations (PolarDerivativesComputer).</summary>
        public static readonly GraphDataValueType[] PolarTimeDerivatives = PolarVelocities.Concat(PolarAccelerations).ToArray();

        /// <summary>The area stresses computed from the strains of each grid point.</summary>
        public static readonly GraphDataValueType[] Stresses =
        {
            GraphDataValueType.StressX, GraphDataValueType.StressY, GraphDataValueType.StressXY,
            GraphDataValueType.EsigmaPValues, GraphDataValueType.TauMaxValues
        };

        /// <summary>The area stresses computed from the other stresses, so after them.</summary>
        public static readonly GraphDataValueType[] SpecialStresses =
            { GraphDataValueType.EsigmaYMinus0Values, GraphDataValueType.VonMisesStress };

        /// <summary>Value types that need the third dimension; a 2D measurement leaves them out.</summary>
        private static readonly HashSet<GraphDataValueType> ThreeDimensionalOnly = new HashSet<GraphDataValueType>
        {
            GraphDataValueType.PositionZ, GraphDataValueType.DisplacementInZ, GraphDataValueType.LengthInZ,
            GraphDataValueType.LengthChangeInZ, GraphDataValueType.VelocityZ, GraphDataValueType.AccelerationZ,
            GraphDataValueType.StrainEZZ, GraphDataValueType.StrainEXZ, GraphDataValueType.StrainEYZ, GraphDataValueType.StrainE3,
            GraphDataValueType.PoissonRatioZX, GraphDataValueType.PoissonRatioZY
        };

        /// <summary>
        /// This must stay below every group CreateUnitTable reads (Lengths, Widths, Velocities,
        /// Accelerations, Strains, AllStresses, LengthAxisAlignedAbsoluteChanges). Static
        /// initializers run in written order, so those groups would still be null before it.
        /// </summary>
        public static readonly Dictionary<GraphDataValueType, CategorizedGraphPhysicalUnit> ValueTypeToCategorizedUnit = CreateUnitTable();

        /// <summary>
        /// The value type each bit of the old format became; empty, as those bits are not known
        /// (see LegacyGraphDataValueType).
        /// </summary>
        public static readonly Dictionary<LegacyGraphDataValueType, GraphDataValueType> LegacyGraphDataValueTypeUpdate =
            new Dictionary<LegacyGraphDataValueType, GraphDataValueType>();

        /// <summary>The given value types without those that need the third dimension.</summary>
        public static GraphDataValueType[] As2D(GraphDataValueType[] valueTypes)
        {
            // Keeps the input order. An empty array gives an empty array, and null throws
            // ArgumentNullException from Where.
            return valueTypes.Where(item => !ThreeDimensionalOnly.Contains(item)).ToArray();
        }

        /// <summary>Whether the value type is given in percent (strains are stored times 100).</summary>
        public static bool IsPercentual(this GraphDataValueType valueType)
        {
            // Through TryGetValue, a value type absent from the table counts as not percentual
            // instead of throwing.
            CategorizedGraphPhysicalUnit unit;
            return ValueTypeToCategorizedUnit.TryGetValue(valueType, out unit) && unit.Unit == GraphPhysicalUnit.Percentage;
        }

        /// <summary>The unit text of the value type, e.g. "[mm]".</summary>
        public static string GetValueQuantityDescription(this GraphDataValueType valueType)
        {
            // Unlike IsPercentual, the indexer throws KeyNotFoundException for a value type the
            // table lacks. So every value type shown with a unit needs an entry.
            return ValueTypeToCategorizedUnit[valueType].Unit.GetDescription();
        }

        private static Dictionary<GraphDataValueType, CategorizedGraphPhysicalUnit> CreateUnitTable()
        {
            var table = new Dictionary<GraphDataValueType, CategorizedGraphPhysicalUnit>();
            // Dictionary.Add throws on a duplicate key, so each value type may be listed only once
            // across all the calls below. A repeat fails the static initializer and makes the
            // whole class unusable through TypeInitializationException.
            Action<IEnumerable<GraphDataValueType>, GraphPhysicalUnit, GraphDataCategoryType> add =
                (types, unit, category) => types.ForEach(item => table.Add(item, new CategorizedGraphPhysicalUnit(unit, category)));
            const GraphDataCategoryType none = GraphDataCategoryType.None;
            const GraphDataCategoryType absolute = GraphDataCategoryType.Absolute;
            const GraphDataCategoryType relative = GraphDataCategoryType.Relative;
            const GraphDataCategoryType strain = GraphDataCategoryType.Strain;

            // Undefined and None get an entry so that GetValueQuantityDescription does not throw
            // for them.
            add(new[] { GraphDataValueType.Undefined, GraphDataValueType.None }, GraphPhysicalUnit.NonDimensional, none);

            add(new[] { GraphDataValueType.PositionX, GraphDataValueType.PositionY, GraphDataValueType.PositionZ, GraphDataValueType.PositionRho }, GraphPhysicalUnit.Millimeter, absolute);
            add(new[] { GraphDataValueType.PositionPhiRadians }, GraphPhysicalUnit.Radian, absolute);
            add(new[] { GraphDataValueType.PositionPhiDegrees }, GraphPhysicalUnit.Degree, absolute);

            add(new[] { GraphDataValueType.DisplacementInX, GraphDataValueType.DisplacementInY, GraphDataValueType.DisplacementInZ, GraphDataValueType.DisplacementEuclidean, GraphDataValueType.DisplacementInRho }, GraphPhysicalUnit.Millimeter, relative);
            add(new[] { GraphDataValueType.DisplacementInPhiRadians }, GraphPhysicalUnit.Radian, relative);
            add(new[] { GraphDataValueType.DisplacementInPhiDegrees }, GraphPhysicalUnit.Degree, relative);

            // All Cartesian and rho lengths and widths are absolute millimetres; their changes,
            // added below, are relative millimetres.
            add(Lengths.Concat(Widths).ConcatOne(GraphDataValueType.LengthInRho).ConcatOne(GraphDataValueType.WidthInRho), GraphPhysicalUnit.Millimeter, absolute);
            add(new[] { GraphDataValueType.LengthInPhiRadians, GraphDataValueType.WidthInPhiRadians }, GraphPhysicalUnit.Radian, absolute);
            add(new[] { GraphDataValueType.LengthInPhiDegrees, GraphDataValueType.WidthInPhiDegrees }, GraphPhysicalUnit.Degree, absolute);

            // LengthChanges is not passed here whole. Its percentage and true-strain members get
            // their own unit and category a few lines down.
            add(LengthAxisAlignedAbsoluteChanges.Concat(new[] { GraphDataValueType.LengthChangeInRho, GraphDataValueType.LengthExtensionMm, GraphDataValueType.WidthExtensionMm }), GraphPhysicalUnit.Millimeter, relative);
            add(new[] { GraphDataValueType.LengthChangeInPhiRadians }, GraphPhysicalUnit.Radian, relative);
            add(new[] { GraphDataValueType.LengthChangeInPhiDegrees }, GraphPhysicalUnit.Degree, relative);
            // These are percentages with category Strain, so IsPercentual is true for them, as for
            // Strains.
            add(new[] { GraphDataValueType.LengthExtensionPercentage, GraphDataValueType.WidthExtensionPercentage, GraphDataValueType.TrueStrain }, GraphPhysicalUnit.Percentage, strain);

            // Rates and accelerations have category None, neither absolute nor relative.
            add(Velocities.ConcatOne(GraphDataValueType.VelocityRho), GraphPhysicalUnit.MillimeterPerSecond, none);
            add(new[] { GraphDataValueType.VelocityPhiRadians, GraphDataValueType.InPlaneAngularVelocityRadPerS }, GraphPhysicalUnit.RadianPerSecond, none);
            add(new[] { GraphDataValueType.VelocityPhiDegrees, GraphDataValueType.InPlaneAngularVelocityDegPerS }, GraphPhysicalUnit.DegreePerSecond, none);
            add(Accelerations.ConcatOne(GraphDataValueType.AccelerationRho), GraphPhysicalUnit.MillimeterPerSecondSquared, none);
            add(new[] { GraphDataValueType.AccelerationPhiRadians, GraphDataValueType.InPlaneAngularAccelerationRadPerS2 }, GraphPhysicalUnit.RadianPerSecondSquared, none);
            add(new[] { GraphDataValueType.AccelerationPhiDegrees, GraphDataValueType.InPlaneAngularAccelerationDegPerS2 }, GraphPhysicalUnit.DegreePerSecondSquared, none);

            // Each angle and curvature type appears once in radians and once in degrees. These
            // rows split absolute values from relative changes.
            add(new[] { GraphDataValueType.AngleToXAxisRadians, GraphDataValueType.CurvatureRadians }, GraphPhysicalUnit.Radian, absolute);
            add(new[] { GraphDataValueType.AngleToXAxisDegrees, GraphDataValueType.CurvatureDegrees }, GraphPhysicalUnit.Degree, absolute);
            add(new[] { GraphDataValueType.AngleChangeRadians, GraphDataValueType.CurvatureChangeRadians }, GraphPhysicalUnit.Radian, relative);
            add(new[] { GraphDataValueType.AngleChangeDegrees, GraphDataValueType.CurvatureChangeDegrees }, GraphPhysicalUnit.Degree, relative);

            add(new[] { GraphDataValueType.MaximumDeflection, GraphDataValueType.DistanceFromStartPoint, GraphDataValueType.DistanceFromEndPoint }, GraphPhysicalUnit.Millimeter, absolute);

            // Strains are in percent here, which is what makes IsPercentual true for them.
            add(Strains, GraphPhysicalUnit.Percentage, strain);
            add(new[] { GraphDataValueType.PoissonRatio, GraphDataValueType.PoissonRatioXY, GraphDataValueType.PoissonRatioYX, GraphDataValueType.PoissonRatioZX, GraphDataValueType.PoissonRatioZY, GraphDataValueType.PlasticStrainRatio }, GraphPhysicalUnit.NonDimensional, none);

            add(new[]
            {
                GraphDataValueType.CauchySmallStrainVectors, GraphDataValueType.CauchySmallStrainVectorsVecX, GraphDataValueType.CauchySmallStrainVectorsVecY,
                GraphDataValueType.CauchyVec, GraphDataValueType.CauchyVeciX, GraphDataValueType.CauchyVeciY,
                GraphDataValueType.GreenVec, GraphDataValueType.GreenVeciX, GraphDataValueType.GreenVeciY,
                GraphDataValueType.Ecsi, GraphDataValueType.Eyxij,
                GraphDataValueType.StrainXXSurface, GraphDataValueType.StrainXYSurface, GraphDataValueType.StrainYYSurface
            }, GraphPhysicalUnit.Percentage, strain);
            add(new[] { GraphDataValueType.StrainMaxDirection }, GraphPhysicalUnit.Radian, absolute);
            add(new[] { GraphDataValueType.StrainMaxDirectionDeg }, GraphPhysicalUnit.Degree, absolute);
            add(new[] { GraphDataValueType.StrainRateMaxDirectionRadPerS }, GraphPhysicalUnit.RadianPerSecond, none);
            // These three are listed here rather than through Stresses or SpecialStresses, whose
            // other members AllStresses already adds below.
            add(new[] { GraphDataValueType.EsigmaPValues, GraphDataValueType.TauMaxValues, GraphDataValueType.EsigmaYMinus0Values }, GraphPhysicalUnit.MegaPascal, none);

            add(new[] { GraphDataValueType.Force }, GraphPhysicalUnit.Newton, none);
            add(AllStresses.Concat(new[] { GraphDataValueType.Stress, GraphDataValueType.TrueStress }), GraphPhysicalUnit.MegaPascal, none);
            // The value types appended for 030 (their units as their names say; nothing computes them).
            add(new[] { GraphDataValueType.CrackTipPosition, GraphDataValueType.CrackWidth, GraphDataValueType.LengthInPlaneRotation, GraphDataValueType.LineItem, GraphDataValueType.NeckGaugeLength, GraphDataValueType.PointWidthMm, GraphDataValueType.WidthZ }, GraphPhysicalUnit.Millimeter, absolute);
            add(new[] { GraphDataValueType.ExtensionX, GraphDataValueType.ExtensionY, GraphDataValueType.ExtensionZ, GraphDataValueType.ExtensionTotal, GraphDataValueType.LengthChange, GraphDataValueType.RelativePositionRho, GraphDataValueType.RelativeLengthRho, GraphDataValueType.SummaryDisplacement }, GraphPhysicalUnit.Millimeter, relative);
            add(new[] { GraphDataValueType.WidthArea }, GraphPhysicalUnit.MillimeterSquared, none);
            add(new[] { GraphDataValueType.Angle, GraphDataValueType.Angle3Point, GraphDataValueType.AngleInPlaneRotation, GraphDataValueType.AngleX, GraphDataValueType.AngleY, GraphDataValueType.AngleXY, GraphDataValueType.AngleXZ, GraphDataValueType.XYZAngleX, GraphDataValueType.XYZAngleY, GraphDataValueType.XYZAngleZ, GraphDataValueType.XYZAngleTotal, GraphDataValueType.PositionTheta, GraphDataValueType.LengthTheta, GraphDataValueType.WidthTheta }, GraphPhysicalUnit.Degree, absolute);
            add(new[] { GraphDataValueType.RelativePositionTheta, GraphDataValueType.RelativePositionPhi, GraphDataValueType.RelativeLengthTheta, GraphDataValueType.RelativeLengthPhi }, GraphPhysicalUnit.Degree, relative);
            add(new[] { GraphDataValueType.DisplacementDerByTime, GraphDataValueType.LengthChangeDerByTime, GraphDataValueType.WidthDerByTime }, GraphPhysicalUnit.MillimeterPerSecond, none);
            add(new[] { GraphDataValueType.AngleDerByTime, GraphDataValueType.DerivativeOfAngleXY, GraphDataValueType.DerivativeOfAngleXZ, GraphDataValueType.DerivativeOfXYZAngleX, GraphDataValueType.DerivativeOfXYZAngleY }, GraphPhysicalUnit.DegreePerSecond, none);
            add(new[] { GraphDataValueType.StrainX, GraphDataValueType.StrainY, GraphDataValueType.StrainZ, GraphDataValueType.XYZStrainX, GraphDataValueType.XYZStrainY, GraphDataValueType.SummaryStrain, GraphDataValueType.Stretch }, GraphPhysicalUnit.Percentage, strain);
            add(new[] { GraphDataValueType.CauchyStressX, GraphDataValueType.CauchyStressY, GraphDataValueType.NominalStressX, GraphDataValueType.NominalStressY, GraphDataValueType.NominalStressZ, GraphDataValueType.StressInPores, GraphDataValueType.StressInVolume, GraphDataValueType.Tensor2DCauchyStressXY, GraphDataValueType.Tensor2DCauchyWStressXY, GraphDataValueType.YoungModulus }, GraphPhysicalUnit.MegaPascal, none);
            add(new[] { GraphDataValueType.CrackForce, GraphDataValueType.ForceX, GraphDataValueType.ForceY, GraphDataValueType.ForceZ, GraphDataValueType.HorizontalForce, GraphDataValueType.LengthForce, GraphDataValueType.WidthForce }, GraphPhysicalUnit.Newton, none);
            add(new[] { GraphDataValueType.DisplacementDerIntoRho, GraphDataValueType.DisplacementDerIntoTheta, GraphDataValueType.DisplacementDerIntoPhi, GraphDataValueType.LengthDerIntoRho, GraphDataValueType.LengthDerIntoTheta, GraphDataValueType.LengthDerIntoPhi, GraphDataValueType.RelativeLengthChangeDerByTime, GraphDataValueType.StrainDerByTime, GraphDataValueType.PrimaryVector, GraphDataValueType.SecondaryVector, GraphDataValueType.Temperature }, GraphPhysicalUnit.NonDimensional, none);
            return table;
        }
    }
}
