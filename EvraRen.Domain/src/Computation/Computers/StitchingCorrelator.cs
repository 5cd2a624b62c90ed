/*
 * Tracks a set of world-millimetre points across several cameras at once by wrapping a
 * ScenePointTracker. The constructor builds the tracker from correlation settings, the
 * world-to-pixel projections and the camera data. It then loads the reference images together with
 * the reference points. Each Correlate call feeds the next set of frames and turns every tracked
 * 3D point into a DoublePoint, or into DoublePoint.Invalid when the tracker returns none. With no
 * reference points, no tracker is created, so Correlate and Dispose skip it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CameraCalibration_NET;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Computers
{
    internal class StitchingCorrelator : ICorrelator
    {
        #region FIELDS AND PROPERTIES

        private readonly ScenePointTracker _correlator;
        /// <summary>
        /// One token for the object's whole lifetime; CancelAsync signals it, and Correlate passes
        /// it to every ComputeNext call.
        /// </summary>
        private readonly CancellationToken _cancellationToken = new CancellationToken();
        /// <summary>
        /// Keeps the reference frames referenced while the tracker may use their images; it stays
        /// null when there are no reference points.
        /// </summary>
        private readonly DisposableIList<CountedRef<CameraFrameData>> _refFrameData;

        #endregion

        #region CONSTRUCTORS & FINALIZERS

        public StitchingCorrelator(DoublePoint[] refPointsMm, IReadOnlyList<CountedRef<CameraFrameData>> refFrameData,
                                   Transformation[] projectionsToPx, CameraInfo[] cameras)
        {
            ComputedImagePoints = null;
            // Sized to the reference points, so readers get an array of the right length even
            // before the first Correlate or when no tracker exists.
            ComputedPoints = new DoublePoint[refPointsMm.Length];
            PointD3D[] refPointsMmD3D = refPointsMm.ToArrayOfPointD3D();

            if (refPointsMmD3D.Length == 0)
                return;

            _refFrameData = refFrameData.CopyOrNull().AsDisposableOrNull();

            DicImage[] refImages = refFrameData.Select(item => item.Value.GetDicImage()).ToArray();
            // The options object is disposed as soon as the tracker has been created and loaded.
            using (var options = SettingsLocator.Instance.GetSettings<ComputationSettings>().CorrelationParameters.CorrelationOptions2D)
            {
                var sceneMapper2D = new ScenePointMapper2D(projectionsToPx, cameras);
                var tracker = ScenePointTrackerFactory.CreateSceneTracker(options, sceneMapper2D);
                tracker.ResetReferenceData(refImages, refPointsMmD3D);
                _correlator = tracker;
            }
        }

        #endregion

        #region METHODS

        public DoublePoint[][] ComputedImagePoints { get; private set; }
        public DoublePoint[] ComputedPoints { get; private set; }

        public void Correlate(IList<CountedRef<CameraFrameData>> frames)
        {
            #region Arg checks

            LegacyContract.Requires<ArgumentNullException>(frames != null);

            #endregion

            // Without a tracker, Correlate returns at once and leaves ComputedPoints unchanged.
            if (_correlator == null)
                return;

            PointD3D?[] wsPoints;
            // The frame list is held in a disposable copy only while its images are passed to the
            // tracker.
            using (var framesListCopy = frames.CopyOrNull().AsDisposableOrNull())
            {
                DicImage[] corrImages = framesListCopy.Select(item => item.Value.GetDicImage()).ToArray();
                wsPoints = _correlator.ComputeNext(corrImages, _cancellationToken);
            }
            // Output order matches the reference point order, which StitchedMonoDataComputer
            // relies on when projecting points back per camera.
            ComputedPoints = wsPoints.Select(pt => pt.HasValue ? new DoublePoint(pt.Value) : DoublePoint.Invalid).ToArray();
        }

        public void CancelAsync()
        {
            _cancellationToken.RequestCancellation();
        }

        public void Dispose()
        {
            // Both the correlator and the reference frames stay null after the constructor's early
            // return, so each is checked before disposal.
            if (_correlator != null)
                _correlator.Dispose();

            if (_refFrameData != null)
                _refFrameData.Dispose();

            _cancellationToken.Dispose();
        }
        #endregion
    }
}
