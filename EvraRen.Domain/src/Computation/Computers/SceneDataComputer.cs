/*
 * Keeps the scene-level tracked data for one reference and drives post-correlation computation
 * over it. Derived classes rebuild that data from calibrated, filtered point locations with
 * ReinitializeSceneData. InitializePostCorrelationComputer must run before the update, recompute
 * and stress steps that use the computer, because those dereference it without a null check.
 */
using System.Linq;
using EvraRen.Utilities;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes;
using EvraRen.Utilities.Cameras;

namespace EvraRen.Domain.Computation.Computers
{
    internal abstract class SceneDataComputer 
    {
        private readonly IMeasurementCalibration? _measurementCalibration;
        private readonly IPointFilter _pointFilter;
        private readonly ReferenceTrackedData _referenceInfo;

        /// <summary>
        /// Stays null until InitializePostCorrelationComputer is called, and calling the update or
        /// recompute methods before that throws.
        /// </summary>
        private PostCorrelationComputer? _postCorrelationComputer;

        protected SceneDataComputer(ReferenceTrackedData referenceInfo, IPointFilter pointFilter, IMeasurementCalibration? measurementCalibration)
        {
            EvraRen.Utilities.Contracts.LegacyContract.Requires<ArgumentNullException>(referenceInfo != null, "referenceInfo");
            EvraRen.Utilities.Contracts.LegacyContract.Requires<ArgumentNullException>(pointFilter != null, "pointFilter");

            _referenceInfo = referenceInfo;
            _pointFilter = pointFilter;
            _measurementCalibration = measurementCalibration;

            // The property is filled with empty tracked data here, so it is never null after
            // construction.
            InvalidateSceneData();
        }

        public RealTrackedData ComputedSceneData { get; private set; }

        protected void InitializePostCorrelationComputer(MeasuredData? measuredData, bool isStereo, IMmToPxConverter? mmToPxConverter)
        {
            // The computer receives the scene data instance current at this moment. Later
            // replacements are passed in again through UpdateRealData or Recompute.
            _postCorrelationComputer = new PostCorrelationComputer(_referenceInfo, ComputedSceneData, measuredData, isStereo, mmToPxConverter);
        }

        protected void UpdateComputedPostCorrelationData(params ImageTrackedData[] computedImageData)
        {
            if (computedImageData == null)
            {
                throw new ArgumentNullException("computedImageData");
            }
            // An empty array is rejected as well as null, so at least one image's data is always
            // applied.
            EvraRen.Utilities.Contracts.LegacyContract.Requires<ArgumentException>(computedImageData.Length != 0, "computedImageData");

            // Reference info is refreshed first, then the scene data, then each image's data in
            // the order given.
            _postCorrelationComputer!.UpdateDataInfo(_referenceInfo);
            _postCorrelationComputer.UpdateRealData(ComputedSceneData);
            foreach (var data in computedImageData)
            {
                _postCorrelationComputer.UpdateImageData(data);
            }
        }

        protected void RecomputePostCorrelationData(MeasuredData? measuredData)
        {
            _postCorrelationComputer!.Recompute(ComputedSceneData, measuredData);
        }
 
        protected void UpdateStressValues(MeasuredData? measuredData)
        {
            StressComputer.Compute(_referenceInfo, ComputedSceneData, measuredData);
        }

        protected void ReinitializeSceneData(System.Collections.Generic.IReadOnlyList<DoublePoint> computedLocationsMm, double measurementTime, bool batchFinished)
        {
            if (_measurementCalibration != null)
            {
                // Calibration correction runs before filtering so the filter sees corrected
                // coordinates, and ToArray materializes the result once.
                computedLocationsMm = computedLocationsMm.Select(p => _measurementCalibration.CorrectPoint(p)).ToArray();
            }
            var filteredPositions = _pointFilter.Filter(computedLocationsMm, measurementTime, batchFinished);

            // Each call discards the previous scene data and builds a new instance from the
            // filtered positions.
            ComputedSceneData = new RealTrackedData(_referenceInfo, DeformedPrimitiveCategory.Normal);
            ComputedSceneData.UpdateAllPoints(filteredPositions);
        }

        protected void InvalidateSceneData()
        {
            ComputedSceneData = new RealTrackedData(_referenceInfo, DeformedPrimitiveCategory.Normal);
        }
    }
}
