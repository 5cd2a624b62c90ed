/*
 * Stores a mono stitching scene with one 2D coordinate system per camera, and needs at least two
 * cameras. Each system is held in a counted reference, and its index matches the camera's index
 * throughout. The scene's reference data is built by mapping every camera's reference points into
 * one set of world points through these systems. The constructor creates default systems and then
 * calls PostInitReferenceData, which binds each camera storage to its system and listens to an
 * aggregator over all cameras' reference data. After deserialization, OnValuesDeserialized fills
 * missing systems from the legacy array, and SetValuesOnDeserialized loads each camera's embedded
 * calibration.
 */
using log4net;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace EvraRen.Domain.Repository.Scenes
{
    [DataContract]
    public sealed class StitchedMonoSceneStorage : SceneStorage, IMonoStorage, IUIParametersStorage
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created in PostInitReferenceData and disposed in Dispose, which calls it directly, so
        /// PostInitReferenceData must have run before disposal.
        /// </summary>
        private StitchingReferenceDataAggregator _referenceDataAggregator;

        public StitchedMonoSceneStorage(SceneFilePaths filePaths, int dataLength, int numberOfCameras)
            : base(filePaths, dataLength, numberOfCameras)
        {
            // A count of 0 or 1 throws, so a stitched scene always has at least two coordinate
            // systems.
            if (numberOfCameras <= 1) { throw new ArgumentOutOfRangeException("numberOfCameras", "At least two cameras are required for mono stitching!"); }

            CoordinateSystems = new CountedRef<CoordinateSystem2D>[numberOfCameras];

            for (int i = 0; i < numberOfCameras; ++i)
            {
                CoordinateSystems[i] = new CountedRef<CoordinateSystem2D>(new CoordinateSystem2D());
            }

            // Must follow the loop above, because it passes CoordinateSystems[id].Value to each
            // camera storage.
            PostInitReferenceData();
        }

        /// <summary>
        /// Serialized under a new name, so older data stored under "CoordinateSystems" lands in the
        /// legacy field below and is merged in OnValuesDeserialized.
        /// </summary>
        [DataMember(Name = "CoordinateSystemsV2")]
        public CountedRef<CoordinateSystem2D>[] CoordinateSystems { get; private set; }

        /// <summary>
        /// Read only during deserialization and cleared afterwards; EmitDefaultValue false then
        /// keeps the null out of later saves.
        /// </summary>
        [DataMember(Name = "CoordinateSystems", EmitDefaultValue = false)]
        private CoordinateSystem2D[] _legacyCoordinateSystems;

        [DataMember(EmitDefaultValue = false)]
        public CameraUIParameters UIParameters { get; set; }

        #region Implemented Abstract Methods

        public override bool IsCoordinateSystemInAoi(Rectangle[] AOIs)
        {
            if (AOIs.Length != CameraStorages.Count) { throw new InvalidOperationException("Number of AOIs must be the same as the number of cameras."); }
            // Each camera's system is checked against the AOI at the same index; the first camera
            // with points outside its AOI returns false.
            for (int i = 0; i < AOIs.Length; ++i)
            {
                if (!CoordinateSystems[i].Value.ArePointsInAoi(AOIs[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override void SetAoi(Rectangle[] aois)
        {
            if (aois.Length != CameraStorages.Count) { throw new InvalidOperationException("Number of AOIs must be the same as the number of cameras."); }

            // The index from ForEach pairs AOI number id with coordinate system number id.
            CoordinateSystems.ForEach((item, id) => item.Value.SetAoi(aois[id]));
        }

        protected override void UpdateLastShownFramesInternal(IReadOnlyList<CountedRef<CameraFrameData>> sceneFrames)
        {
        }

        public override void ClearAllData(bool recomputationRunning)
        {
            // Hides the distortion map and metrology tool on every camera's system before the base
            // clears the data.
            CoordinateSystems.ForEach(item => item.Value.DistortionsMapShown = false);
            CoordinateSystems.ForEach(item => item.Value.MetrologyToolShown = false);

            base.ClearAllData(recomputationRunning);
        }

        public override void ClearStorage(bool liveTestRunning)
        {
            CoordinateSystems.ForEach(item => item.Value.DistortionsMapShown = false);
            CoordinateSystems.ForEach(item => item.Value.MetrologyToolShown = false);

            base.ClearStorage(liveTestRunning);
        }

        internal override ISceneDataComputer CreateSceneComputer(IReadOnlyList<CountedRef<CameraFrameData>> refFrameData,
                                                                 MeasuredData measuredData,
                                                                 IPointFilter pointFilter,
                                                                 bool applyMeasurementCalibration)
        {
            // Reference data and coordinate systems are passed in the same camera order; the
            // extensometer calibration is passed only when applyMeasurementCalibration is true,
            // otherwise null.
            return new StitchedMonoDataComputer(_cameraStorages.Select(item => item.ReferenceData).ToArray(), CoordinateSystems, refFrameData, measuredData, pointFilter, applyMeasurementCalibration ? ExtensometerCalibration : null);
        }

        internal override ISceneDataPostProcessor CreateScenePostProcessor(MeasuredData measuredData, IPointFilter pointFilter, int referenceIndex, bool applyMeasurementCalibration)
        {
            // This scene type returns no post processor.
            return null;
        }

        public override void Dispose()
        {
            // Coordinate systems are released before the aggregator and the base storage.
            RemoveCoordinateSystemsIfAny();
            _referenceDataAggregator.Dispose();

            base.Dispose();
        }

        public override String SaveCameraCalibrationIfAny(Int32 cameraIndex)
        {
            if (cameraIndex >= CoordinateSystems.Length) { throw new ArgumentOutOfRangeException("cameraIndex"); }
            CoordinateSystem2D coordinateSystem = CoordinateSystems[cameraIndex].Value;
            // When the camera has no calibration, the method returns an empty string instead of a
            // saved path.
            if (coordinateSystem.CameraCalibration != null)
            {
                return coordinateSystem.CameraCalibration.Save(FilePaths, cameraIndex);
            }

            return String.Empty;
        }

        internal override void SetValuesOnDeserialized(SceneFilePaths filePaths, Rectangle[] aois, Int32 dataCount, Int32 referenceIndex)
        {
            for (Int32 i = 0; i < CoordinateSystems.Length; i++)
            {
                CoordinateSystem2D cs = CoordinateSystems[i].Value;

                //If loading from archive, embedded calibrations will not be loaded automatically.
                //We try to load it.
                MonoCameraCalibration calib = null;

                // Any exception while loading or repairing leaves calib null; the coordinate
                // system then receives null together with its AOI.
                try
                {
                    calib = new MonoCameraCalibration(cs.XmlCalibrationFileId, filePaths, i);

                    // Apply legacy bug fix on first scene load
                    if (!this.LegacyCalibrationCorrected)
                    {
                        // NOTE: Detect shifted calibration and fix it
                        if (calib.DetectAndRepairAoiCalibration(aois))
                        {
                            // A repaired calibration is written back over its XML file, and a
                            // warning is logged.
                            String calibPath = filePaths.GetCameraCalibrationXmlFilePath(i, cs.XmlCalibrationFileId);
                            ((CameraCalibrationBase)calib).Save(calibPath);
                            _log.Warn("Invalid calibration detected at " + calibPath + ". A correction was applied!");
                        }
                    }

                }
                catch //If there's no embedded calibration, it's fine.
                {
                    
                }

                cs.SetValuesOnDeserialized(calib, aois[i]);
            }

            // Set after the loop, so the repair check above runs only while the flag is still
            // false, which is on the first load.
            this.LegacyCalibrationCorrected = true;

            // The base runs last, after every coordinate system has its calibration and AOI.
            base.SetValuesOnDeserialized(filePaths, aois, dataCount, referenceIndex);
        }

        #endregion

        #region Implemented Abstract Members

        protected override RealTrackedData ComputeReferenceData()
        {
            // Add center to have well defined origin.
            RealTrackedData composedData = new RealTrackedData(CameraStorages[0].ReferenceData, DeformedPrimitiveCategory.Normal);

            // Each camera's reference data is copied as CopiedImagePrimitive and its points are
            // taken; these point arrays, the coordinate systems and the frame resolutions, all in
            // camera order, are turned into world points.
            DoublePoint[] pts = StitchedMonoDataComputer.GetWorldPointsFromImagePoints(CameraStorages.Select(item => new RealTrackedData(item.ReferenceData, DeformedPrimitiveCategory.CopiedImagePrimitive)).ToArray().Select(item => item.GetAllPoints(false)).ToArray(),
                                                                                                          this.CoordinateSystems.GetValues(),
                                                                                                          CameraStorages.Select(item => item.FrameResolution).ToArray());

            if (ExtensometerCalibration != null)
            {
                // When an extensometer calibration exists, each world point is corrected one by
                // one.
                pts = pts.Select(pt => ExtensometerCalibration.CorrectPoint(pt)).ToArray();
            }

            composedData.UpdateAllPoints(pts, false);

            return composedData;
        }

        protected override void PostInitReferenceData()
        {
            // Only camera 0 gets AllObjects; with three cameras, camera 0 gets AllObjects and
            // cameras 1 and 2 get None.
            this._cameraStorages.ForEach((item, id) => item.Initialize(this.CoordinateSystems[id].Value, id == 0 ? CameraStorageComputationObjects.AllObjects : CameraStorageComputationObjects.None));

            ReferenceTrackedData[] sceneTrackedDatas = this._cameraStorages.Select(item => item.ReferenceData).ToArray();
            _referenceDataAggregator = new StitchingReferenceDataAggregator(sceneTrackedDatas);
            // Changes reported by the aggregator are forwarded to ReferenceData_DataChanged.
            _referenceDataAggregator.DataChanged += ReferenceData_DataChanged;
        }

        protected override void LockCoordinateSystemIfNeeded()
        {
            //NOOP
        }

        #endregion

        #region Private stuff - Methods

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // The data contract serializer does not run constructors, so the array is null when
            // "CoordinateSystemsV2" was absent; it is then sized by the camera storages.
            if (CoordinateSystems == null)
            {
                CoordinateSystems = new CountedRef<CoordinateSystem2D>[this._cameraStorages.Length];
            }

            for (int i = 0; i < _cameraStorages.Length; i++)
            {
                if (CoordinateSystems[i] == null)
                {
                    // A missing slot takes the legacy system at the same index when there is one,
                    // else a new default. For example, two legacy systems and three cameras give
                    // slots 0 and 1 from legacy and a new system for slot 2.
                    CoordinateSystems[i] = new CountedRef<CoordinateSystem2D>(_legacyCoordinateSystems != null && i < _legacyCoordinateSystems.Length ? _legacyCoordinateSystems[i] : new CoordinateSystem2D());
                }
            }

            _legacyCoordinateSystems = null;
        }

        private void RemoveCoordinateSystemsIfAny()
        {
            // The null check makes a second call skip entries that were already released.
            for (int i = 0; i < CoordinateSystems.Length; i++)
            {
                if (CoordinateSystems[i] != null)
                {
                    CoordinateSystems[i].Dispose();
                    CoordinateSystems[i] = null;
                }
            }
        }

        #endregion
    }
}
