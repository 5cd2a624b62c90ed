/*
 * Tracks one scene seen by several cameras by working in shared world millimetre coordinates. The
 * constructor lifts each camera's reference points into millimetres, averaging over the cameras
 * that see a point. It hands those points to a StitchingCorrelator and builds one TensileTracker2D
 * per chain probe. Each Compute call correlates the deformed frames and projects the resulting
 * world points back into every camera's pixels as fresh ImageTrackedData. It then adds the tensile
 * chain points and averages everything back into millimetres for the base SceneDataComputer.
 * Reference data, coordinate systems, frames and resolutions are all indexed by the same camera
 * number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CameraCalibration_NET;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Trackers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Misc;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Computers
{
    internal class StitchedMonoDataComputer : SceneDataComputer, ISceneDataComputer
    {
        #region FIELDS AND PROPERTIES

        /// <summary>
        /// One entry per camera; entries are replaced, not updated, each time world points are
        /// projected back into pixels.
        /// </summary>
        private readonly ImageTrackedData[] _computedImageData;
        /// <summary>
        /// Entry i converts between camera i's pixels and world millimetres; the list is released
        /// in Dispose.
        /// </summary>
        private readonly DisposableIList<CountedRef<CoordinateSystem2D>> _coordinateSystems;
        /// <summary>
        /// Width and height of each reference frame, used to reject pixel points that fall outside
        /// the image.
        /// </summary>
        private readonly Size[] _frameResolutions;
        /// <summary>
        /// Per-camera reference data, used as the template whenever a camera's ImageTrackedData is
        /// rebuilt.
        /// </summary>
        private readonly ReferenceTrackedData[] _referenceInfos;
        private readonly StitchingCorrelator _stitchingCorrelator;
        /// <summary>
        /// One tracker per chain probe of the first camera's reference data; their Compute results
        /// are treated as millimetres and converted to each camera's pixels.
        /// </summary>
        private readonly TensileTracker2D[] _tensileTrackersPx;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// refInfos, coordinateSystems and refFrames are indexed together per camera, so they need
        /// the same length; refInfos[0] supplies the base reference and the chain probes.
        /// </summary>
        public StitchedMonoDataComputer(ReferenceTrackedData[] refInfos,
                                        CountedRef<CoordinateSystem2D>[] coordinateSystems,
                                        IReadOnlyList<CountedRef<CameraFrameData>> refFrames,
                                        MeasuredData measuredData,
                                        IPointFilter pointFilter,
                                        IMeasurementCalibration measurementCalibration)
            : base(refInfos[0], pointFilter, measurementCalibration)
        {
            #region Argument checks

            if (coordinateSystems == null)
                throw new ArgumentNullException("coordinateSystems");
            if (refFrames == null)
                throw new ArgumentNullException("refFrames");
            if (measuredData == null)
                throw new ArgumentNullException("measuredData");

            #endregion

            _referenceInfos = refInfos;
            _coordinateSystems = coordinateSystems.Copy().AsDisposable();
            _frameResolutions = refFrames.Select(item => new Size(item.Value.Width, item.Value.Height)).ToArray();
            // Slots start empty; ComputeImageDataFromWorldPoints fills every slot before any is
            // read.
            _computedImageData = new ImageTrackedData[refFrames.Count];

            // Each reference point becomes one world point averaged over the cameras where it lies
            // inside the frame; seen at (10,5) mm by camera 0 and (12,5) mm by camera 1, it
            // becomes (11,5).
            var refPointsMm =
                GetWorldPointsFromImagePoints(
                    refInfos.Select(item => item.GetCorrelablePoints()).ToArray(),
                    coordinateSystems.GetValues(),
                    _frameResolutions);

            // The inverted PcsComputer transform matrices serve as the world-to-pixel projections
            // the correlator needs.
            _stitchingCorrelator =
                new StitchingCorrelator(refPointsMm, refFrames,
                                        coordinateSystems.Select(item => item.Value.PcsComputer.TransformMatrix.Invert()).ToArray(),
                                        coordinateSystems.Select(cs => cs.Value.CameraInfo).ToArray());
            _tensileTrackersPx =
                refInfos[0].GetChainProbes()
                           .Select(
                               item =>
                               new TensileTracker2D(coordinateSystems, refFrames.ToArray(), item)).ToArray();
            // Projecting the averaged world points back gives every camera the same set of
            // correlable points, including points it did not see inside its own frame.
            ComputeImageDataFromWorldPoints(refPointsMm);
            // At start each camera gets the divider points of its own chain probes; after Compute
            // all cameras share the trackers' points instead.
            for (int i = 0; i < refInfos.Length; i++)
            {
                var imageData = _computedImageData[i];
                var chainPoints = refInfos[i].GetChainProbes().SelectMany(item => item.Dividers).ToArray();
                imageData.UpdateTensileTrackedPoints(chainPoints);
            }

            // true marks the initial state as a finished batch; the millimetre points include both
            // the correlable and the tensile points of every camera.
            ReinitializeSceneData(GetPointsMmFromImageData(), measuredData.ComputationTimestampSeconds, true);
            InitializePostCorrelationComputer(measuredData, false, coordinateSystems[0].Value);
            UpdateComputedPostCorrelationData(_computedImageData);
            UpdateStressValues(measuredData);
        }
        
        #endregion

        #region METHODS

        /// <summary>
        /// A new snapshot object is built on each read from the current per-camera data and the
        /// base scene data.
        /// </summary>
        public SceneComputedData SceneComputedData
        {
            get { return new SceneComputedData(_computedImageData, ComputedSceneData); }
        }

        /// <summary>
        /// Averages all points of every camera, correlable and tensile alike, back into world
        /// millimetres using the same in-frame rule as the reference points.
        /// </summary>
        private DoublePoint[] GetPointsMmFromImageData()
        {
            return GetWorldPointsFromImagePoints(
                _computedImageData.Select(item => item.GetAllPoints(false)).ToArray(),
                _coordinateSystems.GetValues(),
                _frameResolutions);
        }

        /// <summary>
        /// A single missing frame invalidates the whole scene rather than computing from only some
        /// of the cameras.
        /// </summary>
        public void Compute(IList<CountedRef<CameraFrameData>> defFrames, MeasuredData measuredData, bool batchFinished)
        {
            #region Argument checks

            if (defFrames == null)
                throw new ArgumentNullException("defFrames");

            #endregion

            if (defFrames.Any(item => item == null))
            {
                InvalidateSceneData();
                return;
            }

            _stitchingCorrelator.Correlate(defFrames);
            // Must run before the tensile update below, because it replaces every ImageTrackedData
            // object and would discard tensile points set earlier.
            ComputeImageDataFromWorldPoints(_stitchingCorrelator.ComputedPoints);
            // Results of all trackers are concatenated, and every camera receives the full list
            // converted into its own pixels.
            var chainPointsMm =
                _tensileTrackersPx.SelectMany(item => item.Compute(defFrames)).ToArray();
            for (int i = 0; i < _computedImageData.Length; i++)
            {
                var imageData = _computedImageData[i];
                var chainPoints = _coordinateSystems[i].Value.ConvertMmToPx(chainPointsMm);
                imageData.UpdateTensileTrackedPoints(chainPoints);
            }

            ReinitializeSceneData(GetPointsMmFromImageData(),
                                  measuredData.ComputationTimestampSeconds,
                                  batchFinished);
            RecomputePostCorrelationData(measuredData);
            UpdateComputedPostCorrelationData(_computedImageData);
            UpdateStressValues(measuredData);
        }

        /// <summary>
        /// Only signals cancellation to the correlator and to every tensile tracker; it does not
        /// wait for them to stop.
        /// </summary>
        public void CancelAsync()
        {
            _stitchingCorrelator.CancelAsync();
            _tensileTrackersPx.ForEach(item => item.CancelAsync());
        }

        /// <summary>
        /// Declared with new, so it runs when called through this type but not through a
        /// SceneDataComputer reference; it releases the coordinate systems, the correlator and the
        /// trackers.
        /// </summary>
        public new void Dispose()
        {
            _coordinateSystems.Dispose();
            _stitchingCorrelator.Dispose();
            _tensileTrackersPx.ForEach(item => item.Dispose());
        }

        /// <summary>
        /// Each camera gets a fresh ImageTrackedData of category Normal built from its reference
        /// data, holding the world points converted into that camera's pixels in the same order.
        /// </summary>
        private void ComputeImageDataFromWorldPoints(DoublePoint[] worldPoints)
        {
            for (int i = 0; i < _computedImageData.Length; i++)
            {
                var imagePoints = _coordinateSystems[i].Value.ConvertMmToPx(worldPoints);
                _computedImageData[i] = new ImageTrackedData(_referenceInfos[i], DeformedPrimitiveCategory.Normal);
                _computedImageData[i].UpdateCorrelablePoints(imagePoints);
            }
        }

        #endregion

        #region STATIC METHODS

        /// <summary>
        /// ImagePoints[camera, trackerPoint].
        /// </summary>
        public static DoublePoint[] GetWorldPointsFromImagePoints(DoublePoint[][] imagePoints,
                                                                  IReadOnlyList<IPxToMmPointConverter> pointConverters,
                                                                  Size[] frameResolutions)
        {
            #region Args checks

            if (imagePoints == null)
                throw new ArgumentNullException("imagePoints");
            if (pointConverters == null)
                throw new ArgumentNullException("pointConverters");
            if (frameResolutions == null)
                throw new ArgumentNullException("frameResolutions");
            if (imagePoints.Length != pointConverters.Count)
                throw new ArgumentException("Lengths of imagePoints and pointConverters must match!");
            if (imagePoints.Length != frameResolutions.Length)
                throw new ArgumentException("Lengths of imagePoints and frameResolutions must match!");

            // Every camera must report the same points in the same order, because index pointId
            // identifies one physical point across all cameras.
            if (imagePoints.Any(item => item.Length != imagePoints[0].Length))
                throw new ArgumentException("Lengths of imagePoints must match!");

            #endregion

            int cameraCount = imagePoints.Length;
            int pointCount = imagePoints[0].Length;

            // The data is transposed from camera-major to point-major so that each point's
            // readings from all cameras can be combined.
            var perPointValidities = new bool[pointCount][];
            var perPointMmCoords = new DoublePoint[pointCount][];

            for (int i = 0; i < pointCount; i++)
            {
                perPointValidities[i] = new bool[cameraCount];
                perPointMmCoords[i] = new DoublePoint[cameraCount];
            }

            for (int cameraId = 0; cameraId < cameraCount; cameraId++)
            {
                var cameraImagePoints = imagePoints[cameraId];
                var cs = pointConverters[cameraId];
                var resolution = frameResolutions[cameraId];

                // A reading counts only if it is valid and lies in [0, Width) by [0, Height); x =
                // 640 in a 640-pixel-wide frame is rejected.
                var validities =
                    cameraImagePoints.Select(
                        item =>
                        item.IsValid && item.X >= 0 && item.X < resolution.Width && item.Y >= 0 && item.Y < resolution.Height)
                                     .ToArray();
                var mmPoints = cs.ConvertPxToMm(cameraImagePoints);

                for (int pointId = 0; pointId < pointCount; pointId++)
                {
                    perPointValidities[pointId][cameraId] = validities[pointId];
                    perPointMmCoords[pointId][cameraId] = mmPoints[pointId];
                }
            }

            var result = new DoublePoint[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                var validities = perPointValidities[i];
                var mmPoints = perPointMmCoords[i];
                // When no camera sees the point inside its image, this falls back to averaging
                // every converted point that is valid, ignoring the frame bounds.
                if (validities.Any(item => item))
                    result[i] = mmPoints.Where((pt, id) => validities[id]).Average();
                else
                    result[i] = mmPoints.Where(pt => pt.IsValid).Average(); //Any point from the given cameras
            }
            return result;
        }

        #endregion
    }
}
