/*
 * Correlates reference points from a left and a right camera image and reconstructs their 3D
 * positions with a stereo calibration. The constructor builds a 3D sequence correlator from the
 * two reference frames, the left points and optional per-point perspective estimates for the right
 * image, then fills the outputs for the reference pair itself. Each Correlate call takes a new
 * left/right frame pair and overwrites ComputedImagePoints (row 0 left, row 1 right) and
 * ComputedPoints through ProcessResults, index-aligned with the left reference points. With zero
 * points no correlator is built and Correlate returns without changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CameraCalibration_NET;
using DigitalImageCorrelation;
using log4net;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Computers
{
    internal class StereoCorrelator : ICorrelator
    {
        private readonly ILog _log = LogManager.GetLogger(typeof (StereoCorrelator));
        private readonly CancellationToken _cancellationToken = new CancellationToken();
        /// <summary>
        /// Readonly, yet null when there are no reference points.
        /// </summary>
        private readonly SequenceCorrelator3D _correlator;
        /// <summary>
        /// Own copies of both reference frames, held for the object's lifetime and released in
        /// Dispose.
        /// </summary>
        private readonly CountedRef<CameraFrameData> _leftRefFrame;
        private readonly CountedRef<CameraFrameData> _rightRefFrame;

        public StereoCorrelator(DoublePoint[] leftRefPoints,
                                PerspectiveTransformMatrix?[] rightRefEstimates,
                                CountedRef<CameraFrameData> leftRefFrame, CountedRef<CameraFrameData> rightRefFrame,
                                StereoCalibrationInfo stereoCameraCalibration)
        {
            if (leftRefPoints == null)
                throw new ArgumentNullException("leftRefPoints");
            if (rightRefEstimates == null)
                throw new ArgumentNullException("rightRefEstimates");
            if (leftRefFrame == null)
                throw new ArgumentNullException("leftRefFrame");
            if (rightRefFrame == null)
                throw new ArgumentNullException("rightRefFrame");
            if (stereoCameraCalibration == null)
                throw new ArgumentNullException("stereoCameraCalibration");
            // The estimates are index-aligned with the left points, one per point.
            LegacyContract.Requires<ArgumentException>(leftRefPoints.Length == rightRefEstimates.Length);

            // Copied before the early return below, so Dispose can release them in every case.
            _leftRefFrame = leftRefFrame.Copy();
            _rightRefFrame = rightRefFrame.Copy();

            // Every output array has the point count as its length, which ProcessResults checks
            // each result against.
            ComputedImagePoints = new[]
                                   {
                                       new DoublePoint[leftRefPoints.Length],
                                       new DoublePoint[leftRefPoints.Length]
                                   };
            ComputedPoints = new DoublePoint[leftRefPoints.Length];

            //there will be nothing to be computed, avoid corelation init and return
            if (leftRefPoints.Length == 0)
                return;

            var leftPointsD = leftRefPoints.Select(item => item.ToPointD()).ToArray();
            var rightTransforms = rightRefEstimates.Select(item => item.ToDicTransformation(false)).ToArray();

            Transformation[] desiredTransforms;
            // The options live only for the constructor call; the correlator is built inside this
            // block.
            using (CorrelationOptions3D parameters =
                EvraRen.Utilities.DomainTools.SettingsLocator.Instance.GetSettings<ComputationSettings>().CorrelationParameters.
                    CorrelationOptions3D)
            {
                _correlator =
                    new SequenceCorrelator3D(leftRefFrame.Value.GetDicImage(),
                                          rightRefFrame.Value.GetDicImage(),
                                          leftPointsD,
                                          parameters,
                                          stereoCameraCalibration, _cancellationToken,
                                          rightTransforms);
            }

            // Assigned only past the early return, so it stays null when there are no points; an
            // entry stays null where the correlator reported no transformation for that point.
            ReferenceTransformations = new PerspectiveTransformMatrix?[leftRefPoints.Length];
            desiredTransforms = _correlator.ReferenceTransformations;
            for (int i = 0; i < leftRefPoints.Length; i++)
            {
                if (desiredTransforms[i] != null)
                    ReferenceTransformations[i] = new PerspectiveTransformMatrix(desiredTransforms[i]);
            }

            // Fills all outputs for the reference pair before any Correlate call, so the
            // right-image matches are already available here and to callers.
            ProcessResults(_correlator.ReferencePoints3D);

            if (_log.IsDebugEnabled)
            {
                _log.Debug("Created stereo correlator with following setup:");
                string fileName = CorrelationInputExporter.ExportPoints(leftPointsD);
                _log.Debug("Left correlated points:  " + fileName);
                // Row 1 holds the right-image positions just computed for the reference pair;
                // invalid points are written as the default PointD.
                string f = CorrelationInputExporter.ExportPoints(ComputedImagePoints[1].Select(p => p.ToNullablePointD().GetValueOrDefault()).ToList());
                _log.Debug("Right correlated points: " + f);
            }
        }

        public DoublePoint[][] ComputedImagePoints { get; private set; }
        public DoublePoint[] ComputedPoints { get; private set; }

        public PerspectiveTransformMatrix?[] ReferenceTransformations { get; private set; }

        public void Correlate(IList<CountedRef<CameraFrameData>> frames)
        {
            if (frames == null)
                throw new ArgumentNullException("frames");
            // Frame 0 is the left camera and frame 1 the right, the same order as the reference
            // frames.
            LegacyContract.Requires<ArgumentException>(frames.Count == 2);
            if (_correlator == null)
                return;

            using (CountedRef<CameraFrameData> rt1 = frames[0].Copy())
            using (CountedRef<CameraFrameData> rt2 = frames[1].Copy())
            {
                ComputedPoint[] results = _correlator.Compute(rt1.Value.GetDicImage(),
                                                              rt2.Value.GetDicImage(),
                                                              _cancellationToken);

                // Writes into the existing arrays, replacing the previous call's values.
                ProcessResults(results);
            }
        }

        public void CancelAsync()
        {
            _cancellationToken.RequestCancellation();
        }

        public void Dispose()
        {
            // The correlator is null only in the zero-points case; the frame copies always exist.
            if (_correlator != null) _correlator.Dispose();
            _cancellationToken.Dispose();
            _leftRefFrame.Dispose();
            _rightRefFrame.Dispose();
        }

        /// <summary>
        /// Copies each result into the three output arrays at the same index. A result whose
        /// Position is null resets all three entries to a default DoublePoint, so no stale value
        /// from an earlier call survives; for example, if result 1 of 3 has no position, index 1 is
        /// default in both image rows and in ComputedPoints. A result count different from the
        /// point count throws instead of writing partially.
        /// </summary>
        private void ProcessResults(ComputedPoint[] results)
        {
            if (results.Length != ComputedPoints.Length)
                throw new InvalidOperationException("results.Length != ComputedPoints.Length");
            for (int i = 0; i < results.Length; i++)
            {
                if (results[i].Position != null)
                {
                    ComputedImagePoints[0][i] = new DoublePoint(results[i].ImagePositions[0]);
                    ComputedImagePoints[1][i] = new DoublePoint(results[i].ImagePositions[1]);
                    ComputedPoints[i] = new DoublePoint(results[i].Position);
                }
                else
                {
                    ComputedImagePoints[0][i] = new DoublePoint();
                    ComputedImagePoints[1][i] = new DoublePoint();
                    ComputedPoints[i] = new DoublePoint();
                }
            }
        }
    }
}
