/*
 * Builds the post-correlation manager that matches a reference primitive's runtime type, and
 * defines the point, strain gauge and surface managers along with a shared tensometer base class.
 * The factory tests the reference object against each known type in a fixed order and casts the
 * deformed data to the paired deformed type, so a mismatched pair fails with an invalid cast. The
 * concrete managers give the base class their reference positions and later return current
 * positions through ExtractPositions. They receive the computed tables back through UpdateData.
 * The tensometer base computes one strain tensor from the whole point set and repeats it for every
 * position.
 */
using System;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using SharedCvTypes;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.Testers;

namespace EvraRen.Domain.Computation.Computers
{
    internal static class PostCorrelationManagerFactory
    {
        /// <summary>
        /// The branch is chosen from primitiveInfo alone, and referencePrimitiveData must be its
        /// deformed counterpart; a primitive type matched by no branch yields null.
        /// </summary>
        internal static IPostCorrelationPrimitiveManager? Create(ReferencePrimitiveBase primitiveInfo, DeformedPrimitiveBase referencePrimitiveData, MeasuredData measuredData, bool isStereo)
        {
            if (primitiveInfo is ReferencePolygonalArea)
            {
                var area = (ReferencePolygonalArea)primitiveInfo;
                var polygonDef = (ComputedPolygonArea)referencePrimitiveData;
                GraphDataValueType[] selectedTypes;
                // Settings are read from the global locator on every call, so a changed setting
                // only affects managers created afterwards.
                var measurementSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>().FullFieldMeasurementParameters;

                // When ComputeAllValues is set, the user's selection is ignored and every type the
                // area supports is taken, using the 3D list for stereo and the 2D list otherwise.
                if (measurementSettings.ComputeAllValues)
                {
                    selectedTypes = isStereo
                        ? area.SupportedGraphDataValueTypes3D
                        : area.SupportedGraphDataValueTypes2D;
                }
                else
                {
                    selectedTypes = area.SelectedValueTypes.ToArray();
                }

                var gridArea = area as ReferenceGridArea;
                if (gridArea != null)
                {
                    // Stresses need both Young's modulus and Poisson ratio; if either is missing,
                    // every stress type is removed from the selection. Except also drops duplicate
                    // entries.
                    if (!gridArea.YoungsModulusMPa.HasValue || !gridArea.PoissonRatio.HasValue)
                    {
                        selectedTypes = selectedTypes.Except(GraphDataValueTypeExtensions.AllStresses).ToArray();
                    }
                }

                return new PostCorrelationAreaManager(area, polygonDef, selectedTypes, measuredData, isStereo);
            }
            if (primitiveInfo is ReferencePointProbe)
            {
                var pointInfo = (ReferencePointProbe)primitiveInfo;
                var pointData = (DeformedPointProbe)referencePrimitiveData;

                return new PostCorrelationPointManager(pointInfo, pointData, measuredData, isStereo);
            }
            if (primitiveInfo is ReferenceLineProbe)
            {
                var lineInfo = (ReferenceLineProbe)primitiveInfo;
                var lineData = (DeformedLineProbe)referencePrimitiveData;

                return new PostCorrelationLineManager(lineInfo, lineData, measuredData, isStereo);
            }
            if (primitiveInfo is ReferenceStrainGauge)
            {
                var tensometerInfo = (ReferenceStrainGauge)primitiveInfo;
                var tensometerData = (DeformedStrainGauge)referencePrimitiveData;

                return new PostCorrelationStrainGaugeManager(tensometerInfo, tensometerData, measuredData, isStereo);
            }
            if (primitiveInfo is ReferenceSurface)
            {
                var surfaceInfo = (ReferenceSurface)primitiveInfo;
                var surfaceData = (DeformedSurface)referencePrimitiveData;

                return new PostCorrelationSurfaceManager(surfaceInfo, surfaceData, measuredData, isStereo);
            }
            if (primitiveInfo is ReferenceChainProbe)
            {
                var chainInfo = (ReferenceChainProbe)primitiveInfo;
                var chainData = (DeformedChainProbe)referencePrimitiveData;

                // The chain, neck gauge and crack probe managers receive neither measuredData nor
                // isStereo.
                return new PostCorrelationChainProbeManager(chainInfo, chainData);
            }
            if (primitiveInfo is ReferenceNeckGauge)
            {
                var neckGaugeData = (DeformedNeckGauge)referencePrimitiveData;

                return new PostCorrelationNeckGaugeManager(neckGaugeData);
            }
            if (primitiveInfo is ReferencePointGroup)
            {
                var groupInfo = (ReferencePointGroup)primitiveInfo;
                var groupData = (DeformedPointGroup)referencePrimitiveData;

                return new PostCorrelationPointGroupManager(groupInfo, groupData, measuredData, isStereo);
            }
            if (primitiveInfo is ReferenceCrackProbe)
            {
                var crackProbeInfo = (ReferenceCrackProbe)primitiveInfo;
                var crackProbeData = (DeformedCrackProbe)referencePrimitiveData;

                return new PostCorrelationCrackProbeManager(crackProbeData, crackProbeInfo);
            }

            // Callers must handle null for any primitive type not matched above.
            return null;
        }
    }

