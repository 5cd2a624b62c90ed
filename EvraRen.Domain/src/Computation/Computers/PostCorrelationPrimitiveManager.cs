/*
 * Base for per-primitive managers that turn tracked positions into graph values after correlation.
 * The constructor expands the requested value types with their dependencies and builds
 * reference-state tables. It creates only the helpers those types need: a deformation recomputer
 * and Cartesian or polar derivative computers. Each Recompute replaces the values, averages and
 * vectors tables and asks the subclass for current positions. It then fills displacements,
 * derivatives, strains and finally subclass values, in that order. The Update methods push these
 * tables to reference info, image-space data or mm data through the subclass. Recompute must
 * therefore precede a frame's Update calls, otherwise they see the previous frame's tables or the
 * initial ones.
 */
namespace EvraRen.Domain.Computation.Computers {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DigitalImageCorrelation;

    using EvraRen.Domain.DataTypes;
    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.GraphData;
    using EvraRen.Domain.DataTypes.Primitives;
    using EvraRen.Domain.DataTypes.Settings;
    using EvraRen.Domain.DataTypes.TrackedData;
    using EvraRen.Utilities;
    using EvraRen.Utilities.Contracts;
    using EvraRen.Utilities.DomainTools;

    using SharedCvTypes;

    /// <summary>
    /// Recompute and the Update methods check the concrete primitive types at run time, because the
    /// interface passes base types.
    /// </summary>
    internal abstract class PostCorrelationPrimitiveManager<TReferencePrimitive, TDeformedPrimitive> : IPostCorrelationPrimitiveManager
        where TReferencePrimitive : ReferencePrimitiveBase
        where TDeformedPrimitive : DeformedPrimitiveBase
    {
        private readonly GraphDataValueType[] _computedGraphDataTypes;

        private readonly DeformationRecomputer _deformationRecomputer;

        private readonly DerivativesComputer _derivativesComputer;

        private readonly PolarDerivativesComputer _polarDerivativesComputer;

        private readonly bool _isStereo;

        private readonly IReadOnlyList<DoublePoint> _referencePointsMm;

        /// <summary>
        /// Gaussian smoothing sigma for strain values; 0 turns smoothing off.
        /// </summary>
        private readonly double _sigma;

        /// <summary>
        /// Mesh connecting the reference points; null disables strain computation and smoothing.
        /// </summary>
        private readonly Vec3I[] _triangles;

        private TableOfAverages _averages;

        private IReadOnlyList<PolarDoublePoint> _referencePointsPolar;

        /// <summary>
        /// Positions from the latest ExtractPositions, or the reference points before the first
        /// Recompute; UpdateImageData uses them as anchors when converting vectors to pixels.
        /// </summary>
        private IReadOnlyList<DoublePoint> _positions;

        private TableOfValues _values;

        private TableOfVectors _vectors;

        protected PostCorrelationPrimitiveManager(IReadOnlyList<DoublePoint> referencePointsMm, Vec3I[] triangles, GraphDataValueType[] computedGraphDataTypes, MeasuredData measuredData, bool isStereo, bool keepReferencePointsAsPrevious)
        {
            if (referencePointsMm == null)
            {
                throw new ArgumentNullException("referencePointsMm");
            }

            if (measuredData == null)
            {
                throw new ArgumentNullException("measuredData");
            }

            // dodaj zavisane grafove
            var dependencies = new List<GraphDataValueType>();
            // Only one level is expanded: dependencies of added dependencies are not looked up.
            foreach (var type in computedGraphDataTypes)
            {
                if (PostCorrelationHelper.GraphDataValueDependencies.ContainsKey(type))
                {
                    dependencies.AddRange(PostCorrelationHelper.GraphDataValueDependencies[type]);
                }
            }

            // Sorting then Distinct gives a fixed order without duplicates, and that order later
            // decides the order in which strain types are processed.
            computedGraphDataTypes =
                computedGraphDataTypes.Concat(dependencies).OrderBy(item => item).Distinct().ToArray();

            _referencePointsMm = referencePointsMm;
            _triangles = triangles;
            _computedGraphDataTypes = computedGraphDataTypes;

            // Strains need both a requested strain type and a triangle mesh; the temporary point
            // set is disposed as soon as the recomputer is created.
            if (computedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.Strains).Any() && triangles != null)
            {
                var parameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().FullFieldMeasurementParameters.FullfieldDeformationComputationParams;

                using (var referencePoints = OrderedNullablePoints3D.Create(referencePointsMm.ToArrayOfNullablePointD3D(), triangles))
                {
                    _deformationRecomputer = DeformationRecomputer.Create(referencePoints, parameters);
                }
            }

            // && binds tighter than ?:, so sigma is used only when area filtering is on and a mesh
            // exists.
            _sigma = SettingsLocator.Instance.GetSettings<ComputationSettings>()
                .FullFieldMeasurementParameters.FilterAreas && triangles != null ? SettingsLocator.Instance.GetSettings<ComputationSettings>().FullFieldMeasurementParameters.AreaFilterSigma : 0;

            _positions = referencePointsMm;
            _values = new TableOfValues();
            _averages = new TableOfAverages();
            _vectors = new TableOfVectors();

            var count = _referencePointsMm.Count;
            // These six vector component types start at 100 for deformation tensors and at 0
            // otherwise; all other reference values come from the shared table.
            var percentualMultiplier = SettingsLocator.Instance.GetSettings<ComputationSettings>()
                .FullFieldMeasurementParameters.TensorType.IsDeformation() ? 100d : 0d;
            // Copied, so the overrides below do not change the shared table.
            var valuesDic = new Dictionary<GraphDataValueType, double>(PostCorrelationHelper.ReferenceValuesByGraphDataType);
            valuesDic[GraphDataValueType.CauchyVeciX] = percentualMultiplier;
            valuesDic[GraphDataValueType.CauchyVeciY] = percentualMultiplier;
            valuesDic[GraphDataValueType.GreenVeciX] = percentualMultiplier;
            valuesDic[GraphDataValueType.GreenVeciY] = percentualMultiplier;
            valuesDic[GraphDataValueType.CauchySmallStrainVectorsVecX] = percentualMultiplier;
            valuesDic[GraphDataValueType.CauchySmallStrainVectorsVecY] = percentualMultiplier;
            foreach (var graphDataValueType in _computedGraphDataTypes)
            {
                // Types without a reference value start as null for every point. Until the first
                // Recompute, each requested type has an entry holding its reference value.
                double? referenceValue = valuesDic.ContainsKey(graphDataValueType)
                                             ? valuesDic[graphDataValueType]
                                             : (double?)null;
                var values = Enumerable.Repeat(referenceValue, count).ToArray();
                _values.Add(graphDataValueType, values);
                _averages.Add(graphDataValueType, referenceValue);

                if (PostCorrelationHelper.GraphDataTypesWithVectors.Contains(graphDataValueType))
                {
                    // Vector arrays start filled with default DoublePoint values.
                    _vectors.Add(graphDataValueType, new DoublePoint[count]);
                }
            }

            _isStereo = isStereo;
            if (_computedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.TimeDerivatives).Any())
            {
                // Derivative computers are created only when such types are requested and start
                // from the reference points at the reference timestamp; a null computer is skipped
                // in Recompute.
                _derivativesComputer = new DerivativesComputer(referencePointsMm, measuredData.ComputationTimestampSeconds, keepReferencePointsAsPrevious);
            }

