/*
 * Maintains a user-placed coordinate system seen by a calibrated stereo camera pair: an origin and
 * two axis lines marked in the left and right images, their triangulated 3D positions, and the
 * inverse view matrix that Convert applies to map 3D points into that system. Point edits from
 * Set2DPoints go through Recompute3DPoints, which runs a StereoCorrelator on the stored reference
 * frames, writes results back via UpdatePointsFromCorrelator and then rebuilds the matrix in
 * ActivateCoordinateSystem. The matrix can instead come from custom point correspondences
 * (DefineByPoints) or from a detected calibration grid. CorrelatePointsInTime tracks the points
 * across new frame pairs with a kept correlator and returns a new instance for each step. State is
 * persisted with DataContract serialization, whose callbacks rebuild the members that
 * deserialization leaves unset.
 */
using System;
using System.Drawing;
using System.Linq;
using CameraCalibration_NET;
using EvraRen.Domain.CameraCalibration;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using SharedCvTypes;
using EvraRen.Domain.TstReport;
using EvraRen.Utilities;
using EvraRen.Domain.Cameras;
using System.Runtime.Serialization;

namespace EvraRen.Domain.Computation
{
    [DataContract]
    public class CoordinateSystem3D : IDisposable
    {
        /// <summary>
        /// Each flag selects one keypoint, and the bit order matches the five-slot arrays used
        /// throughout: origin, X start, X end, Y start, Y end. All (0x1F) sets all five bits.
        /// </summary>
        [Flags]
        private enum PointTypes
        {
            None = 0x00,
            Origin = 0x01,
            XAxisStart = 0x02,
            XAxisEnd = 0x04,
            YAxisStart = 0x08,
            YAxisEnd = 0x10,
            All = 0x1F,
        }

        public event TypeSafePropertyChangedEventHandler<CoordSystem3DPropertyName> PropertyChanged;

        /// <summary>
        /// Set through SetAoi or SetStereoCameraCalibration; recomputation and detection return
        /// without effect while it is null.
        /// </summary>
        private StereoCalibrationInfo _stereoCameraCalibration;

        /// <summary>
        /// Kept between CorrelatePointsInTime calls so that later frames correlate against the
        /// state of the initial call; released by RemoveStereoCorrelatorIfAny.
        /// </summary>
        private StereoCorrelator _stereoCorrelator;

        /// <summary>
        /// Image position of the current AOI's top-left corner; SetAoi shifts the keypoints by the
        /// difference between this and the new corner.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "LeftAoiTopLeft")]
        private Point _leftAoiTopLeft;

        [DataMember(EmitDefaultValue = false, Name = "RightAoiTopLeft")]
        private Point _rightAoiTopLeft;

        [DataMember(EmitDefaultValue = false, Name = "IsEnabled")]
        private bool _isEnabled;

        [DataMember(EmitDefaultValue = false, Name = "IsShown")]
        private bool _isShown;

        [DataMember(EmitDefaultValue = false, Name = "IsMotionRemovalActive")]
        private bool _isMotionRemovalActive;

        [DataMember(EmitDefaultValue = false, Name = "IsFixed")]
        private bool _isFixed;

        /// <summary>
        /// Hold the reference frames used for recomputation and grid detection; callers take
        /// disposable local copies.
        /// </summary>
        private ThreadSafeFrameProvider _leftFrameProvider = new ThreadSafeFrameProvider();
        private ThreadSafeFrameProvider _rightFrameProvider = new ThreadSafeFrameProvider();

        /// <summary>
        /// Cached correlator transformations per keypoint, indexed like PointTypes; used as initial
        /// estimates when left-image points are edited. Reset to all-null by InvalidateXforms
        /// whenever a reference frame changes.
        /// </summary>
        private PerspectiveTransformMatrix?[] _xforms = new PerspectiveTransformMatrix?[5];
        private object _xformLock = new object();

        /// <summary>
        /// Inverse of the active view matrix, applied by Convert; defaults to the plain Y-up world
        /// space until a coordinate system or custom points replace it.
        /// </summary>
        private RT _viewMatrixInv = ViewMatrixEstimation.CreateViewMatrixForYUpWorldSpace().Invert();

        public CoordinateSystem3D()
        {
            // Default layout: origin (100,500), X axis end (500,500), Y axis end (100,100), so the
            // Y axis points up the image.
            ReinitializePositions(400, 100, 500);
            IsDefault = true;
        }

        /// <summary>
        /// Copies only the anchoring flags; the keypoints and 3D points are filled in afterwards by
        /// UpdatePointsFromCorrelator in CorrelatePointsInTime.
        /// </summary>
        private CoordinateSystem3D(CoordinateSystem3D src)
        {
            Keypoints = new CoordinateSystem3DKeypoints
            {
                XAxisAnchored = src.Keypoints.XAxisAnchored,
                YAxisAnchored = src.Keypoints.YAxisAnchored,
            };
        }

