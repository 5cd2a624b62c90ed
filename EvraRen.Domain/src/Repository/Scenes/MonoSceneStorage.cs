using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using log4net;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.Computation.GraphCreation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;
using System.Runtime.Serialization;

namespace EvraRen.Domain.Repository.Scenes
{
    /// <summary>
    /// Mono storage.
    /// </summary>
    [DataContract()]
    public sealed class MonoSceneStorage: SceneStorage, IMonoStorage
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Older files stored the coordinate system under this name; it is only read during
        /// deserialization and then cleared.
        /// </summary>
        [DataMember(Name = "CoordinateSystem", EmitDefaultValue= false)]
        private CoordinateSystem2D _legacyCoordinateSystem;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="filePaths">Paths to the files this data are from.</param>
        /// <param name="dataLength">Maximum length of the data sequence.</param>
        public MonoSceneStorage(SceneFilePaths filePaths, int dataLength)
            : base(filePaths, dataLength, 1)
        {
            // The coordinate system must exist before PostInitReferenceData, which passes it to
            // the camera storage.
            CoordinateSystem = new CountedRef<CoordinateSystem2D>(new CoordinateSystem2D());
            // Deserialized instances bypass this constructor, so OnValuesDeserialized subscribes
            // the same handler.
            CoordinateSystem.Value.PropertyChanged += CoordinateSystem_PropertyChanged;

            PostInitReferenceData();
        }

        /// <summary>
        /// Gets the coordinate system which transforms mm coordinates onto the image 
        /// and vice versa.
        /// </summary>
        [DataMember(Name = "CoordinateSystemV2")]
        public CountedRef<CoordinateSystem2D> CoordinateSystem { get; private set; }

        /// <summary>
        /// Gets the references to coordinate systems that are assigned to the cameras.
        /// One item for mono scene storage, two items for stereo scene storage (two cameras).
        /// </summary>
        public CountedRef<CoordinateSystem2D>[] CoordinateSystems
        {
            // A new one-element array is returned on every call, so writing into it does not
            // change the storage.
            get { return new[] { CoordinateSystem }; }
        }

        #region Main Data
        /// <summary>
        /// Creates the scene computer.
        /// </summary>
        /// <param name="refFrameData">The reference frame data.</param>
        /// <param name="measuredData">The measurement settings.</param>
        /// <param name="pointFilter">The point filter.</param>
        /// <param name="applyMeasurementCalibration">The measurement calibration will be applied.</param>
        /// <returns>Scene computer instance.</returns>
        internal override ISceneDataComputer CreateSceneComputer(IReadOnlyList<CountedRef<CameraFrameData>> refFrameData, 
            MeasuredData measuredData, IPointFilter pointFilter, bool applyMeasurementCalibration)
        {
            // A mono scene has one camera, so only index 0 of the cameras and reference frames is
            // used; calibration is passed only when requested.
            return new MonoDataComputer(CameraStorages[0].ReferenceData, CoordinateSystem, refFrameData[0],
                measuredData, pointFilter, applyMeasurementCalibration ? ExtensometerCalibration : null);
        }

        /// <summary>
        /// Creates the scene post processor.
        /// </summary>
        /// <param name="measuredData">The measurement settings.</param>
        /// <param name="pointFilter">The point filter.</param>
        /// <param name="referenceIndex">The reference frame index.</param>
        /// <param name="applyMeasurementCalibration">The measurement calibration will be applied.</param>
        /// <returns>Scene post processor instance.</returns>
        internal override ISceneDataPostProcessor CreateScenePostProcessor(MeasuredData measuredData, IPointFilter pointFilter, int referenceIndex, bool applyMeasurementCalibration)
        {
            var refData = CameraStorages[0].ReferenceData;
            // referenceIndex selects which computed frame serves as the tracked reference data.
            var trackedData = CameraStorages[0].ComputedImageData[referenceIndex];
            return new MonoDataPostProcessor(refData, trackedData, CoordinateSystem, measuredData, pointFilter, 
                applyMeasurementCalibration ? ExtensometerCalibration : null);
        }
        #endregion

        #region Data
        /// <summary>
        /// Clears computed data.
        /// </summary>
        /// <param name="recomputationRunning">if set to <c>true</c> then recomputation is currently running; ClearAllData is only called when measurement is stopped.</param>
        public override void ClearAllData(bool recomputationRunning)
        {
            // The distortion map and metrology tool display flags are reset before the base clears
            // the data they show.
            CoordinateSystem.Value.DistortionsMapShown = false;
            CoordinateSystem.Value.MetrologyToolShown = false;

            base.ClearAllData(recomputationRunning);
        }

        /// <summary>
        /// Clears all images and computed data.
        /// </summary>
        /// <param name="liveTestRunning">The parameter is no longer used.</param>
        public override void ClearStorage(bool liveTestRunning)
        {
            CoordinateSystem.Value.DistortionsMapShown = false;
            CoordinateSystem.Value.MetrologyToolShown = false;

            base.ClearStorage(liveTestRunning);
        }

        /// <summary>
        /// Removes internal camera devices and all buffers.
        /// </summary>
        public override void Dispose()
        {
            // The coordinate system is disposed before the base, and the property is null
            // afterwards.
            RemoveCoordinateSystem();
            base.Dispose();
        }
        #endregion

