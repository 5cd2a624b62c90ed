/*
 * Converts between pixel and millimetre coordinates using four pixel keypoints (origin, X, Y and
 * XY corner) matched to a millimetre square of side DistanceMm that starts at OriginPositionMm. In
 * the px-to-mm direction, pixels are first undistorted through the camera-calibration bundle and
 * then mapped by the perspective computer. In the mm-to-px direction, points are unmapped first
 * and distorted afterwards. The editing methods either push the pixel keypoints into the computer
 * (UpdateComputer) or let the computer change and pull the keypoints back
 * (UpdatePixelCoordinates), then raise a typed property-changed event. After data-contract
 * deserialization, the hooks rebuild the domain objects and validate the stored points, and
 * SetValuesOnDeserialized then attaches the calibration and AOI.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using CameraCalibration_NET;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation
{
    /// <summary>
    /// Only DataMember-marked state is persisted; the serializer does not run the constructor, so
    /// the OnDeserializing hook below must recreate the bundle and computer.
    /// </summary>
    [DataContract]
    public class CoordinateSystem2D : IPxToMmPointConverter, IMmToPxConverter, ITypeSafePropertyChanged<PerspCoordSystemPropertyName>, IDisposable
    {
        #region constants
        #region default values of new system creation
        /// <summary>
        /// Fallback defaults applied by InitializeClassFields whenever the stored size or X
        /// position is zero or negative.
        /// </summary>
        public const int InitCoordSystemSize = 400;
        public const int InitCoordSystemPosition = 100;
        #endregion
        #endregion

        #region private fields
        private Rectangle _currentAoi;
        /// <summary>
        /// Persisted request for calibration; the live flag sits in the bundle, and this field only
        /// carries the stored value until SetValuesOnDeserialized applies it.
        /// </summary>
        [DataMember(Name = "CameraCalibrationActive")]
        private bool _cameraCalibrationActive;
        private bool _distortionsMapShown;
        private bool _freeEditingEnabled;
        private bool _positionLocked;
        private bool _metrologyToolShown;
        /// <summary>
        /// Owns the camera calibration, its distortions calculator and camera info; created in
        /// InitializeDomainObjects and disposed in Dispose.
        /// </summary>
        private MonoDistortionsBundle _monoDistortionsBundle;
        private bool _shown;
        #endregion

        #region constructors

        /// <summary>
        /// Domain objects must exist before InitializeClassFields, because that step ends in
        /// UpdateComputer, which uses the distorter and the computer.
        /// </summary>
        internal CoordinateSystem2D()
        {
            InitializeDomainObjects();
            InitializeClassFields();

            Default = true;
            Shown = true;
        }

        #endregion

        #region interface properties
        [DataMember(EmitDefaultValue = false)]
        public bool Default { get; private set; }

        public bool CameraCalibrationActive
        {
            // The getter reads the bundle rather than the backing field, so the two can differ
            // after deserialization until SetValuesOnDeserialized syncs them.
            get { return _monoDistortionsBundle.CameraCalibrationActive; }
            set
            {
                if (_monoDistortionsBundle.CameraCalibrationActive == value)
                    return;
                _cameraCalibrationActive = value;

                _monoDistortionsBundle.CameraCalibrationActive = value;
                PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.CameraCalibration);

                // Switching calibration discards any user keypoints and rebuilds the default
                // square, which is then pushed through the newly selected distortion state.
                ResetToDefaultOneToOneMapping();

                if (!value)
                    DistortionsMapShown = false;
            }
        }

        public bool DistortionsMapShown
        {
            get { return _distortionsMapShown; }
            set
            {
                if (_distortionsMapShown == value)
                    return;
                _distortionsMapShown = value;
                PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.DistortionsMapShown);
            }
        }

        public bool MetrologyToolShown
        {
            get { return _metrologyToolShown; }
            set
            {
                if (_metrologyToolShown == value)
                    return;
                _metrologyToolShown = value;
                PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.MetrologyToolShown);
            }
        }

        [DataMember]
        public bool FreeEditingEnabled
        {
            get { return _freeEditingEnabled; }
            set
            {
                // The lock check comes before the equality check, so even a no-op assignment
                // throws while the position is locked.
                if (PositionLocked)
                    throw new InvalidOperationException("Coordinate system is locked!");
                if (_freeEditingEnabled == value)
                    return;
                _freeEditingEnabled = value;
                PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.FreeEditingEnabled);
            }
        }

        [DataMember]
        public bool PositionLocked
        {
            get { return _positionLocked; }
            set
            {
                if (_positionLocked == value)
                    return;
                _positionLocked = value;
                PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.PositionLocked);
            }
        }

        [DataMember]
        public bool Shown
        {
            get { return _shown; }
            set
            {
                if (_shown == value)
                    return;
                _shown = value;
                PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.Shown);
            }
        }

        /// <summary>
        /// A nonzero value read under this name is moved into XmlCalibrationFileId after
        /// deserialization and cleared, and EmitDefaultValue=false keeps the cleared zero out of
        /// later output.
        /// </summary>
        [DataMember(Name = "XmlDefinitionFileId", EmitDefaultValue = false)]
        internal int _xmlDefinitionFileId;

        [DataMember]
        internal int XmlCalibrationFileId { get; private set; }

        [DataMember]
        public int CsvCoordinateFileId { get; set; }

        public MonoCameraCalibration CameraCalibration
        {
            get { return _monoDistortionsBundle.MonoCameraCalibration; }
            set
            {
                // Reassigning the same instance does nothing; a different instance, including
                // null, is handed to the bundle, which takes ownership of it.
                if (ReferenceEquals(_monoDistortionsBundle.MonoCameraCalibration, value))
                    return;

                _monoDistortionsBundle.ReplaceAndOwnMonoCameraCalibration(value);
                // The stored AOI is reapplied so the new calibration works in the same region as
                // the keypoints.
                _monoDistortionsBundle.SetAoiIfApplicable(_currentAoi);

                var newValue = value != null;

                // A null calibration records id 0.
                XmlCalibrationFileId = newValue ? value.Id : 0;

                //hack -- to make the events propagate properly
                if (CameraCalibrationActive != newValue)
                    CameraCalibrationActive = newValue;
                else
                {
                    // Reached when the active flag would not change, for example when one
                    // calibration replaces another; the setter would return early, so the event
                    // and reset are done here instead. Either path raises CameraCalibration and
                    // resets once.
                    PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.CameraCalibration);
                    ResetToDefaultOneToOneMapping();
                }
            }
        }

        [DataMember]
        public int DefaultSize { get; private set; }

        [DataMember]
        public int DefaultXPosition { get; private set; }

        [DataMember]
        public int DefaultYPosition { get; set; }

        [DataMember]
        public DoublePoint DefaultOriginPosition { get; private set; }

        /// <summary>
        /// Millimetres per pixel along the X axis; for example, the default 400 mm over the 400 px
        /// from (100,500) to (500,500) gives 1.0.
        /// </summary>
        public double PxToMmRatio { get { return DistanceMm / DistancePx; } }

        #endregion

        #region domain properties

        [DataMember(EmitDefaultValue = false)]
        public DoublePoint OriginPositionMm { get; private set; }

        [DataMember]
        public DoublePoint Point0Px { get; private set; }

        [DataMember]
        public DoublePoint PointXPx { get; private set; }

        [DataMember]
        public DoublePoint PointYPx { get; private set; }

        [DataMember]
        public DoublePoint PointXYPx { get; private set; }

        #endregion

        #region calculated properties

        private DistortionsCalculator Distorter { get { return _monoDistortionsBundle.DistortionsCalculator; } }

        public CameraInfo CameraInfo { get { return _monoDistortionsBundle.CameraInfo; } }

        /// <summary>
        /// True as soon as any keypoint differs from the default square derived from
        /// DefaultXPosition, DefaultYPosition and DefaultSize.
        /// </summary>
        public bool UserDefined
        {
            get
            {
                return !Point0Px.Equals(DefaultPoint0Px) || !PointXPx.Equals(DefaultPointXPx) ||
                       !PointYPx.Equals(DefaultPointYPx) || !PointXYPx.Equals(DefaultPointXYPx);
            }
        }

        /// <summary>
        /// Only the AOI location is tested, so an AOI placed at (0,0) counts as not applied even if
        /// its size is set.
        /// </summary>
        public bool AoiApplied { get { return !_currentAoi.Location.IsEmpty; } }

        /// <summary>
        /// Tests whether the quadrilateral is a parallelogram. The origin-to-X edge is compared
        /// with the Y-to-XY edge, then origin-to-Y with X-to-XY, per component after rounding. A
        /// difference of 0.4 px rounds to 0 and is ignored, while 0.6 px rounds to 1 and reports
        /// perspective.
        /// </summary>
        public bool HasPerspective
        {
            get
            {
                var px0DimX = PointXPx - Point0Px;
                var pyDimX = PointXYPx - PointYPx;
                if (Math.Round(Math.Abs(px0DimX.X - pyDimX.X)) >= 1 || Math.Round(Math.Abs(px0DimX.Y - pyDimX.Y)) >= 1)
                    return true;

                var py0DimY = PointYPx - Point0Px;
                var pxpyDimY = PointXYPx - PointXPx;
                return Math.Round(Math.Abs(py0DimY.X - pxpyDimY.X)) >= 1 || Math.Round(Math.Abs(py0DimY.Y - pxpyDimY.Y)) >= 1;
            }
        }

        /// <summary>
        /// With the defaults (100, 500, 400), the default points are origin (100,500), X (500,500),
        /// Y (100,100) and XY (500,100). The Y keypoint sits above the origin because image Y grows
        /// downward.
        /// </summary>
        private DoublePoint DefaultPoint0Px { get { return new DoublePoint(DefaultXPosition, DefaultYPosition); } }

        private DoublePoint DefaultPointXPx
        {
            get { return new DoublePoint(DefaultXPosition + DefaultSize, DefaultYPosition); }
        }

        private DoublePoint DefaultPointYPx
        {
            get { return new DoublePoint(DefaultXPosition, DefaultYPosition - DefaultSize); }
        }

        private DoublePoint DefaultPointXYPx
        {
            get { return new DoublePoint(DefaultXPosition + DefaultSize, DefaultYPosition - DefaultSize); }
        }

        /// <summary>
        /// Millimetre corners in the same order as the pixel keypoints (origin, X, Y, XY), so index
        /// i of this array pairs with index i of the pixel array passed to the computer.
        /// </summary>
        private PointF[] PointsMm
        {
            get
            {
                return new[]
                {
                    new PointF((float)OriginPositionMm.X, (float)OriginPositionMm.Y),
                    new PointF((float)OriginPositionMm.X + (float)DistanceMm, (float)OriginPositionMm.Y),
                    new PointF((float)OriginPositionMm.X, (float)OriginPositionMm.Y + (float)DistanceMm),
                    new PointF((float)OriginPositionMm.X + (float)DistanceMm, (float)OriginPositionMm.Y + (float)DistanceMm)
                };
            }
        }
        #endregion

        #region interface methods
        /// <summary>
        /// Releases the bundle, and with it the calibration it owns, as well as the perspective
        /// computer.
        /// </summary>
        public void Dispose()
        {
            _monoDistortionsBundle.Dispose();
            PcsComputer.Dispose();
        }
        /// <summary>
        /// Under perspective, a millimetre vector's pixel length depends on where it starts, so
        /// both ends are converted and subtracted rather than converting the vector alone.
        /// </summary>
        public DoublePoint ConvertMmToPx(DoublePoint vectorMm, DoublePoint vectorStartMm)
        {
            var start = ConvertMmToPx(vectorStartMm);
            return ConvertMmToPx(vectorStartMm + vectorMm) - start;
        }
        #endregion

        #region DomainMethods and Handlers
        public event TypeSafePropertyChangedEventHandler<PerspCoordSystemPropertyName> PropertyChanged;
        private void InitializeDomainObjects()
        {
            _monoDistortionsBundle = new MonoDistortionsBundle();
            PcsComputer = new PerspectiveCoordinateSystemComputer();
        }

        /// <summary>
        /// Non-positive defaults are replaced by 400, 100 and 500. If any stored keypoint is
        /// invalid or DistanceMm is not positive, the default square is rebuilt and Default is set
        /// again; otherwise the stored points are just pushed into the computer.
        /// </summary>
        private void InitializeClassFields()
        {
            if (DefaultSize <= 0)
                DefaultSize = InitCoordSystemSize;

            if (DefaultXPosition <= 0)
                DefaultXPosition = InitCoordSystemPosition;

            if (DefaultYPosition <= 0)
                DefaultYPosition = 500;

            if (!Point0Px.IsValid || !PointXPx.IsValid || !PointYPx.IsValid || !PointXYPx.IsValid || DistanceMm <= 0)
            {
                ResetToDefaultOneToOneMapping();
                Default = true;
            }
            else
                UpdateComputer();
        }

        /// <summary>
        /// The map is allocated as height rows by width columns and filled by the distorter, which
        /// also reports the value range through min and max.
        /// </summary>
        public float[,] CreateDistortionsMap(int width, int height, out double min, out double max)
        {
            var undistortMap = new float[height, width];
            Distorter.CalcUndistortEuclideanMap(undistortMap, out min, out max);
            return undistortMap;
        }

        /// <summary>
        /// The pixel keypoints stay where they are and only the millimetre square changes, so the
        /// scale changes; for example, doubling DistanceMm doubles PxToMmRatio.
        /// </summary>
        public void ChangeDistanceMm(double newDistanceMm)
        {
            if (PositionLocked)
                throw new InvalidOperationException("Coordinate system is locked!");

            if (Math.Abs(DistanceMm - newDistanceMm) < double.Epsilon)
                return;
            DistanceMm = newDistanceMm;

            UpdateComputer();

            PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.PointCoordinates);
        }

        /// <summary>
        /// Restores the default square and one-to-one scale, with DistanceMm equal to DefaultSize
        /// in pixels. The unlock happens after PointCoordinates is raised, so handlers of that
        /// event still see the previous lock state.
        /// </summary>
        public void ResetToDefaultOneToOneMapping()
        {
            DistanceMm = DefaultSize;
            OriginPositionMm = DefaultOriginPosition;

            Point0Px = DefaultPoint0Px;
            PointXPx = DefaultPointXPx;
            PointYPx = DefaultPointYPx;
            PointXYPx = DefaultPointXYPx;
            UpdateComputer();

            PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.PointCoordinates);

            PositionLocked = false;
        }

        /// <summary>
        /// Derives defaults from the frame size. For a 1200×900 frame, minSize is 900, giving
        /// DefaultSize 300, DefaultXPosition 75 and DefaultYPosition 825. Default is cleared, the
        /// origin offset becomes horizontal-only or Invalid, and SystemRescaled fires after the
        /// reset.
        /// </summary>
        public void RescaleToFrameAndReset(int frameWidth, int frameHeight, double? horizontalOffset = null)
        {
            var minSize = Math.Min(frameWidth, frameHeight);
            Default = false;

            DefaultSize = minSize / 3;

            DefaultXPosition = minSize / 12;
            DefaultYPosition = frameHeight - DefaultXPosition;

            DefaultOriginPosition = horizontalOffset.HasValue
                ? new DoublePoint(horizontalOffset.Value, 0)
                : DoublePoint.Invalid;

            ResetToDefaultOneToOneMapping();

            SystemRescaled.SafeInvoke(this);
        }

        /// <summary>
        /// Rectangle.Contains excludes the right and bottom edges, so a point lying exactly on them
        /// counts as outside.
        /// </summary>
        internal bool ArePointsInAoi(Rectangle aoi)
        {
            return aoi.Contains(Point0Px.ToPoint()) && aoi.Contains(PointXPx.ToPoint()) && aoi.Contains(PointYPx.ToPoint()) && aoi.Contains(PointXYPx.ToPoint());
        }

        /// <summary>
        /// Keypoints are kept relative to the current AOI: the old AOI offset is added back to
        /// reach full-frame coordinates, then the new one is subtracted. For example, moving from
        /// (0,0) to (200,100) shifts origin (100,500) to (-100,400). The bundle gets the new AOI
        /// first, so UpdateComputer undistorts with it.
        /// </summary>
        internal void SetAoi(Rectangle aoi)
        {
            _monoDistortionsBundle.SetAoiIfApplicable(aoi);

            Point0Px += new DoublePoint(_currentAoi.Location);
            PointXPx += new DoublePoint(_currentAoi.Location);
            PointYPx += new DoublePoint(_currentAoi.Location);
            PointXYPx += new DoublePoint(_currentAoi.Location);

            //update points accordingly
            Point0Px -= new DoublePoint(aoi.Location);
            PointXPx -= new DoublePoint(aoi.Location);
            PointYPx -= new DoublePoint(aoi.Location);
            PointXYPx -= new DoublePoint(aoi.Location);

            _currentAoi = aoi;

            UpdateComputer();

            PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.AOI);
        }

        /// <summary>
        /// The computer resets itself to a square, and the four pixel keypoints are regenerated
        /// from it.
        /// </summary>
        public void SetSquare()
        {
            if (PositionLocked)
                throw new InvalidOperationException("Coordinate system is locked!");

            PcsComputer.ResetToSquare();

            UpdatePixelCoordinates();

            PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.PointCoordinates);
        }

        /// <summary>
        /// Fits the system to measured pairs; it is refused while an AOI offset is applied, since
        /// the pixel inputs would not match the stored offset points.
        /// </summary>
        public bool SetFromPointPairs(DoublePoint[] origPointsPx, DoublePoint[] pointsMm, DoublePoint originPositionMm)
        {
            if (AoiApplied)
                throw new InvalidOperationException("Cannot set points from pairs when AOI offset is applied!");

            if (origPointsPx == null)
                throw new ArgumentNullException("origPointsPx");
            if (pointsMm == null)
                throw new ArgumentNullException("pointsMm");
            if (origPointsPx.Length != pointsMm.Length)
                throw new ArgumentException("Lengths of origPointsPx and pointsMm must match!");

            // Pairs are kept or dropped by the validity of the millimetre point only, and the
            // pixel array is built by index before pointsMm is replaced.
            var pointsPx = origPointsPx.Where((item, id) => pointsMm[id].IsValid).ToArray();
            pointsMm = pointsMm.Where(item => item.IsValid).ToArray();

            if (pointsPx.Length == 0)
                throw new ArgumentException("At least one point is needed for coordinate system computation.");

            // DistanceMm is taken before the origin shift, as the smaller of the largest X and
            // largest Y; for example, mm points (0,0), (50,0) and (0,30) give 30.
            DistanceMm = Math.Min(pointsMm.Max(pt => pt.X), pointsMm.Max(pt => pt.Y));
            OriginPositionMm = originPositionMm;

            if (originPositionMm.IsValid)
                pointsMm = pointsMm.Select(item => item + originPositionMm).ToArray();

            var pArrayPx = pointsPx.ToArrayOfPointF();
            var pArrayMm = pointsMm.ToArrayOfPointF();

            pArrayPx = Distorter.UndistortPoints(pArrayPx);

            double[] progresses;
            var r = PcsComputer.SetCoordSystemPoints(pArrayPx, pArrayMm, out progresses);
            UpdatePixelCoordinates();

            PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.PointCoordinates);

            // More than four pairs over-determine the fit, and the result is locked against manual
            // point moves.
            if (pointsPx.Length > 4)
                PositionLocked = true;

            return r;
        }

        /// <summary>
        /// With free editing, ids 0 to 3 overwrite one keypoint directly, and any other id changes
        /// nothing but still updates the computer and raises the event.
        /// </summary>
        public void MoveCoordSystemPoint(int id, DoublePoint ptPx)
        {
            if (PositionLocked)
                throw new InvalidOperationException("Coordinate system is locked!");

            if (FreeEditingEnabled)
            {
                if (id == 0)
                    Point0Px = ptPx;
                else if (id == 1)
                    PointXPx = ptPx;
                else if (id == 2)
                    PointYPx = ptPx;
                else if (id == 3)
                    PointXYPx = ptPx;

                UpdateComputer();
            }
            else
            {
                // The guided path is refused while an origin offset is set.
                if (OriginPositionMm.IsValid)
                    throw new InvalidOperationException("Cannot manipulate coordinate system points one-by-one when origin offset is applied!");

                var pArrayPx = new[] { ptPx.ToPointF() };
                pArrayPx = Distorter.UndistortPoints(pArrayPx);

                // The computer adjusts the given keypoint itself, and all four pixel points are
                // regenerated from its result afterwards.
                PcsComputer.SetCoordSystemKeypoint(pArrayPx[0], (PerspectiveCoordinateSystemComputer.KeypointType)id);
                // Moving the X point redefines the scale: DistanceMm becomes the millimetre
                // distance between the mapped origin and the new X point under the updated
                // transform.
                if (id == 1)
                {
                    var coord0 = new[] { Point0Px.ToPointF() };
                    coord0 = Distorter.UndistortPoints(coord0);
                    var diffX0 = new DoublePoint(PcsComputer.TransformMatrix.MapPoint(coord0[0]));
                    var diffXpt = new DoublePoint(PcsComputer.TransformMatrix.MapPoint(pArrayPx[0]));
                    DistanceMm = diffXpt.DistanceTo(diffX0);
                }

                UpdatePixelCoordinates();
            }

            PropertyChanged.SafeInvoke(this, PerspCoordSystemPropertyName.PointCoordinates);
        }

        #region transformation methods
        /// <summary>
        /// Undistort first and then map; ConvertMmToPx reverses this by unmapping first and
        /// distorting second.
        /// </summary>
        public DoublePoint ConvertPxToMm(DoublePoint pointPx)
        {
            if (!pointPx.IsValid)
                return DoublePoint.Invalid;
            var arrayPx = new[] { pointPx.ToPointF() };
            arrayPx = Distorter.UndistortPoints(arrayPx);
            return new DoublePoint(PcsComputer.MapPoints(arrayPx)[0]);
        }
        public DoublePoint ConvertMmToPx(DoublePoint pointMm)
        {
            if (!pointMm.IsValid)
                return DoublePoint.Invalid;
            var arrayMm = new[] { pointMm.ToPointF() };
            arrayMm = PcsComputer.UnmapPoints(arrayMm);
            arrayMm = Distorter.DistortPoints(arrayMm);
            return new DoublePoint(arrayMm[0]);
        }

        /// <summary>
        /// The pruned points are converted in one call, and ExpandFromPrunedPointF lays the results
        /// back against the input array. When pruning leaves nothing, an all-Invalid array of the
        /// input's length is returned without calling the distorter or computer.
        /// </summary>
        public DoublePoint[] ConvertPxToMm(DoublePoint[] pointsPx)
        {
            var arrayPx = pointsPx.PruneToPointF().ToArray();
            if (arrayPx.Length == 0)
                return pointsPx.Select(item => DoublePoint.Invalid).ToArray();
            arrayPx = Distorter.UndistortPoints(arrayPx);
            var arrayMm = PcsComputer.MapPoints(arrayPx);
            return pointsPx.ExpandFromPrunedPointF(arrayMm).ToArray();
        }

        public DoublePoint[] ConvertMmToPx(DoublePoint[] pointsMm)
        {
            var arrayMm = pointsMm.PruneToPointF().ToArray();
            if (arrayMm.Length == 0)
                return pointsMm.Select(item => DoublePoint.Invalid).ToArray();
            arrayMm = PcsComputer.UnmapPoints(arrayMm);
            arrayMm = Distorter.DistortPoints(arrayMm);
            return pointsMm.ExpandFromPrunedPointF(arrayMm).ToArray();
        }
        /// <summary>
        /// Range conversion is delegated to the computer together with the frame size.
        /// </summary>
        public Tuple<double, double> ConvertPxToMm(double min, double max, int frameWidth, int frameHeight)
        {
            return PcsComputer.MapDistance(min, max, new Size(frameWidth, frameHeight));
        }
        public Tuple<double, double> ConvertMmToPx(double min, double max, int frameWidth, int frameHeight)
        {
            return PcsComputer.UnmapDistance(min, max, new Size(frameWidth, frameHeight));
        }
        #endregion

        #region utilities
        public PerspectiveCoordinateSystemComputer PcsComputer { get; private set; }
        [DataMember]
        public double DistanceMm { get; private set; }

        public double DistancePx { get { return PointXPx.DistanceTo(Point0Px); } }

        /// <summary>
        /// Pairs the undistorted pixel keypoints with PointsMm by index and refits the computer;
        /// the fit result and progress values are not used here.
        /// </summary>
        private void UpdateComputer()
        {
            var pArrayPx = new[] { Point0Px, PointXPx, PointYPx, PointXYPx }.ToArrayOfPointF();
            pArrayPx = Distorter.UndistortPoints(pArrayPx);
            double[] progresses;
            PcsComputer.SetCoordSystemPoints(pArrayPx, PointsMm, out progresses);
        }
        /// <summary>
        /// Inverse of UpdateComputer: the millimetre corners are unmapped and distorted, and
        /// assigned back in the order origin, X, Y, XY.
        /// </summary>
        private void UpdatePixelCoordinates()
        {
            var coords = PcsComputer.UnmapPoints(PointsMm);
            coords = Distorter.DistortPoints(coords);
            Point0Px = new DoublePoint(coords[0]);
            PointXPx = new DoublePoint(coords[1]);
            PointYPx = new DoublePoint(coords[2]);
            PointXYPx = new DoublePoint(coords[3]);
        }
        #endregion
        #endregion

        #region events
        /// <summary>
        /// Raised only by RescaleToFrameAndReset, after the defaults have been recomputed and the
        /// square rebuilt.
        /// </summary>
        public event EventHandler SystemRescaled;
        #endregion

        #region OnDeserializing
        /// <summary>
        /// Runs before any member is assigned. _cameraCalibrationActive starts as true, so data
        /// lacking that member still requests calibration.
        /// </summary>
        [OnDeserializing]
        private void OnValuesDeserializing(StreamingContext context)
        {
            InitializeDomainObjects();
            _cameraCalibrationActive = true;
        }

        /// <summary>
        /// After members are read, the old id is migrated, and then the stored points are validated
        /// or replaced by the default square.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (_xmlDefinitionFileId > 0)
            {
                XmlCalibrationFileId = _xmlDefinitionFileId;
                _xmlDefinitionFileId = 0;
            }
            InitializeClassFields();
        }

        /// <summary>
        /// Must follow deserialization to attach the calibration and AOI. Calibration is activated
        /// only when it was requested and an instance is given, and the computer is refitted under
        /// that distortion state.
        /// </summary>
        internal void SetValuesOnDeserialized(MonoCameraCalibration cameraCalibration, Rectangle aoi)
        {
            _currentAoi = aoi;

            _monoDistortionsBundle.ReplaceAndOwnMonoCameraCalibration(cameraCalibration);

            _monoDistortionsBundle.SetAoiIfApplicable(aoi);
            _monoDistortionsBundle.CameraCalibrationActive = _cameraCalibrationActive && cameraCalibration != null;

            UpdateComputer();
        }
        #endregion
    }
}