        /// <summary>
        /// Both cameras get the same image positions, with both axes anchored at the origin, and
        /// the 3D values are reset so the system stays invalid until recomputed.
        /// </summary>
        private void ReinitializePositions(double size, double xPosition, double yPosition)
        {
            var startPt = new DoublePoint(xPosition, yPosition);
            var xAxis = new DoublePoint(xPosition + size, yPosition);
            // Subtracting size moves the Y axis end upward in image coordinates, where Y grows
            // downward.
            var yAxis = new DoublePoint(xPosition, yPosition - size);

            Keypoints = new CoordinateSystem3DKeypoints();
            Keypoints.XAxisAnchored = Keypoints.YAxisAnchored = true;
            Keypoints.Left = new DoubleCoordinateSystem(
                startPt, new DoubleLine(startPt, xAxis), new DoubleLine(startPt, yAxis));
            Keypoints.Right = new DoubleCoordinateSystem(
                startPt, new DoubleLine(startPt, xAxis), new DoubleLine(startPt, yAxis));

            Origin3D = new DoublePoint();
            XAxis3D = YAxis3D = new DoubleLine();
        }

        /// <summary>
        /// DataContract deserialization does not run constructors or field initializers, so the
        /// default inverse view matrix is set before member values are read.
        /// </summary>
        [OnDeserializing]
        private void OnValuesDeserializing(StreamingContext context)
        {
            _viewMatrixInv = ViewMatrixEstimation.CreateViewMatrixForYUpWorldSpace().Invert();
        }

        /// <summary>
        /// Activation runs first, using only the deserialized 3D points and the matrix set in
        /// OnValuesDeserializing; missing keypoints fall back to the default layout.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (IsEnabled)
                ActivateCoordinateSystem();

            if (Keypoints == null)
            {
                ReinitializePositions(400, 100, 500);
                IsDefault = true;
            }

            // These members are not serialized and their initializers did not run, so they are
            // created here.
            _leftFrameProvider = new ThreadSafeFrameProvider();
            _rightFrameProvider = new ThreadSafeFrameProvider();
            _xforms = new PerspectiveTransformMatrix?[5];
            _xformLock = new object();
        }