        #region Camera
        /// <summary> 
        /// Saves camera calibration file to specified path.
        /// </summary>
        /// <param name="cameraIndex">Zero-based index of the camera.</param>
        /// <returns>Absolute path to the saved file.</returns>
        public override string SaveCameraCalibrationIfAny(int cameraIndex)
        {
            // Only camera 0 exists here; other indices or a missing calibration return an empty
            // path.
            if (cameraIndex == 0 && CoordinateSystem.Value.CameraCalibration != null)
                return CoordinateSystem.Value.CameraCalibration.Save(FilePaths);

            return string.Empty;
        }

        #endregion

        #region ISceneStorage Members
        [DebuggerHidden]
        internal override void SetValuesOnDeserialized(SceneFilePaths filePaths, Rectangle[] aois, int dataCount, int referenceIndex)
        {
            MonoCameraCalibration calibration = null;
            // Any failure loading or repairing the calibration is swallowed, leaving calibration
            // null for the coordinate system.
            try
            {
                calibration = new MonoCameraCalibration(CoordinateSystem.Value.XmlCalibrationFileId, filePaths);
                // The AOI repair runs at most once per scene, because the flag is set after this
                // block whether or not loading succeeded.
                if (!LegacyCalibrationCorrected && calibration.DetectAndRepairAoiCalibration(aois))
                {
                    var repairedFilePath = filePaths.GetCameraCalibrationXmlFilePath(CoordinateSystem.Value.XmlCalibrationFileId);
                    calibration.Save(repairedFilePath);
                    _log.Warn($"Invalid calibration detected at {repairedFilePath}. A correction was applied!");
                }
            }
            catch {}

            // Set even when loading threw, so a later deserialization does not attempt the repair
            // again.
            LegacyCalibrationCorrected = true;

            // Only the first AOI applies to the single camera.
            CoordinateSystem.Value.SetValuesOnDeserialized(calibration, aois[0]);

            base.SetValuesOnDeserialized(filePaths, aois, dataCount, referenceIndex);
        }

        public override bool IsCoordinateSystemInAoi(Rectangle[] AOIs)
        {
            // One AOI per camera is required; a mono scene expects exactly one.
            if (AOIs.Length != CameraStorages.Count)
                throw new InvalidOperationException("Number of AOIs must be the same as the number of cameras."); // should never happen => no error localization needed
            return CoordinateSystem.Value.ArePointsInAoi(AOIs[0]);
        }

        public override void SetAoi(Rectangle[] aoi)
        {
            if (aoi.Length != CameraStorages.Count)
                throw new InvalidOperationException("Number of AOIs must be the same as the number of cameras."); // should never happen => no error localization needed
            CoordinateSystem.Value.SetAoi(aoi[0]);
        }


        protected override void UpdateLastShownFramesInternal(IReadOnlyList<CountedRef<CameraFrameData>> sceneFrames)
        {
        }

        protected override RealTrackedData ComputeReferenceData()
        {
            var refData = new RealTrackedData(CameraStorages[0].ReferenceData, DataTypes.Primitives.DeformedPrimitiveCategory.CopiedImagePrimitive);
            var pointsPx = refData.GetAllPoints();
            var coordinateSystem = CoordinateSystem.Value;

            // Reference points are converted from pixels to mm, then corrected by the extensometer
            // calibration when one is set.
            var pointsMm = coordinateSystem.ConvertPxToMm(pointsPx);

            if (ExtensometerCalibration != null)
                pointsMm = pointsMm.Select(pt => ExtensometerCalibration.CorrectPoint(pt)).ToArray();

            refData.UpdateAllPoints(pointsMm);
            return refData;
        }

        protected override void PostInitReferenceData()
        {
            var camStorage = _cameraStorages[0];
            // Only the marker detector, neck tracker initializer and pattern quality evaluator are
            // created for this camera.
            camStorage.Initialize(CoordinateSystem.Value,
                CameraStorageComputationObjects.MarkerDetector | CameraStorageComputationObjects.NeckTrackerInitializer |
                CameraStorageComputationObjects.PatternQualityEvaluator);

            // Reference data changes are forwarded to the scene through this handler.
            camStorage.ReferenceData.DataChanged += ReferenceData_DataChanged;
        }

        protected override void LockCoordinateSystemIfNeeded()
        {
            CoordinateSystem.Value.PositionLocked = true;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Called after successful deserialization.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserialized()]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Files with only the legacy member are migrated into a counted reference; files with
            // neither get a default coordinate system.
            if(CoordinateSystem == null)
                CoordinateSystem = new CountedRef<CoordinateSystem2D>(_legacyCoordinateSystem ?? new CoordinateSystem2D());

            // Cleared so the legacy member, which is not emitted when null, is not written again
            // on the next save.
            _legacyCoordinateSystem = null;
            CoordinateSystem.Value.PropertyChanged += CoordinateSystem_PropertyChanged;
        }
        #endregion
        
        #region Coordinate system
        private void CoordinateSystem_PropertyChanged(object sender, PerspCoordSystemPropertyName name)
        {
            if (name == PerspCoordSystemPropertyName.PointCoordinates)
            {
                // The mapping is refreshed only while no computed data exists, so moving
                // coordinate points does not alter results already computed.
                if (ComputedData.All(item => item == null))
                {
                    _cameraStorages[0].ReferenceData.RefreshCoordinateMapping();
                    InvalidateGraphData();
                }
            }
        }

        private void RemoveCoordinateSystem()
        {
            // Guarded because Dispose may run more than once.
            if (CoordinateSystem != null)
            {
                CoordinateSystem.Dispose();
                CoordinateSystem = null;
            }
        }
        #endregion
    }
}
