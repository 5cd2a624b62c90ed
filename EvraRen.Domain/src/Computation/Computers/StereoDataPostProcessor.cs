/*
 * Turns a pair of left and right image tracking results into 3D scene data. Points are
 * triangulated, converted into the scene coordinate system and handed to the SceneDataComputer
 * base together with the measurement time. The constructor seeds the scene from the initial pair,
 * and each Process call repeats the same steps with new image data. It holds its own coordinate
 * system reference and triangulator and releases both on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Calibrations;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Computers
{
    internal class StereoDataPostProcessor : SceneDataComputer, ISceneDataPostProcessor, IDisposable
    {
        private readonly CountedRef<CoordinateSystem3D> _coordSystem3D;
        private readonly StereoTriangulator _stereoTriangulator;

        public StereoDataPostProcessor(ReferenceTrackedData referenceInfo,
            ImageTrackedData leftComputedImageData, ImageTrackedData rightComputedImageData,
            CountedRef<CoordinateSystem3D> coordSystem3D,
            StereoCameraCalibration stereoCameraCalibration, MeasuredData measuredData,
            IPointFilter pointFilter, IMeasurementCalibration measurementCalibration)
            : base(referenceInfo, pointFilter, measurementCalibration)
        {
            if (leftComputedImageData == null)
                throw new ArgumentNullException(nameof(leftComputedImageData));
            if (rightComputedImageData == null)
                throw new ArgumentNullException(nameof(rightComputedImageData));
            if (coordSystem3D == null)
                throw new ArgumentNullException(nameof(coordSystem3D));
            if (measuredData == null)
                throw new ArgumentNullException(nameof(measuredData));

            // Keeps its own copy of the reference, which Dispose releases.
            _coordSystem3D = coordSystem3D.Copy();
            if (_coordSystem3D.Value.IsEnabled && _coordSystem3D.Value.CustomPoints == null)
            {
                _coordSystem3D.Value.IsFixed = true;
            }

            _stereoTriangulator = new StereoTriangulator(stereoCameraCalibration.Calibration);

            // The third argument is the position where Process passes its batchFinished flag; the
            // constructor passes true for the initial data.
            ReinitializeSceneData(GetPointsMmFromImageData(leftComputedImageData, rightComputedImageData),
                measuredData.ComputationTimestampSeconds, true);

            InitializePostCorrelationComputer(measuredData, true, null);

            UpdateComputedPostCorrelationData(new[] {leftComputedImageData, rightComputedImageData});
            UpdateStressValues(measuredData);
        }


        private DoublePoint[] GetPointsMmFromImageData(DeformedTrackedData leftImageData, DeformedTrackedData rightImageData)
        {
            // Both sides are read with the same argument, and the triangulator pairs the arrays by
            // index, so they must line up point for point.
            DoublePoint[] leftPtsPx = leftImageData.GetAllPoints(false);
            DoublePoint[] rightPtsPx = rightImageData.GetAllPoints(false);

            DoublePoint[] pointsAbsoluteMm = _stereoTriangulator.Triangulate(leftPtsPx, rightPtsPx);

            return _coordSystem3D.Value.Convert(pointsAbsoluteMm);
        }

        public void Process(IList<ImageTrackedData> computedImageData, MeasuredData measuredData, bool batchFinished)
        {
            // Exactly two non-null entries are required: index 0 is the left image data and index
            // 1 the right.
            if (computedImageData == null || computedImageData.Any(item => item == null) ||
                computedImageData.Count != 2)
                throw new ArgumentException(nameof(computedImageData));
            ImageTrackedData leftImageData = computedImageData[0];
            ImageTrackedData rightImageData = computedImageData[1];

            // Follows the same order as the constructor, except that the base recomputes the
            // post-correlation data instead of initializing it.
            ReinitializeSceneData(GetPointsMmFromImageData(leftImageData, rightImageData),
                measuredData.ComputationTimestampSeconds, batchFinished);

            RecomputePostCorrelationData(measuredData);

            UpdateComputedPostCorrelationData(new[] {leftImageData, rightImageData});
            UpdateStressValues(measuredData);
        }

        public void Dispose()
        {
            _coordSystem3D.Dispose();
            _stereoTriangulator.Dispose();
        }
    }
}
