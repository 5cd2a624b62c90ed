/*
 * Tracks a point group as one position plus a rotation angle, derived from how the group's points
 * moved relative to the reference. Each frame, ExtractPositions fits an in-plane deformation
 * between reference and current points and moves the reference centre through it. It then writes
 * the new position and an unwrapped angle onto the primitive. RecomputeOtherValues, which the base
 * runs after ExtractPositions, reads that angle to add angle change and its derivatives.
 * _lastKnownAngle carries the unwrapped angle between frames.
 */
using System.Collections.Generic;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using Math = System.Math;

namespace EvraRen.Domain.Computation.Computers
{
	internal class PostCorrelationPointGroupManager : PostCorrelationPrimitiveManager<ReferencePointGroup, DeformedPointGroup>
	{
		private readonly DeformedPointGroup _referencePrimitiveDataMm;
		private readonly SimpleDerivativesComputer _angleDerivativesComputerRad;
		private readonly SimpleDerivativesComputer _angleDerivativesComputerDeg;

		/// <summary>
		/// Starts at 0, so the first angle is unwrapped to the turn nearest zero.
		/// </summary>
		private double _lastKnownAngle;

		/// <summary>
		/// The base class sees a single point, the group position, so displacements and derivatives
		/// describe the group centre; null triangles disable strains.
		/// </summary>
		internal PostCorrelationPointGroupManager(ReferencePointGroup primitiveInfo, DeformedPointGroup referencePrimitiveDataMm, MeasuredData measuredData, bool isStereo) : base(new[]{ referencePrimitiveDataMm.Position }, null, primitiveInfo.AllSupportedGraphDataValues, measuredData, isStereo, false)
		{
			_referencePrimitiveDataMm = referencePrimitiveDataMm;
			_angleDerivativesComputerRad = new SimpleDerivativesComputer(new double?[] { 0 }, GraphDataValueType.InPlaneAngularVelocityRadPerS, GraphDataValueType.InPlaneAngularAccelerationRadPerS2, measuredData.ComputationTimestampSeconds, false);
			_angleDerivativesComputerDeg = new SimpleDerivativesComputer(new double?[] { 0 }, GraphDataValueType.InPlaneAngularVelocityDegPerS, GraphDataValueType.InPlaneAngularAccelerationDegPerS2, measuredData.ComputationTimestampSeconds, false);
		}

		protected override IReadOnlyList<DoublePoint> ExtractPositions(DeformedPointGroup computedPrimitiveMm)
		{
			// Any invalid point on either side returns an invalid position and leaves the
			// primitive's position, its angle and _lastKnownAngle unchanged.
			if (!_referencePrimitiveDataMm.Position.IsValid ||
				_referencePrimitiveDataMm.Points.Any(d => !d.IsValid) ||
				computedPrimitiveMm.Points.Any(d => !d.IsValid))
			{
				return new[] { DoublePoint.Invalid };
			}

			var deformation = DeformationComputer.ComputeInXY(_referencePrimitiveDataMm.Points.ToArrayOfPointD3D(), computedPrimitiveMm.Points.ToArrayOfPointD3D(), new DeformationComputationParams());//compute the deformation between reference primitive and computed one
			var deformed = deformation.MapPoint(_referencePrimitiveDataMm.Position.ToPoint3F());//with deformed reference points, we're able to compute angles using probe center

			computedPrimitiveMm.Position = new DoublePoint(deformed);
			var angle = DeformationAnalyzer.ComputeSurfaceRotation(deformation);
			// Example: a last angle of 3.0 and a new angle of -3.1 give d ≈ 0.97, which rounds to
			// 1. The stored angle is then -3.1 + 2π ≈ 3.18, so the series stays continuous across
			// ±π.
			var d = (_lastKnownAngle - angle) / (2 * Math.PI);// compute the number of rounds between current angles and new one

			computedPrimitiveMm.AngleRadians = _lastKnownAngle = angle + Math.Round(d) * 2 * Math.PI;// add whole number of rounds to the new angle

			return new[] { computedPrimitiveMm.Position };
		}

		protected override void RecomputeOtherValues(DeformedPointGroup primitive, MeasuredData measuredData, TableOfValues values, TableOfAverages averages)
		{
			base.RecomputeOtherValues(primitive, measuredData, values, averages);
			// AngleRadians was set in ExtractPositions during the same Recompute.
			var angleRad = new double?[] { primitive.AngleRadians };
			var angleDeg = new double?[] { primitive.AngleRadians * 180 / Math.PI };
			values.Add(GraphDataValueType.AngleChangeRadians, angleRad);
			averages.Add(GraphDataValueType.AngleChangeRadians, angleRad[0]);
			values.Add(GraphDataValueType.AngleChangeDegrees, angleDeg);
			averages.Add(GraphDataValueType.AngleChangeDegrees, angleDeg[0]);
			_angleDerivativesComputerRad.RecomputeDerivatives(angleRad, measuredData.ComputationTimestampSeconds, values, averages);
			_angleDerivativesComputerDeg.RecomputeDerivatives(angleDeg, measuredData.ComputationTimestampSeconds, values, averages);
		}

		protected override void UpdateReferenceInfo(ReferencePointGroup referenceInfo, TableOfRanges localRanges)
		{
		}

		protected override void UpdateData(DeformedPointGroup primitive, TableOfValues values, TableOfAverages averages, TableOfVectors vectors)
		{
			// Only averages reach the probe; per-point values and vectors are ignored.
			primitive.Values = averages;
		}
	}
}