            if (_computedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.PolarTimeDerivatives).Any())
            {
                _polarDerivativesComputer = new PolarDerivativesComputer(ReferencePointsPolar, measuredData.ComputationTimestampSeconds, keepReferencePointsAsPrevious);
            }
        }

        protected GraphDataValueType[] ComputedGraphDataTypes
        {
            get
            {
                return _computedGraphDataTypes;
            }
        }

        protected bool IsStereo
        {
            get
            {
                return _isStereo;
            }
        }

        protected IReadOnlyList<DoublePoint> ReferencePointsMm
        {
            get
            {
                return _referencePointsMm;
            }
        }

        protected IReadOnlyList<PolarDoublePoint> ReferencePointsPolar
        {
            get
            {
                // Built on first use and cached; when polar derivatives are requested, the
                // constructor is the first caller.
                if (_referencePointsPolar == null)
                {
                    _referencePointsPolar = _referencePointsMm.Select(item => item.ToPolarDoublePoint()).ToArray();
                }
                return _referencePointsPolar;
            }
        }

        protected abstract IReadOnlyList<DoublePoint> ExtractPositions(TDeformedPrimitive computedPrimitiveMm);

        protected abstract void UpdateReferenceInfo(TReferencePrimitive referenceInfo, TableOfRanges localRanges);

        protected abstract void UpdateData(TDeformedPrimitive primitive, TableOfValues values, TableOfAverages averages, TableOfVectors vectors);

        /// <summary>
        /// Only the deformation recomputer is released; the derivative computers are not disposed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Recompute(DeformedPrimitiveBase computedPrimitiveMm, MeasuredData measuredData)
        {
            if (computedPrimitiveMm == null)
            {
                throw new ArgumentNullException("computedPrimitiveMm");
            }

            if (measuredData == null)
            {
                throw new ArgumentNullException("measuredData");
            }

            // A primitive of another kind fails here, before any table is replaced.
            LegacyContract.Requires<ArgumentException>(computedPrimitiveMm is TDeformedPrimitive, "computedPrimitiveMm");

            // Fresh tables are made on each call, so entries from the previous frame or the
            // constructor disappear, and a type the steps below do not fill is absent rather than
            // stale.
            this._values = new TableOfValues();
            this._averages = new TableOfAverages();
            this._vectors = new TableOfVectors();

            // Runs before everything else, because subclasses may write position or angle onto the
            // primitive here that RecomputeOtherValues reads later.
            _positions = ExtractPositions((TDeformedPrimitive)computedPrimitiveMm);

            if (this.ComputedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.Displacements).Any())
            {
                this.RecomputeDisplacements(_positions);
            }

            if (this.ComputedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.PolarDisplacements).Any())
            {
                this.RecomputePolarDisplacements(_positions.Select(item => item.ToPolarDoublePoint()));
            }

            if (_derivativesComputer != null)
            {
                _derivativesComputer.RecomputeDerivatives(_positions, measuredData.ComputationTimestampSeconds, this.ComputedGraphDataTypes, this._values, this._averages, this._vectors);
            }

            if (_polarDerivativesComputer != null)
            {
                _polarDerivativesComputer.RecomputeDerivatives(_positions.Select(item => item.ToPolarDoublePoint()).ToArray(), measuredData.ComputationTimestampSeconds, this.ComputedGraphDataTypes, this._values, this._averages);
            }

            // Strains use the same positions as displacements; subclass values come last so they
            // are added after the base ones.
            this.RecomputeTensors(_positions, this._values, this._averages, this._vectors);
            this.RecomputeOtherValues((TDeformedPrimitive)computedPrimitiveMm, measuredData, this._values, this._averages);
        }

        public void UpdateReferenceInfo(ReferencePrimitiveBase referenceInfo)
        {
            LegacyContract.Requires<ArgumentNullException>(referenceInfo != null, "referenceInfo");
            LegacyContract.Requires<ArgumentException>(referenceInfo is TReferencePrimitive, "referenceInfo");

            // Ranges are taken from the values of the latest Recompute.
            this.UpdateReferenceInfo((TReferencePrimitive)referenceInfo, _values.ComputeTableOfRanges());
        }

        public void UpdateImageData(DeformedPrimitiveBase imageData, IMmToPxConverter vectorConverter)
        {
            LegacyContract.Requires<ArgumentNullException>(imageData != null, "imageData");
            LegacyContract.Requires<ArgumentException>(imageData is TDeformedPrimitive, "imageData");

            // Without a converter the subclass receives an empty vector table; values and averages
            // are passed as the same instances held here.
            TableOfVectors localVectors = new TableOfVectors();
            if (vectorConverter != null)
            {
                GraphDataValueType[] types = _vectors.GetValueTypes();
                DoublePoint[][] vectors = _vectors.GetResults();
                for (int i = 0; i < types.Length && i < vectors.Length; i++)
                {
                    GraphDataValueType type = types[i];
                    // Each vector is converted at the position with the same index, so vector
                    // arrays must not be longer than _positions.
                    DoublePoint[] localVectorValues = vectors[i].Select((vector, index) => vectorConverter.ConvertMmToPx(vector, _positions[index])).ToArray();
                    localVectors.Add(type, localVectorValues);
                }
            }
       
            this.UpdateData((TDeformedPrimitive)imageData, this._values, this._averages, localVectors);
        }

        public void UpdateRealData(DeformedPrimitiveBase realData)
        {
            LegacyContract.Requires<ArgumentNullException>(realData != null, "imageData");
            LegacyContract.Requires<ArgumentException>(realData is TDeformedPrimitive, "imageData");

            // Real data gets the millimetre vectors directly.
            this.UpdateData((TDeformedPrimitive)realData, this._values, this._averages, this._vectors);
        }

        private void RecomputeDisplacements(IEnumerable<DoublePoint> currentPositions)
        {
            // Displacement is current minus reference for each point; Zip stops at the shorter
            // list.
            var displacementVectors = currentPositions.Zip(ReferencePointsMm, (dst, src) => dst - src).ToArray();

            foreach (var graphType in this.ComputedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.Displacements))
            {
                var values = displacementVectors.Select(displacement => displacement.GetGraphDataValue(graphType)).ToArray();
                this._values.Add(graphType, values);
                this._averages.Add(graphType, values.Average());
            }

            if (this.ComputedGraphDataTypes.Contains(GraphDataValueType.DisplacementEuclidean))
            {
                // Only DisplacementEuclidean stores its per-point vectors.
                this._vectors.Add(GraphDataValueType.DisplacementEuclidean, displacementVectors);
            }
        }

        private void RecomputePolarDisplacements(IEnumerable<PolarDoublePoint> currentPositions)
        {
            // Differences are taken between the polar forms of current and reference points, using
            // PolarDoublePoint subtraction.
            var displacementPolarVectors = currentPositions.Zip(ReferencePointsPolar, (dst, src) => dst - src).ToArray();

            foreach (var graphType in ComputedGraphDataTypes.Intersect(GraphDataValueTypeExtensions.PolarDisplacements))
            {
                var values = displacementPolarVectors.Select(displacement => displacement.GetGraphDataValue(graphType)).ToArray();
                this._values.Add(graphType, values);
                this._averages.Add(graphType, values.Average());
            }
        }

        /// <summary>
        /// Returns without touching the tables when no recomputer exists or no strain type is
        /// requested.
        /// </summary>
        protected virtual void RecomputeTensors(
            IReadOnlyList<DoublePoint> currentPositions,
            TableOfValues valuesTable,
            TableOfAverages averagesTable,
            TableOfVectors vectorsTable)
        {
            if (_deformationRecomputer == null)
            {
                return;
            }

            // Kept in the sorted order of the computed types.
            var strainTypes =
                this.ComputedGraphDataTypes.Where(item => GraphDataValueTypeExtensions.Strains.Contains(item)).ToArray();

            if (strainTypes.Length == 0)
            {
                return;
            }

            var parameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().FullFieldMeasurementParameters;
            var type = parameters.TensorType;
            List<ITensor> resultsTensors;
            // Mono setups always use the XY computation whatever Tensor3DComputationMethod says; a
            // stereo setup with any other method throws.
            if (this._isStereo && parameters.Tensor3DComputationMethod == Tensor3DComputationMethod.FullUsingConstantVolume)
            {
                resultsTensors = TensorsComputer.ComputeXYZ(_deformationRecomputer, currentPositions, type);
            }
            else if (this._isStereo && parameters.Tensor3DComputationMethod == Tensor3DComputationMethod.LocalSurface)
            {
                resultsTensors = TensorsComputer.ComputeSurface(_deformationRecomputer, currentPositions, type);
            }
            else if (!this._isStereo || parameters.Tensor3DComputationMethod == Tensor3DComputationMethod.XYPlane)
            {
                resultsTensors = TensorsComputer.ComputeXY(_deformationRecomputer, currentPositions, type);
            }
            else
            {
                throw new InvalidOperationException("unknown Tensor3DComputationMethod value");
            }

            SmoothingFilter filter = null;
            OrderedNullablePoints3D points = null;

            try
            {
                // Filter and mesh over the current positions are created only when sigma is
                // positive, and are released in finally.
                if (this._sigma > 0)
                {
                    filter = SmoothingFilter.Create(new GaussSmoothingFilterParameters { Sigma = this._sigma });
                    points = OrderedNullablePoints3D.Create(currentPositions.ToArrayOfNullablePointD3D(), this._triangles);
                }

                foreach (var strainGraphType in strainTypes)
                {
                    var tensorMultiplier = strainGraphType.IsPercentual() ? 100.0 : 1.0;
                    // A null tensor value stays null rather than being scaled.
                    var values = resultsTensors.SelectOrDefault(t =>
                    {
                        var value = t.GetValue(strainGraphType);
                        return value == null ? (double?)null : tensorMultiplier * value;
                    }).ToArray();

                    if (strainGraphType.IsPercentual())
                    {
                        // Percent values whose magnitude exceeds StrainCropFactorPercent become
                        // null; with a crop factor of 50, a tensor value of 0.7 becomes 70 and is
                        // dropped.
                        values = values.Select(item => item != null && Math.Abs(item.Value) <= parameters.StrainCropFactorPercent ? item : null).ToArray();
                    }

                    if (filter != null)
                    {
                        // Smoothing runs after cropping, so cropped points enter the filter as
                        // nulls.
                        values = filter.Filter(points, values);
                    }
#pragma warning disable

                    valuesTable.Add(strainGraphType, values);
                    // The average is taken from the cropped and smoothed values.
                    averagesTable.Add(strainGraphType, values.Average());

#pragma warning restore

                    if (strainGraphType == GraphDataValueType.CauchySmallStrainVectors
                        || strainGraphType == GraphDataValueType.GreenVec
                        || strainGraphType == GraphDataValueType.CauchyVec)
                    {

                        // Principal vectors exist only for these three types; missing tensors give
                        // DoublePoint.Invalid.
                        var vectors = resultsTensors.SelectOrDefault(t => t.GetPrincipalVector(strainGraphType), DoublePoint.Invalid).ToArray();

                        if (filter != null)
                        {
                            vectors = FilterVectors(filter, points, vectors);
                        }

                        vectorsTable.Add(strainGraphType, vectors);

                    }
                }
            }
            finally
            {
                filter.DisposeIfValid();
                points.DisposeIfValid();
            }
        }

        /// <summary>
        /// Empty by default; subclasses override it to add their own values after the base ones.
        /// </summary>
        protected virtual void RecomputeOtherValues(TDeformedPrimitive primitive, MeasuredData measuredData, TableOfValues values, TableOfAverages averages)
        {
        }

        private DoublePoint[] FilterVectors(SmoothingFilter filter,OrderedNullablePoints3D points, ICollection<DoublePoint> vectors)
        {
            // Invalid vectors contribute null to every component. Each component is smoothed
            // separately over the same mesh and then recombined by index.
            var xValues = vectors.Select(p => p.IsValid ? (double?)p.X : null).ToList();
            var yValues = vectors.Select(p => p.IsValid ? (double?)p.Y : null).ToList();
            var zValues = vectors.Select(p => p.IsValid ? (double?)p.Z : null).ToList();
            var xFiltered = filter.Filter(points, xValues);
            var yFiltered = filter.Filter(points, yValues);
            var zFiltered = filter.Filter(points, zValues);
            var filteredVectors = new DoublePoint[vectors.Count];
            for (int i = 0; i < filteredVectors.Length; i++)
            {
                filteredVectors[i] = new DoublePoint(xFiltered[i], yFiltered[i], zFiltered[i]);
            }
            return filteredVectors;
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._deformationRecomputer.DisposeIfValid();
            }
        }
    }
}
