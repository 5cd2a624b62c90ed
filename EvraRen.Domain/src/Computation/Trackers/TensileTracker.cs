/*
 * Tracks the gauge points of a tensile specimen across deformed camera frames using digital image
 * correlation. TensileTrackerBase owns one ScenePointTracker, which it builds once from the
 * reference frames and a gauge line divided into sections; every later frame set is passed to
 * ComputeNext. TensileTracker2D maps points through per-camera coordinate systems and returns the
 * tracked points directly. TensileTracker3D triangulates the probe endpoints from a stereo pair
 * and projects each tracked 3D point back into both images. Each subclass constructor calls
 * InitTracker; after that, Compute may be called repeatedly, CancelAsync may be called at any
 * time, and Dispose releases the tracker and the point mapper.
 */
using System;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Domain.TesterTypes;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Trackers
{
    abstract class TensileTrackerBase : IDisposable
    {
        private ScenePointTracker _tracker;
        /// <summary>
        /// One token is shared by every ComputeNext call of this instance, so CancelAsync affects
        /// whichever computation is running.
        /// </summary>
        private readonly CancellationToken _cancellationToken = new CancellationToken();

        public virtual void Dispose()
        {
            _cancellationToken.Dispose();
            _tracker.Dispose();
        }

        /// <summary>
        /// The line is described by its midpoint and unit direction, in millimetres. The divider
        /// count is reduced by two before it is passed on, so 5 dividers become 3; dividerCount
        /// must be at least 2.
        /// </summary>
        protected DividedLine CreateDividedLine(DoublePoint startPointMm, DoublePoint endPointMm, double sectionLength, int dividerCount)
        {
            var center = (startPointMm + endPointMm) * .5;
            var dir = (endPointMm - startPointMm).GetNormalized();
            return DividedLine.Create(center.ToPointD3D(), dir.ToPointD3D(), sectionLength, (uint)(dividerCount - 2));
        }

        protected void InitTracker(ScenePointMapper pointMapper, CountedRef<CameraFrameData>[] refFrameData, DividedLine dividedLine)
        {
            if (pointMapper == null) throw new ArgumentNullException("pointMapper");
            if (refFrameData == null) throw new ArgumentNullException("refFrameData");
            if (dividedLine == null) throw new ArgumentNullException("dividedLine");
            // Initialization can happen only once per instance, and each subclass constructor does
            // it exactly once.
            if (_tracker != null) throw new InvalidOperationException("Tracker is already initialized!");

            // Correlation settings are read once here, so later changes to ComputationSettings do
            // not affect an existing tracker.
            var sets = SettingsLocator.Instance.GetSettings<ComputationSettings>();

            var options = new TensileTrackingOptions();
            options.CorrelationOptions.SetCorrelationOption(sets.CorrelationParameters.SingleCameraCorrelationParameters);
            options.CorrelationOptions.SetIncrementalOptions(sets.CorrelationParameters.IncrementalCorrelationParameters);
            options.CorrelationOptions.CorrelationLossGuard_ = sets.CorrelationParameters.CorrelationLossGuard;
            options.TrackerParams = new TensileTrackerParams { RelativeRequiredSections = sets.CorrelationParameters.TensileTrackerParameters.RelativeRequiredSections };

            // The reference images keep the order of refFrameData, which must match the camera
            // order of the point mapper.
            _tracker = ScenePointTrackerFactory.CreateTensileTestingTracker(options, pointMapper, refFrameData.Select(item => item.Value.GetDicImage()).ToArray(), dividedLine);
        }

        protected PointD3D?[] DoCompute(System.Collections.Generic.IList<CountedRef<CameraFrameData>> defFrameData)
        {
            if (defFrameData == null) throw new ArgumentNullException("defFrameData");
            if (_tracker == null) throw new InvalidOperationException("Tracker has not been initialized!");
            
            // defFrameData must list the cameras in the same order as the reference frames. The
            // result holds one nullable 3D point per tracked point.
            return _tracker.ComputeNext(defFrameData.Select(item => item.Value.GetDicImage()).ToArray(), _cancellationToken);
        }

        public void CancelAsync()
        {
            _cancellationToken.RequestCancellation();
        }
    }

    class TensileTracker2D : TensileTrackerBase
    {
        private readonly CameraCalibration_NET.ScenePointMapper2D _pointMapper2D;

        public TensileTracker2D(CountedRef<CoordinateSystem2D>[] coordinateSystems, CountedRef<CameraFrameData>[] refFrameData,
            ReferenceChainProbe chainProbe)
        {
            if (coordinateSystems == null) throw new ArgumentNullException("coordinateSystems");
            if (chainProbe == null) throw new ArgumentNullException("chainProbe");
            // Each coordinate system is paired by index with one reference frame.
            if (coordinateSystems.Length != refFrameData.Length) throw new ArgumentException("Lengths of coordinateSystems and refFrameData must match!");

            // The mapper is given the inverse of each coordinate system's transform, in camera
            // order.
            var trans = coordinateSystems.Select(item => item.Value.PcsComputer.TransformMatrix.Invert()).ToArray();
            var cameras = coordinateSystems.Select(item => item.Value.CameraInfo).ToArray();
            _pointMapper2D = new CameraCalibration_NET.ScenePointMapper2D(trans, cameras);

            //init here
            var cs = coordinateSystems[0].Value;
            // Only the first coordinate system is used to convert the probe endpoints from pixels
            // to millimetres.
            var startPointMm = cs.ConvertPxToMm(chainProbe.Line.StartPoint);
            var endPointMm = cs.ConvertPxToMm(chainProbe.Line.EndPoint);

            // The section length is OriginalGaugeLength / GaugeSpan; for example, 50 / 5 gives 10.
            var dividedLine = CreateDividedLine(startPointMm, endPointMm, chainProbe.OriginalGaugeLength / chainProbe.GaugeSpan, chainProbe.Dividers.Length);
            InitTracker(_pointMapper2D, refFrameData, dividedLine);
        }

        public DoublePoint[] Compute(System.Collections.Generic.IList<CountedRef<CameraFrameData>> defFrameData)
        {
            return DoCompute(defFrameData).Select(item => new DoublePoint(item)).ToArray();
        }

        public override void Dispose()
        {
            // The base releases the tracker before the point mapper it was built with is disposed.
            base.Dispose();
            _pointMapper2D.Dispose();
        }
    }

    class TensileTracker3D : TensileTrackerBase
    {
        private readonly CameraCalibration_NET.ScenePointMapper3D _pointMapper3D;

        public TensileTracker3D(CameraCalibration_NET.StereoCalibrationInfo stereoCalibration, CountedRef<CameraFrameData>[] refFrameData,
            ReferenceChainProbe leftChainProbe, ReferenceChainProbe rightChainProbe)
        {
            if (stereoCalibration == null) throw new ArgumentNullException("stereoCalibration");
            if (leftChainProbe == null) throw new ArgumentNullException("leftChainProbe");
            if (rightChainProbe == null) throw new ArgumentNullException("rightChainProbe");

            _pointMapper3D = new CameraCalibration_NET.ScenePointMapper3D(stereoCalibration);

            //init here
            var startP = _pointMapper3D.ReconstructPoint(new PointD?[]{leftChainProbe.Line.StartPoint.ToNullablePointD(), rightChainProbe.Line.StartPoint.ToNullablePointD()});
            var startPointMm = new DoublePoint(startP);
            var endP = _pointMapper3D.ReconstructPoint(new PointD?[] { leftChainProbe.Line.EndPoint.ToNullablePointD(), rightChainProbe.Line.EndPoint.ToNullablePointD() });
            var endPointMm = new DoublePoint(endP);

            // Only the left probe supplies the gauge length and the divider count; the right probe
            // contributes only its endpoints.
            var dividedLine = CreateDividedLine(startPointMm, endPointMm, leftChainProbe.OriginalGaugeLength / leftChainProbe.GaugeSpan, leftChainProbe.Dividers.Length);
            InitTracker(_pointMapper3D, refFrameData, dividedLine);
        }

        public void Compute(System.Collections.Generic.IList<CountedRef<CameraFrameData>> defFrameData, out DoublePoint[] leftImagePtsPx, out DoublePoint[] rightImagePtsPx)
        {
            var pts = DoCompute(defFrameData);
            // Camera 0 is the left image and camera 1 the right. A point with no value becomes
            // DoublePoint.Invalid, so both arrays keep the length and order of the tracked points.
            leftImagePtsPx = pts.Select(item => item.HasValue ? new DoublePoint(_pointMapper3D.ProjectPoint(item.Value, 0)) : DoublePoint.Invalid).ToArray();
            rightImagePtsPx = pts.Select(item => item.HasValue ? new DoublePoint(_pointMapper3D.ProjectPoint(item.Value, 1)) : DoublePoint.Invalid).ToArray();
        }

        public override void Dispose()
        {
            base.Dispose();
            _pointMapper3D.Dispose();
        }
    }
}