    /// <summary>
    /// Treats a point probe as a one-element position list and computes all graph types the probe
    /// supports.
    /// </summary>
    internal class PostCorrelationPointManager : PostCorrelationPrimitiveManager<ReferencePointProbe, DeformedPointProbe>
    {
        internal PostCorrelationPointManager(ReferencePointProbe primitiveInfo, DeformedPointProbe referencePrimitiveDataMm, MeasuredData measuredData, bool isStereo)
            : base(GetPositions(referencePrimitiveDataMm), null, primitiveInfo.AllSupportedGraphDataValues, measuredData, isStereo, false)
        {
        }

        private static System.Collections.Generic.IReadOnlyList<DoublePoint> GetPositions(DeformedPointProbe probe)
        {
            return new[] { probe.Position };
        }

        protected sealed override System.Collections.Generic.IReadOnlyList<DoublePoint> ExtractPositions(DeformedPointProbe computedPrimitiveMm)
        {
            return GetPositions(computedPrimitiveMm);
        }

        /// <summary>
        /// Local ranges are not written back to a point probe's reference info.
        /// </summary>
        protected override void UpdateReferenceInfo(ReferencePointProbe referenceInfo, TableOfRanges localRanges)
        {
        }

        /// <summary>
        /// The probe keeps only the averages, stored as its Values. The per-position values table
        /// is discarded.
        /// </summary>
        protected override void UpdateData(DeformedPointProbe primitive, TableOfValues values, TableOfAverages averages, TableOfVectors vectors)
        {
            primitive.Values = averages;
            primitive.Vectors = vectors;
        }
    }

    /// <summary>
    /// Uses every gauge point as a reference position, so the tensor describes the gauge as a
    /// whole.
    /// </summary>
    internal class PostCorrelationStrainGaugeManager : PostCorrelationTensometerManager<ReferenceStrainGauge, DeformedStrainGauge>
    {
        internal PostCorrelationStrainGaugeManager(ReferenceStrainGauge primitiveInfo, DeformedStrainGauge referencePrimitiveDataMm, MeasuredData measuredData, bool isStereo)
            : base(referencePrimitiveDataMm.AllPoints, primitiveInfo.AllSupportedGraphDataValues, measuredData, isStereo, false)
        { }

        protected override System.Collections.Generic.IReadOnlyList<DoublePoint> ExtractPositions(DeformedStrainGauge computedPrimitiveMm)
        {
            return computedPrimitiveMm.AllPoints;
        }

        protected override void UpdateReferenceInfo(ReferenceStrainGauge referenceInfo, TableOfRanges localRanges)
        { }

        protected override void UpdateData(DeformedStrainGauge primitive, TableOfValues values, TableOfAverages averages, TableOfVectors vectors)
        {
            // Only averages and vectors are stored on the gauge; the per-position values are not
            // kept.
            primitive.Averages = averages;
            primitive.Vectors = vectors;
        }
    }

    /// <summary>
    /// Uses the surface vertices as the reference point set for one tensor over the whole surface.
    /// </summary>
    internal class PostCorrelationSurfaceManager : PostCorrelationTensometerManager<ReferenceSurface, DeformedSurface>
    {
        internal PostCorrelationSurfaceManager(ReferenceSurface primitiveInfo, DeformedSurface referencePrimitiveDataMm, MeasuredData measuredData, bool isStereo)
            : base(referencePrimitiveDataMm.Vertices, primitiveInfo.AllSupportedGraphDataValues, measuredData, isStereo, false)
        { }

        protected override System.Collections.Generic.IReadOnlyList<DoublePoint> ExtractPositions(DeformedSurface computedPrimitiveMm)
        {
            return computedPrimitiveMm.Vertices;
        }

        protected override void UpdateReferenceInfo(ReferenceSurface referenceInfo, TableOfRanges localRanges)
        { }

        protected override void UpdateData(DeformedSurface primitive, TableOfValues values, TableOfAverages averages, TableOfVectors vectors)
        {
            primitive.Averages = averages;
            primitive.Vectors = vectors;
        }
    }

