using System;
using System.Collections.Generic;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Turns the deformations recomputed for the current positions into one tensor per result, in
	/// the plane, in 2.5D, or on the surface.
	/// </summary>
	internal static class TensorsComputer
	{
		/// <summary>
		/// Computes 2D tensors from computed points and reference point averages in real world coordinates
		/// </summary>
		public static List<ITensor> ComputeXY(
			DeformationRecomputer deformationRecomputer,
			IReadOnlyCollection<DoublePoint> currentPositions,
			TensorType tensorType)
		{
			if (deformationRecomputer == null)
				throw new ArgumentNullException(nameof(deformationRecomputer));
			if (currentPositions == null)
				throw new ArgumentNullException(nameof(currentPositions));
			// The list matches the order of the recomputer's results, one tensor for each
			// deformation.
			return deformationRecomputer.RecomputeDeformationsInXY(currentPositions.ToArrayOfNullablePointD3D()).Select(d => new TensorXY(TensorComputation.Compute(d, tensorType))).ToList<ITensor>();
		}

		/// <summary>
		/// Computes 2.5D tensors from computed points and reference point averages in real world coordinates
		/// </summary>
		public static List<ITensor> ComputeXYZ(
			DeformationRecomputer deformationRecomputer,
			IReadOnlyCollection<DoublePoint> currentPositions,
			TensorType tensorType)
		{
			if (deformationRecomputer == null)
				throw new ArgumentNullException(nameof(deformationRecomputer));
			if (currentPositions == null)
				throw new ArgumentNullException(nameof(currentPositions));
			// Uses the surface deformations but the 3D tensor computation, wrapped as a 2.5D
			// tensor.
			return deformationRecomputer.RecomputeDeformationsInSurface(currentPositions.ToArrayOfNullablePointD3D()).Select(d => new TensorXYZ(TensorComputation.ComputeInXYZ(d, tensorType))).ToList<ITensor>();
		}

		/// <summary>
		/// Computes tensors from computed points and reference point averages in real world coordinates
		/// </summary>
		public static List<ITensor> ComputeSurface(
			DeformationRecomputer deformationRecomputer,
			IReadOnlyCollection<DoublePoint> currentPositions,
			TensorType tensorType)
		{
			if (deformationRecomputer == null)
				throw new ArgumentNullException(nameof(deformationRecomputer));
			if (currentPositions == null)
				throw new ArgumentNullException(nameof(currentPositions));
			// Uses the same surface deformations as ComputeXYZ, computed with the in-plane tensor
			// routine.
			return deformationRecomputer.RecomputeDeformationsInSurface(currentPositions.ToArrayOfNullablePointD3D()).Select(d => new TensorSurface(TensorComputation.Compute(d, tensorType))).ToList<ITensor>();
		}
	}

	internal static class PostCorrelationHelper
	{
		/// <summary>
		/// Value each listed type has in the reference state; strains, strain rates and the
		/// in-plane angle all start at zero.
		/// </summary>
		internal static readonly IDictionary<GraphDataValueType, double> ReferenceValuesByGraphDataType = new Dictionary<GraphDataValueType, double>
		{
			{GraphDataValueType.StrainEXX,0},
			{GraphDataValueType.StrainEXY,0},
			{GraphDataValueType.StrainEYY,0},

			{GraphDataValueType.StrainXXSurface,0},
			{GraphDataValueType.StrainXYSurface,0},
			{GraphDataValueType.StrainYYSurface,0},

			{GraphDataValueType.StrainE1,0},
			{GraphDataValueType.StrainMaxDirection,0},
			{GraphDataValueType.StrainE2,0},
			{GraphDataValueType.StrainMaxDirectionDeg,0},
			{GraphDataValueType.StrainRateMax,0},
			{GraphDataValueType.StrainRateMin,0},

			{GraphDataValueType.StrainRateMaxSurface,0},
			{GraphDataValueType.StrainRateMinSurface,0},

			{GraphDataValueType.StrainRateMaxDirectionRadPerS,0 },
			{GraphDataValueType.StrainRateEquivalent,0 },
			{GraphDataValueType.StrainRateRatio,0 },
			{GraphDataValueType.AngleChangeRadians,0 },
			{GraphDataValueType.AngleChangeDegrees,0 }
		};

		/// <summary>
		/// Value types that carry a vector besides their scalar value.
		/// </summary>
		internal static readonly GraphDataValueType[] GraphDataTypesWithVectors = { GraphDataValueType.DisplacementEuclidean, GraphDataValueType.Velocity, GraphDataValueType.StrainE1, GraphDataValueType.StrainRateXX, GraphDataValueType.StrainRateYY, GraphDataValueType.StrainRateXY };

		/// <summary>
		/// Maps each derived value to the values it is computed from, so requesting one also
		/// requires the others; the equivalent and ratio rates require the max and min rates, which
		/// in turn require the XX and YY rates.
		/// </summary>
		internal static readonly IDictionary<GraphDataValueType, GraphDataValueType[]> GraphDataValueDependencies = new Dictionary<GraphDataValueType, GraphDataValueType[]>
		{
			{GraphDataValueType.StrainRateEquivalentSurface, new[]{GraphDataValueType.StrainRateXXSurface, GraphDataValueType.StrainRateYYSurface} },
			{GraphDataValueType.StrainRateRatioSurface, new[]{GraphDataValueType.StrainRateXXSurface, GraphDataValueType.StrainRateYYSurface} },
			{GraphDataValueType.StrainRateMax, new[]{GraphDataValueType.StrainRateXX, GraphDataValueType.StrainRateYY} },
			{GraphDataValueType.StrainRateMin, new[]{GraphDataValueType.StrainRateXX, GraphDataValueType.StrainRateYY} },
			{GraphDataValueType.StrainRateMaxSurface, new[]{GraphDataValueType.StrainRateXXSurface, GraphDataValueType.StrainRateYYSurface} },
			{GraphDataValueType.StrainRateMinSurface, new[]{GraphDataValueType.StrainRateXXSurface, GraphDataValueType.StrainRateYYSurface} },
			{GraphDataValueType.StrainRateMaxDirectionRadPerS, new[] { GraphDataValueType.StrainMaxDirection} },
			{GraphDataValueType.StrainRateEquivalent, new[] { GraphDataValueType.StrainRateMax, GraphDataValueType.StrainRateMin, GraphDataValueType.StrainRateXX, GraphDataValueType.StrainRateYY} },
			{GraphDataValueType.StrainRateRatio, new[] { GraphDataValueType.StrainRateMax, GraphDataValueType.StrainRateMin, GraphDataValueType.StrainRateXX, GraphDataValueType.StrainRateYY} }
		};
	}
}
