/*
 * Keeps a two-camera scene's 3D coordinate system, stereo calibration and reference-data
 * aggregator in step with each other and with camera storages 0 and 1. The constructor and
 * deserialization both hook the event handlers. After deserialization, SetValuesOnDeserialized
 * must run to rebuild the aggregator and reload the calibration from its stored file id. The
 * CameraCalibration setter, SetAoi and UpdateLastShownFramesInternal push the same calibration,
 * AOIs and reference frames into both the coordinate system and the aggregator. Dispose unhooks
 * the settings handler and releases the coordinate system and aggregator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DigitalImageCorrelation;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Utilities.ExtensionMethods;
using log4net;

namespace EvraRen.Domain.Repository.Scenes
{
    [DataContract]
    public sealed class StereoSceneStorage : SceneStorage
    {
        private static readonly ILog _log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the last AOIs, one per camera, so a newly assigned calibration starts with the
        /// current regions; it is replaced by SetAoi and on deserialization.
        /// </summary>
        private Rectangle[] _currentAois = new Rectangle[2];

        public StereoSceneStorage(SceneFilePaths filePaths, int dataLength)
            : base(filePaths, dataLength, 2)
        {
            // PostInitReferenceData configures both camera storages before
            // InitReferenceDataAggregator builds the aggregator from their reference data.
            CoordinateSystem = new CountedRef<CoordinateSystem3D>(new CoordinateSystem3D());
            CoordinateSystem.Value.PropertyChanged += CoordinateSystem_PropertyChanged;
            PostInitReferenceData();
            InitReferenceDataAggregator();
        }

        #region Properties and backing fields

        [DataMember(EmitDefaultValue = false)]
        public DoubleRectangle BoundingBox { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public FeaModelTransformationSettings TransformationSettings { get; set; }

        /// <summary>
        /// Stored under "CoordinateSystemV2". Older data under "CoordinateSystem" lands in
        /// _legacyCoordinateSystem and is moved here in OnValuesDeserialized.
        /// </summary>
        [DataMember(Name = "CoordinateSystemV2")]
        public CountedRef<CoordinateSystem3D> CoordinateSystem { get; private set; }

        private StereoCameraCalibration _cameraCalibration;
        public StereoCameraCalibration CameraCalibration
        {
            get { return _cameraCalibration; }
            set
            {
                // Assigning the instance already held returns early, so nothing is re-pushed and
                // no change event fires.
                if (_cameraCalibration == value)
                    return;

                _cameraCalibration = value;
                // The new calibration first receives the current AOIs, so the calibration passed
                // down below reflects them.
                if (_cameraCalibration != null)
                    _cameraCalibration.SetAoi(_currentAois);
                CoordinateSystem3D cs = CoordinateSystem.Value;
                if (value != null)
                {
                    cs.SetStereoCameraCalibration(value.Calibration);
                    ReferenceDataAggregator.SetStereoCameraCalibration(value.Calibration);
                    // The id is serialized so SetValuesOnDeserialized can reload the calibration
                    // file; clearing the calibration resets it to 0.
                    _xmlCalibrationFileId = value.Id;
                }
                else
                {
                    cs.SetStereoCameraCalibration(null);
                    ReferenceDataAggregator.SetStereoCameraCalibration(null);
                    _xmlCalibrationFileId = 0;
                }

                CameraCalibrationChanged.SafeInvoke(this);
            }
        }

        public StereoReferenceDataAggregator ReferenceDataAggregator { get; private set; }
        #endregion

        public event EventHandler CameraCalibrationChanged;

        #region Methods

        public override void ClearAllData(bool recomputationRunning)
        {
            BoundingBox = new DoubleRectangle();
            base.ClearAllData(recomputationRunning);
        }

        public override void ClearStorage(bool liveTestRunning)
        {
            BoundingBox = new DoubleRectangle();
            base.ClearStorage(liveTestRunning);
        }

        public override bool IsCoordinateSystemInAoi(Rectangle[] AOIs)
        {
            // The count must match the camera storages, although only the first two AOIs are read.
            if (AOIs.Length != CameraStorages.Count)
                throw new InvalidOperationException("Number of AOIs must be the same as the number of cameras.");

            return CoordinateSystem.Value.ArePointsInAois(AOIs[0], AOIs[1]);
        }

        public override void SetAoi(Rectangle[] aoi)
        {
            if (aoi.Length != CameraStorages.Count)
                throw new InvalidOperationException("Number of AOIs must be the same as the number of cameras.");

            if (CameraCalibration != null)
                CameraCalibration.SetAoi(aoi);
            // CameraCalibration.SetAoi runs first, so the coordinate system (which takes only the
            // AOI origins) and the aggregator both get the calibration after its AOI update.
            CoordinateSystem.Value.SetAoi(aoi[0].Location, aoi[1].Location, CameraCalibration != null ? CameraCalibration.Calibration : null);
            ReferenceDataAggregator.SetStereoCameraCalibration(CameraCalibration != null ? CameraCalibration.Calibration : null);
            _currentAois = aoi;
        }

        protected override void UpdateLastShownFramesInternal(IReadOnlyList<CountedRef<CameraFrameData>> sceneFrames)
        {
            // Index 0 is treated as the left camera and index 1 as the right, so at least two
            // frames are required.
            var sceneFrame1 = sceneFrames[0];
            var sceneFrame2 = sceneFrames[1];
            ReferenceDataAggregator.SetLeftReferenceFrame(sceneFrame1);
            ReferenceDataAggregator.SetRightReferenceFrame(sceneFrame2);
            CoordinateSystem.Value.SetLeftReferenceFrame(sceneFrame1);
            CoordinateSystem.Value.SetRightReferenceFrame(sceneFrame2);
        }

        internal override ISceneDataComputer CreateSceneComputer(IReadOnlyList<CountedRef<CameraFrameData>> refFrameData,
            MeasuredData measuredData, IPointFilter pointFilter, bool applyMeasurementCalibration)
        {
            ReferenceTrackedData leftReferenceData = CameraStorages[0].ReferenceData;
            ReferenceTrackedData rightReferenceData = CameraStorages[1].ReferenceData;

            // The extensometer calibration is passed only when applyMeasurementCalibration is
            // true; otherwise the computer gets null.
            var derivativeDataComputer = new StereoDataComputer(
                leftReferenceData, rightReferenceData, CoordinateSystem, refFrameData[0], refFrameData[1],
                CameraCalibration, measuredData, pointFilter, applyMeasurementCalibration ? ExtensometerCalibration : null);
            return derivativeDataComputer;
        }

        internal override ISceneDataPostProcessor CreateScenePostProcessor(
            MeasuredData measuredData, IPointFilter pointFilter, int referenceIndex, bool applyMeasurementCalibration)
        {
            ReferenceTrackedData leftReferenceData = CameraStorages[0].ReferenceData;

            // Both computed image data sets are taken at referenceIndex, but only camera 0's
            // reference data is passed.
            ImageTrackedData leftRefData = CameraStorages[0].ComputedImageData[referenceIndex];
            ImageTrackedData rightRefData = CameraStorages[1].ComputedImageData[referenceIndex];

            var scenePostProcessor = new StereoDataPostProcessor(
                leftReferenceData,
                leftRefData, rightRefData,
                CoordinateSystem,
                CameraCalibration, measuredData, pointFilter,
                applyMeasurementCalibration ? ExtensometerCalibration : null);

            return scenePostProcessor;
        }

        public override void Dispose()
        {
            // The settings handler detached here is the one subscribed in
            // InitReferenceDataAggregator; the aggregator is disposed before the base storage.
            RemoveCoordinateSystemIfAny();
            SettingsLocator.Instance.GetSettings<ComputationSettings>().PropertyChanged -= ComputationSettings_PropertyChanged;
            ReferenceDataAggregator.Dispose();
            base.Dispose();
        }

        public override string SaveCameraCalibrationIfAny(int cameraIndex)
        {
            // The stereo calibration is saved once, through camera 0; every other index returns an
            // empty string.
            return cameraIndex == 0 && CameraCalibration != null
                ? CameraCalibration.Save(FilePaths) : string.Empty;
        }

        public void DefineCoordinateSystemByPoints(string[] names, DoublePoint[] pointsMm, DoublePoint[] leftPointsPx, DoublePoint[] rightPointsPx)
        {
            // The coordinate system works with the calibration it received through the
            // CameraCalibration setter, so definition is rejected until one is set.
            if(CameraCalibration == null)
                throw new InvalidOperationException("CameraCalibration cannot be null at this point!");

            CoordinateSystem.Value.DefineByPoints(names, pointsMm, leftPointsPx, rightPointsPx);
        }

        [DataMember(Name = "CoordinateSystem", EmitDefaultValue = false)]
        private CoordinateSystem3D _legacyCoordinateSystem;

        /// <summary>
        /// Older data kept the calibration id under this name; SetValuesOnDeserialized moves it
        /// into _xmlCalibrationFileId.
        /// </summary>
        [DataMember(Name = "XmlAdjustmentFileId", EmitDefaultValue = false)]
        private int _xmlAdjustmentFileId;
        [DataMember(Name = "XmlCalibrationFileId")]
        private int _xmlCalibrationFileId;

        [System.Diagnostics.DebuggerHidden]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "ExpressionIsAlwaysNull")]
        internal override void SetValuesOnDeserialized(SceneFilePaths filePaths, Rectangle[] aois, int dataCount, int referenceIndex)
        {
            // DataContract deserialization runs no constructor, so the aggregator and its
            // subscriptions are created here. CorrelationSuspended is raised at once if the loaded
            // correlation parameters already have problems.
            InitReferenceDataAggregator();
            if (!string.IsNullOrEmpty(ReferenceDataAggregator.ProblemsWithCorrelationParameters))
                CorrelationSuspended.SafeInvoke(this, new CorrelationSuspendedEventArgs(ReferenceDataAggregator.ProblemsWithCorrelationParameters));
            _currentAois = aois;

            // Migrates the old id, for example adjustment id 5 becomes calibration id 5 and the
            // adjustment id becomes 0, so the migration does not repeat on later loads.
            if (_xmlAdjustmentFileId > 0)
            {
                _xmlCalibrationFileId = _xmlAdjustmentFileId;
                _xmlAdjustmentFileId = 0;
            }
            StereoCameraCalibration calibration = null;
            try
            {
                calibration = new StereoCameraCalibration(_xmlCalibrationFileId, filePaths);

                // The AOI repair runs only while the legacy flag is unset. When
                // DetectAndRepairAoiCalibration reports a repair, the corrected calibration is
                // written back to its own file and a warning is logged.
                if (!LegacyCalibrationCorrected)
                {
                    if (calibration.DetectAndRepairAoiCalibration(aois))
                    {
                        string path = filePaths.GetCameraCalibrationXmlFilePath(_xmlCalibrationFileId);
                        calibration.Save(path);
                        _log.Warn("Invalid calibration detected at " + path + ". A correction was applied!");
                    }
                }
            }
            catch
            {
                // ignored
            }
            // The flag is set even when loading threw, so the repair is attempted at most once; a
            // failed load leaves the calibration null.
            LegacyCalibrationCorrected = true;
            CameraCalibration = calibration;
            // If the calibration is null and the field was already null, the setter returns early,
            // so this call makes sure the coordinate system still gets the current value.
            CoordinateSystem.Value.SetStereoCameraCalibration(CameraCalibration?.Calibration);
            
            base.SetValuesOnDeserialized(filePaths, aois, dataCount, referenceIndex);
        }

        protected override RealTrackedData ComputeReferenceData()
        {
            // The scene's reference data is built from camera 0's reference data only.
            return new RealTrackedData(CameraStorages[0].ReferenceData, DeformedPrimitiveCategory.CopiedImagePrimitive);
        }

        protected override void PostInitReferenceData()
        {
            // Only camera 0 gets a marker detector; both cameras get a pattern quality evaluator.
            _cameraStorages[0].Initialize(null, CameraStorageComputationObjects.MarkerDetector | CameraStorageComputationObjects.PatternQualityEvaluator);
            _cameraStorages[1].Initialize(null, CameraStorageComputationObjects.PatternQualityEvaluator);
        }

        protected override void LockCoordinateSystemIfNeeded()
        {
            // A disabled coordinate system is left unlocked.
            if (CoordinateSystem.Value.IsEnabled)
                CoordinateSystem.Value.IsFixed = true;
        }

        #endregion

        /// <summary>
        /// Also called from SetValuesOnDeserialized. It stores the current left-to-right
        /// correlation parameters as the baseline that ComputationSettings_PropertyChanged compares
        /// against.
        /// </summary>
        private void InitReferenceDataAggregator()
        {
            ReferenceDataAggregator = new StereoReferenceDataAggregator(
                _cameraStorages[0].ReferenceData, _cameraStorages[1].ReferenceData);
            ReferenceDataAggregator.DataChanged += ReferenceData_DataChanged;

            var computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            computationSettings.PropertyChanged += ComputationSettings_PropertyChanged;
            _lastParams = computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters.Parameters;
        }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // CoordinateSystem is null here when the data had no "CoordinateSystemV2" entry; the
            // legacy value is used if present, otherwise a new system.
            if (CoordinateSystem == null)
            {
                CoordinateSystem = new CountedRef<CoordinateSystem3D>(_legacyCoordinateSystem ?? new CoordinateSystem3D());
            }
            // Clearing the legacy field keeps it from being written again, since null values are
            // omitted.
            _legacyCoordinateSystem = null;
            CoordinateSystem.Value.PropertyChanged += CoordinateSystem_PropertyChanged;
        }

        private void RemoveCoordinateSystemIfAny()
        {
            if (CoordinateSystem != null)
            {
                CoordinateSystem.Dispose();
                CoordinateSystem = null;
            }
        }

        public event EventHandler<CorrelationSuspendedEventArgs> CorrelationSuspended;
        private DigitalImageCorrelation.CorrelatedParameters _lastParams;
        void ComputationSettings_PropertyChanged(object sender, ComputationSettingPropertyName name)
        {
            if (name != ComputationSettingPropertyName.CorrelationParameters)
                return;

            // Whether problems existed before the update is recorded first, so
            // CorrelationSuspended fires only when the state changes from no problems to problems.
            bool problemsDetectedEarlier = !string.IsNullOrEmpty(ReferenceDataAggregator.ProblemsWithCorrelationParameters);
            ReferenceDataAggregator.UpdateCorrelationParameters();
            var curParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().CorrelationParameters.LeftToRightCameraCorrelationParameters.Parameters;
            // The coordinate system's transforms are invalidated only when the left-to-right
            // parameters differ from the last ones seen; other parameter changes leave them
            // intact.
            if(curParams != _lastParams)
                CoordinateSystem.Value.InvalidateXforms();
            _lastParams = curParams;
            if(!problemsDetectedEarlier && !string.IsNullOrEmpty(ReferenceDataAggregator.ProblemsWithCorrelationParameters))
                CorrelationSuspended.SafeInvoke(this, new CorrelationSuspendedEventArgs(ReferenceDataAggregator.ProblemsWithCorrelationParameters));
        }

        void CoordinateSystem_PropertyChanged(object sender, CoordSystem3DPropertyName name)
        {
            CoordinateSystem3D cs = CoordinateSystem.Value;
            // Runs only when a coordinate system defined by custom points is disabled. Its points
            // are then kept as point probes, and afterwards the custom points are cleared.
            if (name == CoordSystem3DPropertyName.IsEnabled && !cs.IsEnabled && cs.IsDefinedByCustomPoints)
            {
                var cp = cs.CustomPoints;
                ReferenceTrackedData leftdata = CameraStorages[0].ReferenceData;
                ReferenceTrackedData rightdata = CameraStorages[1].ReferenceData;
                // The complex-operation flag brackets the whole batch of additions on the left
                // data.
                leftdata.SetComplexOperationInProgress(true);
                // Names, LeftPointsPx and RightPointsPx are indexed together and must have the
                // same length. For example, names ["A","B"] add left probes A and B at their left
                // pixels, and the right probes with the same indices are moved to the matching
                // right pixels.
                for (int i = 0; i < cp.Names.Length; ++i)
                {
                    var p = ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, cp.LeftPointsPx[i], new DoublePoint());
                    p.Name = cp.Names[i];
                    leftdata.AddPrimitive(p);
                    // The index is looked up by name after the add, and the right probe at that
                    // same index is moved.
                    int index = leftdata.GetPrimitiveIndexFromName(PrimitiveType.PointProbe, p.Name);
                    rightdata.ChangeProbe(PrimitiveType.PointProbe, index, cp.RightPointsPx[i]);
                }
                leftdata.SetComplexOperationInProgress(false);
                cs.ClearCustomPoints();
            }
        }
    }
}