    /// <summary>
    /// Replaces per-point strain with one tensor derived from all reference and current points
    /// together.
    /// </summary>
    internal abstract class PostCorrelationTensometerManager<TReferencePrimitive, TDeformedPrimitive> : PostCorrelationPrimitiveManager<TReferencePrimitive, TDeformedPrimitive>
        where TReferencePrimitive : ReferencePrimitiveBase
        where TDeformedPrimitive : DeformedPrimitiveBase
    {
        protected PostCorrelationTensometerManager(
            System.Collections.Generic.IReadOnlyList<DoublePoint> referencePointsMm,
            GraphDataValueType[]? computedGraphDataTypes, MeasuredData measuredData, bool isStereo, bool keepReferencePointsAsPrevious)
            : base(referencePointsMm, null, computedGraphDataTypes, measuredData, isStereo, keepReferencePointsAsPrevious)
        { }

        protected override void RecomputeTensors(System.Collections.Generic.IReadOnlyList<DoublePoint> currentPositions,
            TableOfValues valuesTable,
            TableOfAverages averagesTable,
            TableOfVectors vectorsTable)
        {
            // Only strain types are handled here. If none is selected, the tables are left
            // untouched.
            var selectedTensorTypes = ComputedGraphDataTypes.Where(item => GraphDataValueTypeExtensions.Strains.Contains(item)).ToArray();
            if (selectedTensorTypes.Length == 0)
            {
                return;
            }

            var measurementSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>().FullFieldMeasurementParameters;
            var tensorType = measurementSettings.TensorType;

            ITensor? tensor;
            // Any invalid point in either set leaves the tensor null rather than skipping the
            // point. Every selected value then becomes null and every principal vector becomes
            // Invalid.
            if (ReferencePointsMm.Any(p => !p.IsValid) || currentPositions.Any(p => !p.IsValid))
            {
                tensor = null;
            }
            else
            {
                var refPoints = ReferencePointsMm.ToArrayOfPointD3D();
                var currPoints = currentPositions.ToArrayOfPointD3D();

                var deformationParams = measurementSettings.FullfieldDeformationComputationParams;
                // Branch order matters: stereo with FullUsingConstantVolume gives an XYZ tensor
                // and stereo with LocalSurface gives a surface tensor. Non-stereo always uses the
                // XY plane whatever the method is set to, and stereo with XYPlane does too. Any
                // other stereo method throws.
                if (IsStereo && measurementSettings.Tensor3DComputationMethod == Tensor3DComputationMethod.FullUsingConstantVolume)
                {
                    var displacementsXyz = DeformationComputer.ComputeInSurface(refPoints, currPoints, deformationParams);
                    var t = TensorComputation.ComputeInXYZ(displacementsXyz, tensorType);
                    tensor = new TensorXYZ(t);
                }
                else if (IsStereo && measurementSettings.Tensor3DComputationMethod == Tensor3DComputationMethod.LocalSurface)
                {
                    var displacementsXyz = DeformationComputer.ComputeInSurface(refPoints, currPoints, deformationParams);
                    var t = TensorComputation.Compute(displacementsXyz, tensorType);
                    tensor = new TensorSurface(t);
                }
                else if (!IsStereo || measurementSettings.Tensor3DComputationMethod == Tensor3DComputationMethod.XYPlane)
                {
                    var displacements2D = DeformationComputer.ComputeInXY(refPoints, currPoints, deformationParams);
                    var t = TensorComputation.Compute(displacements2D, tensorType);
                    tensor = new TensorXY(t);
                }
                else
                {
                    throw new System.InvalidOperationException("unknown Tensor3DComputationMethod value");
                }
            }

            foreach (var tensorType1 in selectedTensorTypes)
            {
                // Percentual types are scaled by 100, so a strain of 0.0025 is stored as 0.25. A
                // null tensor stays null through the lifted multiplication.
                var multiplier = GraphDataValueTypeExtensions.IsPercentual(tensorType1) ? 100 : 1;
                double? value = tensor?.GetValue(tensorType1) * multiplier;

                // The single tensor value is repeated once per current position, so four gauge
                // points give an array of four equal values.
                valuesTable.Add(tensorType1, System.Linq.Enumerable.Repeat(value, currentPositions.Count).ToArray());
                averagesTable.Add(tensorType1, value);

                // Principal vectors exist only for E1, E2 and E3. They are likewise repeated per
                // position and stay Invalid when no tensor could be computed.
                if (tensorType1 == GraphDataValueType.StrainE1 || tensorType1 == GraphDataValueType.StrainE2 || tensorType1 == GraphDataValueType.StrainE3)
                {
                    DoublePoint value1 = DoublePoint.Invalid;
                    if (tensor != null)
                    {
                        value1 = tensor.GetPrincipalVector(tensorType1);
                    }
                    vectorsTable.Add(tensorType1, System.Linq.Enumerable.Repeat(value1, currentPositions.Count).ToArray());
                }
            }
        }
    }
}
