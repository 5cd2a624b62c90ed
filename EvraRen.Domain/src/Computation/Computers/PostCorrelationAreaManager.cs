/*
 * Derives per-point stress fields and their averages from the strain fields of area primitives,
 * and keeps the area's reference info in step with the graph types actually computed. The
 * constructor fixes the displayed type, prunes global ranges to computed types and, for grid areas
 * only, precomputes the elastic constants from Young's modulus and Poisson ratio.
 * RecomputeOtherValues reads strain arrays from the values table, adds one stress array per
 * requested stress type, then adds an average for each. The other overrides copy the tables into
 * the computed primitive and merge local ranges into the reference info.
 */
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using System.Linq;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Computes (per-correlation) data necessary for area primitives.
	/// </summary>
	internal class PostCorrelationAreaManager : PostCorrelationPrimitiveManager<ReferencePolygonalArea, ComputedPolygonArea>
	{
		private readonly double? _poissonRatio;
		private readonly double? _eMPaSlashOneMinusPoissonSquared;
		private readonly double? _gValueMPa;

		internal PostCorrelationAreaManager(
			ReferencePolygonalArea primitiveInfo,
			ComputedPolygonArea referencePrimitiveDataMm,
			GraphDataValueType[] computedGraphDataTypes,
			MeasuredData measuredData,
			bool isStereo)
			: base(referencePrimitiveDataMm.GridPoints, primitiveInfo.Triangles, computedGraphDataTypes, measuredData, isStereo, primitiveInfo is ReferencePivField)
		{
			// Make sure the Displayed graph type given to the primitive is (or will be) computed.
			if (primitiveInfo.DisplayedDataType == GraphDataValueType.Undefined || !computedGraphDataTypes.Contains(primitiveInfo.DisplayedDataType))
			{
				// With no selected types, FirstOrDefault gives the enum's default value.
				primitiveInfo.DisplayedDataType = primitiveInfo.SelectedValueTypes.FirstOrDefault();
			}

			// Remove value types that aren't being computed
			foreach (var valueType in primitiveInfo.GlobalRanges.GetValueTypes())
			{
				if (!computedGraphDataTypes.Contains(valueType))
				{
					primitiveInfo.GlobalRanges.Remove(valueType);
				}
			}

			var gridPrimitive = primitiveInfo as ReferenceGridArea;
			if (gridPrimitive != null)
			{
				_poissonRatio = gridPrimitive.PoissonRatio;
				// Plane-stress stiffness E/(1-ν²): E=210000 MPa and ν=0.3 give 210000/0.91 ≈
				// 230769 MPa. For non-grid areas these fields stay null, so lifted nullable
				// arithmetic makes every stress below null.
				_eMPaSlashOneMinusPoissonSquared = gridPrimitive.YoungsModulusMPa / (1 - _poissonRatio * _poissonRatio);
				// Shear modulus E/(2(1+ν)): 210000/2.6 ≈ 80769 MPa, used only for TauMaxValues.
				_gValueMPa = gridPrimitive.YoungsModulusMPa / (2 * (1 + _poissonRatio));
			}
		}

		protected override void UpdateReferenceInfo(ReferencePolygonalArea referenceInfo, TableOfRanges localRanges)
		{
			if (referenceInfo == null)
			{
				throw new System.NullReferenceException("referenceInfo");
			}

			referenceInfo.GlobalRanges.Merge(localRanges);
		}

		protected override System.Collections.Generic.IReadOnlyList<DataTypes.Geometry.DoublePoint> ExtractPositions(ComputedPolygonArea computedPrimitiveMm)
		{
			return computedPrimitiveMm.GridPoints;
		}

		protected override void UpdateData(ComputedPolygonArea primitive, TableOfValues values, TableOfAverages averages, TableOfVectors vectors)
		{
			primitive.Values = values;
			primitive.Averages = averages;
			primitive.Vectors = vectors;
		}

		protected override void RecomputeOtherValues(ComputedPolygonArea primitive, MeasuredData measuredData, TableOfValues values, TableOfAverages averages)
		{
			// Intersect keeps the order of ComputedGraphDataTypes, and the special stresses come
			// after the ordinary ones, so StressX and StressY are added before the cases that read
			// them back from values.
			var stressAndSpecialArray = ComputedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.Stresses).Concat(ComputedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.SpecialStresses)).ToArray();
			if (!stressAndSpecialArray.Any()) return;

			// Other computation
			var exxi = values.Get(GraphDataValueType.StrainEXX);
			var eyyj = values.Get(GraphDataValueType.StrainEYY);
			var exyij = values.Get(GraphDataValueType.StrainEXY);
			var eyxij = values.Get(GraphDataValueType.Eyxij);
			var ecsi = values.Get(GraphDataValueType.Ecsi);
			// With a deformation tensor no stresses are derived, and each requested type gets an
			// all-null array of one entry per grid point.
			var tensorType = SettingsLocator.Instance.GetSettings<ComputationSettings>().FullFieldMeasurementParameters.TensorType;

			foreach (var type in stressAndSpecialArray)
			{
				if (tensorType.IsDeformation())
				{
					values.Add(type, new double?[primitive.GridPoints.Length]);
					continue;
				}

				double?[] stressArray;
				switch (type)
				{
					case GraphDataValueType.StressX:
						// σx = E/(1-ν²)·(εxx + ν·εyy)·0.01; with εxx=0.1, εyy=0.05, ν=0.3:
						// 230769·0.115·0.01 ≈ 265.4. A null strain at a point gives a null stress
						// there.
						stressArray = exxi.Zip(eyyj, (s1, s2) =>
							{
								var intermediaryValue = s1 + _poissonRatio * s2;
								return _eMPaSlashOneMinusPoissonSquared * intermediaryValue * 0.01;
							}).ToArray();
						break;

					case GraphDataValueType.StressY:
						// Same as StressX with the roles swapped: εyy plus ν·εxx.
						stressArray = eyyj.Zip(exxi, (s1, s2) =>
							{
								var intermediaryValue = s1 + _poissonRatio * s2;
								return _eMPaSlashOneMinusPoissonSquared * intermediaryValue * 0.01;
							}).ToArray();
						break;

					case GraphDataValueType.StressXY:
						stressArray = exyij.Zip(eyxij, (sX, sY) =>
							{
								var intermediaryValue = sX + _poissonRatio * sY;
								return _eMPaSlashOneMinusPoissonSquared * intermediaryValue * 0.01;
							}).ToArray();
						break;

					case GraphDataValueType.EsigmaPValues:
						stressArray = exyij.Zip(eyxij, (sX, sY) =>
						{
							var intermediaryValue = sY + _poissonRatio * sX;
							return _eMPaSlashOneMinusPoissonSquared * intermediaryValue * 0.01;
						}).ToArray();
						break;

					case GraphDataValueType.TauMaxValues:
						stressArray = ecsi.Select(sXY => _gValueMPa * sXY * 0.01).ToArray();
						break;

					case GraphDataValueType.EsigmaYMinus0Values:
						// Reads the StressX and StressY arrays this loop has already added to
						// values.
						var exxis= values.Get(GraphDataValueType.StressX);
						var eyyjs = values.Get(GraphDataValueType.StressY);
						stressArray = exxis.Zip(eyyjs, (s1, s2) =>
						{
							// Subtracts only the compressive part of σy: σx=100, σy=-40 gives 140,
							// while σy=30 gives 100. A null σy counts as 0; a null σx gives null.
							return s1 - System.Math.Min(s2 ?? 0, 0);
						}).ToArray();
						break;

					case GraphDataValueType.VonMisesStress:
						var exxis2 = values.Get(GraphDataValueType.StressX);
						var eyyjs2 = values.Get(GraphDataValueType.StressY);
						stressArray = exxis2.Zip(eyyjs2, (s1, s2) =>
						{
							// Plane von Mises without shear: σx=100, σy=50 gives
							// √(10000-5000+2500) ≈ 86.6. Either value missing gives null.
							return !s1.HasValue || !s2.HasValue ? null :
								(double?)System.Math.Sqrt(s1.Value * s1.Value - s1.Value  * s2.Value + s2.Value * s2.Value);
						}).ToArray();
						break;

					default:
						// Types handled earlier in the loop are already in values when this
						// throws.
						throw new System.NotSupportedException("stressType");
				}

				values.Add(type, stressArray);
			}

			// Finish by computing averages
			foreach (var type in stressAndSpecialArray)
			{
				if (tensorType.IsDeformation())
				{
					// The average for each type is null, matching the all-null arrays.
					averages.Add(type, null);
					continue;
				}

				var vals = values.Get(type);
				// Only non-null, finite values are averaged. Nullable Average returns null when
				// none remain.
				averages.Add(type, vals.Where(value => value.HasValue && !double.IsInfinity(value.Value)).Average());
			}
		}
	}
}
