/*
 * Tracks a line probe by its two end points and adds the line's in-plane rotation against the
 * reference line to the shared tables. The generic base computes displacements and time
 * derivatives for the start and end point. This subclass then appends angle change in radians and
 * degrees, plus their angular velocity and acceleration. Only the averages are written back to the
 * probe.
 */
using System.Collections.Generic;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Computation.Computers
{
	internal class PostCorrelationLineManager : PostCorrelationPrimitiveManager<ReferenceLineProbe, DeformedLineProbe>
	{

		private readonly DeformedLineProbe _referencePrimitiveDataMm;
		private readonly SimpleDerivativesComputer _angleDerivativesComputerRad;
		private readonly SimpleDerivativesComputer _angleDerivativesComputerDeg;

		/// <summary>
		/// Passing null triangles disables the strain recomputer and area smoothing in the base
		/// class.
		/// </summary>
		internal PostCorrelationLineManager(ReferenceLineProbe primitiveInfo, DeformedLineProbe referencePrimitiveDataMm, MeasuredData measuredData, bool isStereo) : base(GetPositions(referencePrimitiveDataMm), null, primitiveInfo.AllSupportedGraphDataValues, measuredData, isStereo, false)
		{
			_referencePrimitiveDataMm = referencePrimitiveDataMm;
            // Both derivative computers start from angle 0 at the reference timestamp, so the
            // first derivatives are taken against a zero angle change.
            _angleDerivativesComputerRad = new SimpleDerivativesComputer(new double?[] { 0 }, GraphDataValueType.InPlaneAngularVelocityRadPerS, GraphDataValueType.InPlaneAngularAccelerationRadPerS2, measuredData.ComputationTimestampSeconds, false);
		    _angleDerivativesComputerDeg = new SimpleDerivativesComputer(new double?[] { 0 }, GraphDataValueType.InPlaneAngularVelocityDegPerS, GraphDataValueType.InPlaneAngularAccelerationDegPerS2, measuredData.ComputationTimestampSeconds, false);
		}

		private static IReadOnlyList<DoublePoint> GetPositions(DeformedLineProbe probe)
		{
			return new[] { probe.Line.StartPoint, probe.Line.EndPoint };
		}

		protected override IReadOnlyList<DoublePoint> ExtractPositions(DeformedLineProbe computedPrimitiveMm)
		{
			return GetPositions(computedPrimitiveMm);
		}

		protected override void RecomputeOtherValues(DeformedLineProbe primitive, MeasuredData measuredData, TableOfValues values, TableOfAverages averages)
		{
			base.RecomputeOtherValues(primitive, measuredData, values, averages);
			// Single-element arrays are used because the derivative computers and value tables
			// work per point; here the whole line is one sample, so its average is the same value.
			var angleRad = new double?[] { primitive.Line.AngleRadTo(_referencePrimitiveDataMm.Line) };
			var angleDeg = new double?[] { angleRad[0] * 180 / System.Math.PI };
			values.Add(GraphDataValueType.AngleChangeRadians, angleRad);
			averages.Add(GraphDataValueType.AngleChangeRadians, angleRad[0]);
            values.Add(GraphDataValueType.AngleChangeDegrees, angleDeg);
            averages.Add(GraphDataValueType.AngleChangeDegrees, angleDeg[0]);
			// Radians and degrees are differentiated separately, so each unit gets its own
			// velocity and acceleration entries.
			_angleDerivativesComputerRad.RecomputeDerivatives(angleRad, measuredData.ComputationTimestampSeconds, values, averages);
            _angleDerivativesComputerDeg.RecomputeDerivatives(angleDeg, measuredData.ComputationTimestampSeconds, values, averages);
		}

		protected override void UpdateReferenceInfo(ReferenceLineProbe referenceInfo, TableOfRanges localRanges)
		{
		}

		protected override void UpdateData(DeformedLineProbe primitive, TableOfValues values, TableOfAverages averages, TableOfVectors vectors)
		{
			// Vectors are not kept on the probe; the averages table is the same instance the base
			// holds until the next Recompute.
			primitive.Values = averages;
		}
	}
}