        /// <summary>
        /// True only after the fixed default layout is applied; RescaleToFrameAndReset clears it,
        /// and it is not serialized.
        /// </summary>
        public bool IsDefault { get; private set; }
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                if (this._isEnabled == value)
                    return;
                this._isEnabled = value;
                // Enabling also shows the system, but writes the field directly, so no IsShown
                // event is raised.
                if (value)
                    this._isShown = true;
                this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.IsEnabled);
            }
        }
        public bool IsShown
        {
            get
            {
                return this._isShown;
            }
            set
            {
                if (this._isShown == value)
                    return;
                this._isShown = value;
                this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.IsShown);
            }
        }
        public bool IsMotionRemovalActive
        {
            get
            {
                // Reads false while disabled even if the stored flag is set, while the setter
                // compares against the stored flag only.
                return IsEnabled && this._isMotionRemovalActive;
            }
            set
            {
                if (this._isMotionRemovalActive == value)
                    return;
                this._isMotionRemovalActive = value;
                this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.IsMotionRemovalActive);
            }
        }


        public bool IsFixed
        {
            get
            {
                return this._isFixed;
            }
            set
            {
                if (this._isFixed == value)
                    return;
                this._isFixed = value;
                this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.IsFixed);
            }
        }
        /// <summary>
        /// Set only by ActivateCoordinateSystem on its non-custom path, so a system defined by
        /// custom points never reports active.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// All three 3D values must be valid; ActivateCoordinateSystem refuses to build a matrix
        /// otherwise, and Convert throws while enabled.
        /// </summary>
        private bool IsValid
        {
            get { return Origin3D.IsValid && XAxis3D.IsValid && YAxis3D.IsValid; }
        }

        [DataMember]
        public CoordinateSystem3DKeypoints Keypoints { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public DoublePoint Origin3D { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public DoubleLine XAxis3D { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public DoubleLine YAxis3D { get; private set; }
        public DoubleLine XAxis3DConverted { get; private set; }
        public DoubleLine YAxis3DConverted { get; private set; }

        public bool AoiOffsetApplied
        {
            // Point.IsEmpty is true only for (0,0), so any non-zero AOI corner counts as an
            // applied offset.
            get { return !_leftAoiTopLeft.IsEmpty || !_rightAoiTopLeft.IsEmpty; }
        }

        [DataMember]
        public int CsvCoordinateFileId { get; set; }



        public bool IsDefinedByCustomPoints
        {
            get { return CustomPoints != null; }
        }

        [DataMember]
        public CoordinateSystem3DCustomPoints CustomPoints { get; private set; }

        /// <summary>
        /// Projection of the custom world origin into each camera image, or DoublePoint.Invalid
        /// when projection fails or no custom points exist.
        /// </summary>
        public DoublePoint CustomOriginLeft { get; private set; }

        public DoublePoint CustomOriginRight { get; private set; }

        /// <summary>
        /// A disabled system never restricts the AOIs; otherwise the check uses whichever point set
        /// defines the system.
        /// </summary>
        internal bool ArePointsInAois(Rectangle leftAoi, Rectangle rightAoi)
        {
            if (!IsEnabled)
                return true;

            if (!IsDefinedByCustomPoints)
                return Keypoints.ArePointsInAois(leftAoi, rightAoi);

            return CustomPoints.ArePointsInAois(leftAoi, rightAoi);
        }

        internal void SetAoi(Point leftTopLeft, Point rightTopLeft, StereoCalibrationInfo aoiCalibration)
        {
            // Old corner minus new corner converts points to the new AOI: moving from (0,0) to
            // (100,50) gives offset (-100,-50).
            var leftOffsetPt = new DoublePoint(_leftAoiTopLeft.X - leftTopLeft.X, _leftAoiTopLeft.Y - leftTopLeft.Y);
            var rightOffsetPt = new DoublePoint(_rightAoiTopLeft.X - rightTopLeft.X, _rightAoiTopLeft.Y - rightTopLeft.Y);

            Keypoints.ApplyOffset(leftOffsetPt, rightOffsetPt);

            _leftAoiTopLeft = leftTopLeft;
            _rightAoiTopLeft = rightTopLeft;
            _stereoCameraCalibration = aoiCalibration;

            // A disabled system discards the shifted points and returns to the default layout.
            if (!IsEnabled)
            {
                ReinitializePositions(400, 100, 500);
                IsDefault = true;
            }

            this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.AOI);
        }

        internal void SetLeftReferenceFrame(CountedRef<CameraFrameData> frame)
        {
            _leftFrameProvider.SetFrame(frame);
            // The other camera's frame is dropped when its resolution no longer matches, so the
            // two frames stay comparable.
            _rightFrameProvider.ClearFrameOnResolutionMismatch(frame);
            // Cached transformations belong to the old frame pair and would mislead the next
            // correlation.
            InvalidateXforms();
        }

        internal void SetRightReferenceFrame(CountedRef<CameraFrameData> frame)
        {
            _rightFrameProvider.SetFrame(frame);
            _leftFrameProvider.ClearFrameOnResolutionMismatch(frame);
            InvalidateXforms();
        }

        internal void SetStereoCameraCalibration(StereoCalibrationInfo calibration)
        {
            if (_stereoCameraCalibration == calibration)
                return;

            // isReinitialized is true when no calibration was set before; in that case the custom
            // matrix is rebuilt but the 3D points are not recomputed.
            bool isReinitialized = _stereoCameraCalibration == null;
            _stereoCameraCalibration = calibration;

            ApplyCustomPointsIfAny();
            // A calibration change invalidates all triangulated points, so every keypoint is
            // correlated again using the right-image positions as estimates.
            if (!isReinitialized)
                Recompute3DPoints(PointTypes.All, true);
        }

        internal void InvalidateXforms()
        {
            lock (_xformLock)
                _xforms = new PerspectiveTransformMatrix?[5];
        }

        /// <summary>
        /// The three point arrays are passed to CoordinateSystem3DCustomPoints as given; a
        /// calibration must already be set, because ApplyCustomPointsIfAny reads its first camera.
        /// </summary>
        internal void DefineByPoints(
            string[] names, DoublePoint[] pointsMm,
            DoublePoint[] leftPointsPx, DoublePoint[] rightPointsPx)
        {
            CustomPoints = new CoordinateSystem3DCustomPoints(
                names, pointsMm, leftPointsPx, rightPointsPx);

            // Deactivation resets the inverse view matrix, so it must come before
            // ApplyCustomPointsIfAny or the computed matrix would be overwritten.
            DeactivateCoordinateSystem();
            ApplyCustomPointsIfAny();

            bool isEnabledBefore = IsEnabled;
            IsEnabled = true;
            IsMotionRemovalActive = false;
            IsShown = true;
            // When already enabled, the IsEnabled setter returns early without an event, so one is
            // raised here and listeners always see the change.
            if (isEnabledBefore)
                this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.IsEnabled);
        }

        internal void ClearCustomPoints()
        {
            CustomPoints = null;
            CustomOriginLeft = DoublePoint.Invalid;
            CustomOriginRight = DoublePoint.Invalid;
            DeactivateCoordinateSystem();

            // Only when enabled is the matrix rebuilt from the triangulated keypoints; otherwise
            // it stays at the default from DeactivateCoordinateSystem.
            if (IsEnabled)
            {
                ActivateCoordinateSystem();
                this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.IsEnabled);
            }
        }

        /// <summary>
        /// Derives the view matrix from the world-to-left-image correspondences with the left
        /// camera only, stores its inverse for Convert, and projects the world origin into both
        /// images for display.
        /// </summary>
        private void ApplyCustomPointsIfAny()
        {
            if (CustomPoints == null)
                return;

            var computedRT =
                ViewMatrixEstimation.ComputeViewMatrixFromPointCorrespondences(
                    CustomPoints.PointsMm.ToArrayOfPointD3D(),
                    CustomPoints.LeftPointsPx.ToArrayOfPointD(),
                    _stereoCameraCalibration.Cameras[0]);
            _viewMatrixInv = computedRT.Invert();

            using (var mapper = new ScenePointMapper3D(_stereoCameraCalibration))
            {
                // Maps world origin (0,0,0) through the computed view transform to obtain its
                // camera-space position before projection.
                var origin3FPt = computedRT.GetTransformationMatrix().MapPoint(new Point3F(0, 0, 0));
                var origin3DPt = new PointD3D(origin3FPt.X, origin3FPt.Y, origin3FPt.Z);
                // Camera index 0 is the left camera and 1 the right; a projection without a value
                // marks that origin invalid.
                var leftProj = mapper.ProjectPoint(origin3DPt, 0);
                CustomOriginLeft = leftProj.HasValue ?
                    new DoublePoint(leftProj.Value) : DoublePoint.Invalid;
                var rightProj = mapper.ProjectPoint(origin3DPt, 1);
                CustomOriginRight = rightProj.HasValue ?
                    new DoublePoint(rightProj.Value) : DoublePoint.Invalid;
            }
        }

        /// <summary>
        /// Places the default layout relative to the frame's smaller side and its bottom edge, then
        /// notifies listeners that the point coordinates changed.
        /// </summary>
        public void RescaleToFrameAndReset(int frameWidth, int frameHeight)
        {
            int minDim = Math.Min(frameWidth, frameHeight);
            const int divCoeffSize = 3;
            // Integer division happens before the conversion to double: for 1920x1080, minDim 1080
            // gives size 360 and xPosition 90.
            double size = minDim / divCoeffSize;
            const int divCoeffPos = 12;
            double xPosition = minDim / divCoeffPos;
            // Continuing the example, yPosition is 1080 - 90 = 990, so the origin sits at (90,990)
            // and the Y axis end at (90,630).
            double yPosition = (double)frameHeight - xPosition;

            ReinitializePositions(size, xPosition, yPosition);
            IsDefault = false;
            this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.PointCoordinates);
        }

        /// <summary>
        /// Only the keypoints that differ from the stored ones for the edited camera are
        /// recomputed; moving just the left X axis end gives mask XAxisEnd.
        /// </summary>
        public void Set2DPoints(
                bool cameraIsLeft, DoublePoint origin, DoubleLine xAxis, DoubleLine yAxis,
                bool xAxisAnchored, bool yAxisAnchored)
        {
            var oldCs = cameraIsLeft ? Keypoints.Left : Keypoints.Right;
            PointTypes recomputeMask = PointTypes.None;
            if (!oldCs.Origin.Equals(origin))
                recomputeMask |= PointTypes.Origin;
            if (!oldCs.XAxis.StartPoint.Equals(xAxis.StartPoint))
                recomputeMask |= PointTypes.XAxisStart;
            if (!oldCs.XAxis.EndPoint.Equals(xAxis.EndPoint))
                recomputeMask |= PointTypes.XAxisEnd;
            if (!oldCs.YAxis.StartPoint.Equals(yAxis.StartPoint))
                recomputeMask |= PointTypes.YAxisStart;
            if (!oldCs.YAxis.EndPoint.Equals(yAxis.EndPoint))
                recomputeMask |= PointTypes.YAxisEnd;

            var newCs = new DoubleCoordinateSystem(origin, xAxis, yAxis);
            if (cameraIsLeft)
                Keypoints.Left = newCs;
            else
                Keypoints.Right = newCs;

            Keypoints.XAxisAnchored = xAxisAnchored;
            Keypoints.YAxisAnchored = yAxisAnchored;

            // After an edit in the right image, left-to-right translations built from the new
            // positions seed the correlation; after a left edit the cached transformations are
            // used.
            Recompute3DPoints(recomputeMask, !cameraIsLeft);
        }

        /// <summary>
        /// Correlates the selected left-image keypoints into the right image, triangulates them,
        /// stores the results and reactivates the system; without both frames and a calibration it
        /// returns silently, with no activation and no event.
        /// </summary>
        private void Recompute3DPoints(PointTypes computedPts, bool useRightPointsAsEstimates)
        {
            using (var leftFrame = _leftFrameProvider.GetLocalFrameCopy())
            using (var rightFrame = _rightFrameProvider.GetLocalFrameCopy())
            {
                if (leftFrame == null || rightFrame == null || _stereoCameraCalibration == null)
                    return;

                // Keypoints outside the mask, and anchored axis starts, come back as new
                // DoublePoint() entries and are dropped by the IsValid filters below.
                var allPts = RetrieveLeftPoints(computedPts);

                PerspectiveTransformMatrix?[] initialEstimate;
                lock (_xformLock)
                {
                    // The cache is read under the lock because UpdatePointsFromCorrelator writes
                    // it while holding the same lock.
                    initialEstimate = useRightPointsAsEstimates ? RetrieveRightEstimates() : _xforms;
                }

                // Points and estimates are filtered with the same index predicate so each estimate
                // stays paired with its point.
                var srcPts = allPts.Where((item, i) => allPts[i].IsValid).ToArray();
                var estimatedTransformations = initialEstimate.Where((item, i) => allPts[i].IsValid).ToArray();
                using (var corr = new StereoCorrelator(
                    srcPts, estimatedTransformations, leftFrame, rightFrame, _stereoCameraCalibration))
                {
                    // Passing true stores the correlator's reference transformations as estimates
                    // for later left-image edits.
                    UpdatePointsFromCorrelator(corr, computedPts, true);
                }
            }
            // Activation runs after the frame copies are released; it rebuilds the matrix only if
            // all three 3D values came back valid.
            ActivateCoordinateSystem();
            this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.PointCoordinates);
        }

        /// <summary>
        /// Returns a new instance, owned by the caller, holding the points tracked into the given
        /// frame pair; the first call must pass initialCorrelation true, because later calls reuse
        /// the correlator it creates.
        /// </summary>
        internal CoordinateSystem3D CorrelatePointsInTime(
            bool initialCorrelation,
            CountedRef<CameraFrameData> leftFrame, CountedRef<CameraFrameData> rightFrame)
        {
            if (IsDefinedByCustomPoints)
                throw new InvalidOperationException("Workflow error - it is not allowed to correlate 3D coordinate system defined by custom points!");

            // The copy carries only the anchoring flags, so this instance's keypoints and
            // transformation cache stay untouched by tracking.
            var newCs = new CoordinateSystem3D(this);
            try
            {
                // Initial correlation starts from all keypoints, with the current left-to-right
                // translations as estimates, and replaces any earlier correlator.
                if (initialCorrelation)
                {
                    var allPts = RetrieveLeftPoints(PointTypes.All);
                    var estimatedTransformations = RetrieveRightEstimates().Where((item, i) => allPts[i].IsValid).ToArray();
                    var srcPts = allPts.Where(item => item.IsValid).ToArray();

                    RemoveStereoCorrelatorIfAny();
                    _stereoCorrelator = new StereoCorrelator(
                        srcPts, estimatedTransformations, leftFrame, rightFrame, _stereoCameraCalibration);
                }
                else
                {
                    // Later calls feed the new frame pair to the kept correlator instead of
                    // building a new one.
                    _stereoCorrelator.Correlate(new[] { leftFrame, rightFrame });
                }

                // False keeps the copy's transformation cache empty; only Recompute3DPoints
                // updates cached estimates.
                newCs.UpdatePointsFromCorrelator(_stereoCorrelator, PointTypes.All, false);
                newCs.ActivateCoordinateSystem();

                return newCs;
            }
            catch
            {
                // The copy is disposed before rethrowing so a failed step leaves no undisposed
                // instance behind.
                newCs.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Only the tracking correlator from CorrelatePointsInTime can be cancelled; correlators
        /// created inside Recompute3DPoints are not reached.
        /// </summary>
        internal void CancelAsync()
        {
            if (_stereoCorrelator != null)
                _stereoCorrelator.CancelAsync();
        }

        /// <summary>
        /// Any active state is reset first, so an invalid or custom-defined system is left
        /// inactive. Because custom-defined systems never become active, their matrix set by
        /// ApplyCustomPointsIfAny is not reset here.
        /// </summary>
        public void ActivateCoordinateSystem()
        {
            if (IsActive)
                DeactivateCoordinateSystem();

            if (!IsValid || IsDefinedByCustomPoints)
                return;

            // The view matrix is built from the 3D origin and the two axis directions, each taken
            // as end minus start.
            _viewMatrixInv = ViewMatrixEstimation.ComputeViewMatrixFromExplicitWorldSpace(
                Origin3D.ToPointD3D(), (XAxis3D.EndPoint - XAxis3D.StartPoint).ToPointD3D(), (YAxis3D.EndPoint - YAxis3D.StartPoint).ToPointD3D()).Invert();

            var allPoints = new[]
                {
                    this.Origin3D, this.XAxis3D.StartPoint, this.XAxis3D.EndPoint,
                    this.YAxis3D.StartPoint, this.YAxis3D.EndPoint,
                };

            // The five keypoints are converted with the matrix just stored; the converted axes are
            // then expressed in the new system, and the converted origin at index 0 is not kept.
            var converted = Convert(allPoints);
            this.XAxis3DConverted = new DoubleLine(converted[1], converted[2]);
            this.YAxis3DConverted = new DoubleLine(converted[3], converted[4]);

            IsActive = true;
        }

        /// <summary>
        /// Restores the default Y-up matrix and empty converted axes, and marks the system
        /// inactive.
        /// </summary>
        public void DeactivateCoordinateSystem()
        {
            _viewMatrixInv = ViewMatrixEstimation.CreateViewMatrixForYUpWorldSpace().Invert();
            this.XAxis3DConverted = new DoubleLine();
            this.YAxis3DConverted = new DoubleLine();
            IsActive = false;
        }

        /// <returns>true if detection was successful and 3D coordinate system can be applied</returns>
        public bool DetectFromCalibrationGrid()
        {
            // Any failure, whether missing frames or calibration or a grid not found in either
            // image, returns false before any state is changed.
            using (var leftFrame = _leftFrameProvider.GetLocalFrameCopy())
            using (var rightFrame = _rightFrameProvider.GetLocalFrameCopy())
            {
                if (leftFrame == null || rightFrame == null || _stereoCameraCalibration == null)
                    return false;

                // One adjuster is reused for both images, so the left points are gathered before
                // it is run on the right frame.
                var adjuster = new PerspectiveAdjuster();
                if (!adjuster.FromImage(leftFrame))
                    return false;
                int originIndex = adjuster.GetOriginIndex();
                int xAxisIndex = adjuster.GetXAxisIndex();
                int yAxisIndex = adjuster.GetYAxisIndex();
                // An index of -1 means that feature was not found in the detected grid.
                if (originIndex == -1 || xAxisIndex == -1 || yAxisIndex == -1)
                    return false;
                var allPointsLeft = new[]
                {
                    adjuster.PointCoordinatesPx[originIndex],
                    adjuster.PointCoordinatesPx[xAxisIndex],
                    adjuster.PointCoordinatesPx[yAxisIndex],
                };

                if (!adjuster.FromImage(rightFrame))
                    return false;
                originIndex = adjuster.GetOriginIndex();
                xAxisIndex = adjuster.GetXAxisIndex();
                yAxisIndex = adjuster.GetYAxisIndex();
                if (originIndex == -1 || xAxisIndex == -1 || yAxisIndex == -1)
                    return false;
                var allPointsRight = new[]
                {
                    adjuster.PointCoordinatesPx[originIndex],
                    adjuster.PointCoordinatesPx[xAxisIndex],
                    adjuster.PointCoordinatesPx[yAxisIndex],
                };

                // Both axes start at the detected origin, so they are marked anchored and later
                // correlations move their starts with the origin.
                Keypoints.XAxisAnchored = Keypoints.YAxisAnchored = true;
                Keypoints.Left = new DoubleCoordinateSystem(
                    allPointsLeft[0], new DoubleLine(allPointsLeft[0], allPointsLeft[1]),
                    new DoubleLine(allPointsLeft[0], allPointsLeft[2]));
                Keypoints.Right = new DoubleCoordinateSystem(
                    allPointsRight[0], new DoubleLine(allPointsRight[0], allPointsRight[1]),
                    new DoubleLine(allPointsRight[0], allPointsRight[2]));
                // Triangulation returns the 3D points in input order: origin, X axis end, Y axis
                // end.
                using (var triang = new StereoTriangulator(_stereoCameraCalibration))
                {
                    var computed3D = triang.Triangulate(allPointsLeft, allPointsRight);

                    Origin3D = computed3D[0];
                    XAxis3D = new DoubleLine(computed3D[0], computed3D[1]);
                    YAxis3D = new DoubleLine(computed3D[0], computed3D[2]);
                }
            }

            // A successful detection fixes the system and turns motion removal off before
            // notifying listeners.
            ActivateCoordinateSystem();
            IsFixed = true;
            IsMotionRemovalActive = false;
            this.PropertyChanged.SafeInvoke(this, CoordSystem3DPropertyName.PointCoordinates);

            return true;
        }

        /// <summary>
        /// Returns five slots in PointTypes order; an anchored axis start is never returned,
        /// because UpdatePointsFromCorrelator derives it from the origin.
        /// </summary>
        private DoublePoint[] RetrieveLeftPoints(PointTypes retrievedPts)
        {
            var leftPts = new[]
                {
                    retrievedPts.HasFlag(PointTypes.Origin) ? Keypoints.Left.Origin : new DoublePoint(),
                    retrievedPts.HasFlag(PointTypes.XAxisStart) && !Keypoints.XAxisAnchored ?
                        Keypoints.Left.XAxis.StartPoint : new DoublePoint(),
                    retrievedPts.HasFlag(PointTypes.XAxisEnd) ? Keypoints.Left.XAxis.EndPoint : new DoublePoint(),
                    retrievedPts.HasFlag(PointTypes.YAxisStart) && !Keypoints.YAxisAnchored ?
                        Keypoints.Left.YAxis.StartPoint : new DoublePoint(),
                    retrievedPts.HasFlag(PointTypes.YAxisEnd) ? Keypoints.Left.YAxis.EndPoint : new DoublePoint(),
                };

            return leftPts;
        }
        /// <summary>
        /// Builds, for each of the five keypoints, a translation that maps its left-image position
        /// onto its right-image position, as initial correlation estimates.
        /// </summary>
        private PerspectiveTransformMatrix?[] RetrieveRightEstimates()
        {
            return new[]
                {
                    PerspectiveTransformMatrix.CreateTranslation(Keypoints.Left.Origin, Keypoints.Right.Origin),
                    PerspectiveTransformMatrix.CreateTranslation(
                        Keypoints.Left.XAxis.StartPoint, Keypoints.Right.XAxis.StartPoint),
                    PerspectiveTransformMatrix.CreateTranslation(
                        Keypoints.Left.XAxis.EndPoint, Keypoints.Right.XAxis.EndPoint),
                    PerspectiveTransformMatrix.CreateTranslation(
                        Keypoints.Left.YAxis.StartPoint, Keypoints.Right.YAxis.StartPoint),
                    PerspectiveTransformMatrix.CreateTranslation(
                        Keypoints.Left.YAxis.EndPoint, Keypoints.Right.YAxis.EndPoint),
                };
        }

        /// <summary>
        /// Correlator results are packed: index i counts only the flagged, non-anchored points in
        /// PointTypes order. For example, Origin with XAxisEnd and an anchored X axis reads the
        /// origin at 0 and the X end at 1.
        /// </summary>
        private void UpdatePointsFromCorrelator(StereoCorrelator stereoCorrelator, PointTypes updatedPts, bool updateXforms)
        {
            // Image points replace stored ones only when the correlator marks them valid, but 3D
            // points are always replaced, so a failed point makes IsValid false.
            int i = 0;
            // Edits are made on these local values and written back to Keypoints at the end.
            var leftPt = Keypoints.Left;
            var rightPt = Keypoints.Right;
            if (updatedPts.HasFlag(PointTypes.Origin))
            {
                if (stereoCorrelator.ComputedImagePoints[0][i].IsValid)
                    leftPt.Origin = stereoCorrelator.ComputedImagePoints[0][i];
                if (stereoCorrelator.ComputedImagePoints[1][i].IsValid)
                    rightPt.Origin = stereoCorrelator.ComputedImagePoints[1][i];
                Origin3D = stereoCorrelator.ComputedPoints[i];
                lock (_xformLock)
                {
                    // Cache slots use fixed PointTypes positions (0 to 4), independent of the
                    // packed index i.
                    if (updateXforms && stereoCorrelator.ReferenceTransformations[i].HasValue)
                        _xforms[0] = stereoCorrelator.ReferenceTransformations[i];
                }

                // An anchored axis start follows the origin in both images and in 3D, and reuses
                // the origin's transformation for its cache slot.
                if (Keypoints.XAxisAnchored)
                {
                    leftPt.XAxis = new DoubleLine(leftPt.Origin, leftPt.XAxis.EndPoint);
                    rightPt.XAxis = new DoubleLine(rightPt.Origin, rightPt.XAxis.EndPoint);
                    XAxis3D = new DoubleLine(Origin3D, XAxis3D.EndPoint);
                    lock (_xformLock)
                    {
                        if (updateXforms && stereoCorrelator.ReferenceTransformations[i].HasValue)
                            _xforms[1] = stereoCorrelator.ReferenceTransformations[i];
                    }
                }
                if (Keypoints.YAxisAnchored)
                {
                    leftPt.YAxis = new DoubleLine(leftPt.Origin, leftPt.YAxis.EndPoint);
                    rightPt.YAxis = new DoubleLine(rightPt.Origin, rightPt.YAxis.EndPoint);
                    YAxis3D = new DoubleLine(Origin3D, YAxis3D.EndPoint);
                    lock (_xformLock)
                    {
                        if (updateXforms && stereoCorrelator.ReferenceTransformations[i].HasValue)
                            _xforms[3] = stereoCorrelator.ReferenceTransformations[i];
                    }
                }
                ++i;
            }
            // Anchored starts are skipped because they were not passed to the correlator and were
            // already updated with the origin.
            if (updatedPts.HasFlag(PointTypes.XAxisStart) && !Keypoints.XAxisAnchored)
            {
                if (stereoCorrelator.ComputedImagePoints[0][i].IsValid)
                    leftPt.XAxis = new DoubleLine(stereoCorrelator.ComputedImagePoints[0][i], leftPt.XAxis.EndPoint);
                if (stereoCorrelator.ComputedImagePoints[1][i].IsValid)
                    rightPt.XAxis = new DoubleLine(stereoCorrelator.ComputedImagePoints[1][i], rightPt.XAxis.EndPoint);
                XAxis3D = new DoubleLine(stereoCorrelator.ComputedPoints[i], XAxis3D.EndPoint);
                lock (_xformLock)
                {
                    if (updateXforms && stereoCorrelator.ReferenceTransformations[i].HasValue)
                        _xforms[1] = stereoCorrelator.ReferenceTransformations[i];
                }
                ++i;
            }
            if (updatedPts.HasFlag(PointTypes.XAxisEnd))
            {
                if (stereoCorrelator.ComputedImagePoints[0][i].IsValid)
                    leftPt.XAxis = new DoubleLine(leftPt.XAxis.StartPoint, stereoCorrelator.ComputedImagePoints[0][i]);
                if (stereoCorrelator.ComputedImagePoints[1][i].IsValid)
                    rightPt.XAxis = new DoubleLine(rightPt.XAxis.StartPoint, stereoCorrelator.ComputedImagePoints[1][i]);
                XAxis3D = new DoubleLine(XAxis3D.StartPoint, stereoCorrelator.ComputedPoints[i]);
                lock (_xformLock)
                {
                    if (updateXforms && stereoCorrelator.ReferenceTransformations[i].HasValue)
                        _xforms[2] = stereoCorrelator.ReferenceTransformations[i];
                }
                ++i;
            }
            if (updatedPts.HasFlag(PointTypes.YAxisStart) && !Keypoints.YAxisAnchored)
            {
                if (stereoCorrelator.ComputedImagePoints[0][i].IsValid)
                    leftPt.YAxis = new DoubleLine(stereoCorrelator.ComputedImagePoints[0][i], leftPt.YAxis.EndPoint);
                if (stereoCorrelator.ComputedImagePoints[1][i].IsValid)
                    rightPt.YAxis = new DoubleLine(stereoCorrelator.ComputedImagePoints[1][i], rightPt.YAxis.EndPoint);
                YAxis3D = new DoubleLine(stereoCorrelator.ComputedPoints[i], YAxis3D.EndPoint);
                lock (_xformLock)
                {
                    if (updateXforms && stereoCorrelator.ReferenceTransformations[i].HasValue)
                        _xforms[3] = stereoCorrelator.ReferenceTransformations[i];
                }
                ++i;
            }
            if (updatedPts.HasFlag(PointTypes.YAxisEnd))
            {
                if (stereoCorrelator.ComputedImagePoints[0][i].IsValid)
                    leftPt.YAxis = new DoubleLine(leftPt.YAxis.StartPoint, stereoCorrelator.ComputedImagePoints[0][i]);
                if (stereoCorrelator.ComputedImagePoints[1][i].IsValid)
                    rightPt.YAxis = new DoubleLine(rightPt.YAxis.StartPoint, stereoCorrelator.ComputedImagePoints[1][i]);
                YAxis3D = new DoubleLine(YAxis3D.StartPoint, stereoCorrelator.ComputedPoints[i]);
                lock (_xformLock)
                {
                    if (updateXforms && stereoCorrelator.ReferenceTransformations[i].HasValue)
                        _xforms[4] = stereoCorrelator.ReferenceTransformations[i];
                }
            }
            // Stores the updated image coordinate systems back into Keypoints.
            Keypoints.Left = leftPt;
            Keypoints.Right = rightPt;
        }

        /// <summary>
        /// Maps 3D points into the active coordinate system using _viewMatrixInv; while disabled,
        /// the default Y-up matrix is used unless custom points replaced it.
        /// </summary>
        public DoublePoint[] Convert(DoublePoint[] origPt)
        {
            // An enabled system must have valid 3D points; a disabled one converts with whatever
            // matrix is current.
            if (IsEnabled && !IsValid)
                throw new InvalidOperationException("Cannot convert any points, " +
                    "because the coordinate system is in an invalid state!");

            // Invalid entries are pruned before mapping and restored in the result by
            // ExpandFromPrunedPointD3D.
            var origPoints = origPt.PruneToPointD3D().ToArray();

            // When nothing is valid, the result keeps the input length and holds a new
            // DoublePoint() for every entry.
            if (origPoints.Length == 0)
                return origPt.Select(item => new DoublePoint()).ToArray();

            var csMatrix = _viewMatrixInv.GetTransformationMatrix();
            var points = origPoints.Select(item => csMatrix.MapPoint(item)).ToArray();

            return origPt.ExpandFromPrunedPointD3D(points).ToArray();
        }

        /// <summary>
        /// Releases the tracking correlator and both frame providers; instances returned by
        /// CorrelatePointsInTime have their own providers and must be disposed separately.
        /// </summary>
        public void Dispose()
        {
            RemoveStereoCorrelatorIfAny();
            _leftFrameProvider.Dispose();
            _rightFrameProvider.Dispose();
        }

        private void RemoveStereoCorrelatorIfAny()
        {
            if (_stereoCorrelator != null)
            {
                _stereoCorrelator.Dispose();
                _stereoCorrelator = null;
            }
        }
    }
}
