using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.TesterTypes;
using EvraRen.Domain.Testers;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Repository
{
    [DataContract]
    public abstract class SceneStorage : ISceneStorage, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private object _computedDataLock = new object();
        [DataMember(Name = "CameraStorages")] protected readonly CameraStorage[] _cameraStorages;
        private List<RealTrackedData> _computedData;
        private List<GraphFrameData> _computedGraphData;
        private MeasurementCalibration _extensometerCalibration;
        private bool _referenceUpdated;
        private GraphFrameData _referenceGraphData;
        /// <summary>
        /// The initializer applies to newly constructed scenes only. On deserialization, the value
        /// comes from the file, or is false when the member is absent.
        /// </summary>
        [DataMember] protected bool LegacyCalibrationCorrected { get; set; } = true;

        /// <summary>Raised when the reference data changes.</summary>
        public event EventHandler<ReferenceTrackedDataChangedEventArgs> ReferenceDataChanged;

        public event EventHandler ExtensometerCalibrationChanged;
        protected SceneStorage(SceneFilePaths filePaths, int dataLength, int numberOfCameras)
        {
            // A length of zero is allowed, giving empty lists that grow through
            // AllocateSingleDataStorage; at least one camera is required.
            if (dataLength < 0) throw new ArgumentException("dataLength");
            if (numberOfCameras <= 0) throw new ArgumentException("numberOfCameras");
            
            FilePaths = filePaths;
            _cameraStorages = new CameraStorage[numberOfCameras];
            for (int i = 0; i < numberOfCameras; i++) _cameraStorages[i] = new CameraStorage(dataLength);
            _computedData = new RealTrackedData[dataLength].ToList();
            _computedGraphData = new GraphFrameData[dataLength].ToList();
            ReferenceComputedData = new RealTrackedData();
        }

        public virtual void Dispose()
        {
            _cameraStorages.ForEach(item => item.Dispose());
        }

        /// <summary>Gets the file paths relevant for this scene.</summary>
        public SceneFilePaths FilePaths { get; private set; }

        /// <summary>Gets the camera frames belonging to this scene.</summary>
        public IReadOnlyList<ICameraStorage> CameraStorages => _cameraStorages;

        public RealTrackedData ReferenceComputedData { get; private set; }

        /// <summary>Gets the computed scene pre-deformation shear bands, faults, and other such data.</summary>
        /// <remarks>This includes a <code>null</code> items for skipped frames.</remarks>
        public IReadOnlyList<RealTrackedData> ComputedData => _computedData;

        [DataMember(EmitDefaultValue = false)]
        public List<double?> CalibrationDisplacements { get; private set; }

        public MeasurementCalibration ExtensometerCalibration
        {
            get { return _extensometerCalibration; }
            protected set {
                _extensometerCalibration = value;
                ExtensometerCalibrationChanged.SafeInvoke(this);
            }
        }

        public bool ReferenceEmpty => CameraStorages.First().ReferenceData.IsEmpty;

        /// <summary>
        /// With a single frame the result is read from the reference data. Otherwise only frames
        /// other than the reference instance count, so a scene whose only computed frame is the
        /// reference reports failure.
        /// </summary>
        public bool ComputationSucceeded =>
            this.ComputedData.Count == 1
                ? ((DeformedTrackedData) ReferenceComputedData).ValidResultsAvailable
                : ComputedData.Any(
                    item => item != null && item != ReferenceComputedData && ((DeformedTrackedData) item).ValidResultsAvailable);

        /// <summary>Gets the computed scene pre-deformation shear bands, faults, and other such data including the history traversed (if any).</summary>
        /// <remarks>It is preferable to use this for computed data graph generation as it caches its results.</remarks>
        public GraphFrameData GetGraphData(int index)
        {
            lock (_computedDataLock)
            {
                if (index < 0 || index >= _computedData.Count) throw new IndexOutOfRangeException("index");
                // Graph data is built lazily and cached per frame. Callers get a clone so they
                // cannot alter the cached copy; skipped frames share one placeholder.
                if (_computedGraphData[index] == null)
                {
                    var graphData = _computedData[index] != null
                        ? new GraphFrameData(CameraStorages[0].ReferenceData, ReferenceComputedData, _computedData[index])
                        : GetPlaceholderGraphData()
                        ;
                    _computedGraphData[index] = graphData;
                }

                return _computedGraphData[index].Clone();
            }
        }

        /// <summary>
        /// Unlike the per-frame cache, this cache and the placeholder cache are not guarded by
        /// _computedDataLock.
        /// </summary>
        public GraphFrameData GetReferenceGraphData()
        {
            if (_referenceGraphData == null)
            {
                var referenceData = CameraStorages[0].ReferenceData;
                StressComputer.UpdateReference(referenceData, ReferenceComputedData);
                _referenceGraphData = new GraphFrameData(referenceData, ReferenceComputedData, ReferenceComputedData);
            }
            return _referenceGraphData.Clone();
        }

        private GraphFrameData _placeholderGraphData;
        private GraphFrameData GetPlaceholderGraphData()
        {
            if (_placeholderGraphData == null)
            {
                var referenceData = CameraStorages[0].ReferenceData;
                var realData = new RealTrackedData(referenceData, DeformedPrimitiveCategory.Normal);
                StressComputer.UpdateReference(referenceData, realData);
                _placeholderGraphData = new GraphFrameData(referenceData, realData);
            }
            return _placeholderGraphData.Clone();
        }

        /// <summary>Counts mid-traverse skipped frames in the sequence, i.e. beginning with the
        /// first computed index, any consecutive frames that directly follow immediately after
        /// but are skipped.</summary>
        /// <returns>Number of skipped frames, always 0 if there are no computed frames.</returns>
        public int GetNumberOfSkippedFrames()
        {
            // Take first computed frame and then proceed counting consecutive skips; ignore those at the beginning
            var first = false;
            var skipCount = 0;
            var lastComputedOrZero = 0;
            // Only skips between computed frames count. For example, with the frames [null, A,
            // null, null, B, null], the count is 2: the leading null is ignored, and a trailing
            // run adds to the counter but is never committed because no computed frame follows it.
            lock (_computedDataLock) foreach (var tuple in _computedData)
            {
                if (tuple != null)
                {
                    if (first) skipCount = lastComputedOrZero;
                    first = true;
                }
                else if (first) lastComputedOrZero++;
            }

            return skipCount;
        }

        internal void ClearLastData()
        {
            // Only the graph cache of the last frame is dropped, so it is rebuilt from that
            // frame's current data on the next request.
            lock (_computedDataLock) _computedGraphData[_computedGraphData.Count - 1] = null;
        }

        /// <summary>Clears all scene data - frames, computed data and everything else.</summary>
        /// <param name="recomputationRunning">Indicates that a recomputation is in progress and thus should not reallocate buffers.</param>
        public virtual void ClearAllData(bool recomputationRunning)
        {
            ClearSceneData();
            foreach (var storage in _cameraStorages) storage.ClearData(recomputationRunning);
        }

        /// <summary>Clears all scene data - scene calculations.</summary>
        public void ClearSceneData()
        {
            lock (_computedDataLock)
            {
                // ClearData keeps the list length, and ClearStorage below calls Clear, which
                // empties the lists, so index-based setters will throw until storage is allocated
                // again.
                _computedData.ClearData();
                _computedGraphData.ClearData();
            }

            RestoreReferenceData();
            CalibrationDisplacements = null;
        }

        /// <summary>Clears all storage maintained by this instance and destroys all data it contains. This includes all scene/camera computed
        /// data and all loaded camera frames and measured data - all will be set to empty lists with a zero capacity.</summary>
        /// <param name="liveTestRunning">Indicates that a live test is running; this is synchronously checked together with
        /// <see cref="CameraStorage.AreFrameBuffersUsed"/> before camera buffers are freed.</param>
        public virtual void ClearStorage(bool liveTestRunning)
        {
            lock (_computedDataLock)
            {
                _computedData.Clear();
                _computedGraphData.Clear();
            }

            foreach (var storage in _cameraStorages) storage.ClearStorage(liveTestRunning);
            RestoreReferenceData();
            CalibrationDisplacements = null;
        }

        /// <summary>Reduces the scene storage to the provided capacity and clears all existing elements.
        /// This includes both camera storages and computed data lists.</summary>
        /// <param name="newLength">New size of the list; must be greater than 0 and not greater than the current length. If the value
        /// is the same as the current length, only the data is cleared.</param>
        public void ReduceAndClearStorage(int newLength)
        {
            lock (_computedDataLock)
            {
                _computedData.ReduceAndClearData(newLength);
                _computedGraphData.ReduceAndClearData(newLength);
            }

            foreach (var storage in _cameraStorages) storage.ReduceAndClearStorage(newLength);
            RestoreReferenceData();
            CalibrationDisplacements = null;
        }

        /// <summary>
        /// Reference results are recomputed only when a stored frame replaced them; otherwise the
        /// existing reference object is kept.
        /// </summary>
        private void RestoreReferenceData()
        {
            if (_referenceUpdated)
            {
                _referenceGraphData = null;
                ReferenceComputedData = ComputeReferenceData();
            }

            _referenceUpdated = false;
        }

        internal void ChangeFilePaths(SceneFilePaths filePaths)
        {
            FilePaths = filePaths;
        }

        public abstract bool IsCoordinateSystemInAoi(Rectangle[] AOIs);

        public abstract void SetAoi(Rectangle[] aoi);

        /// <summary>Updates the <see cref="CameraStorage"/>s' recently shown frames.</summary>
        /// <param name="sceneFrames">Frames of each camera, matching this scene storage, to cache for later reuse.</param>
        public void UpdateLastShownFrames(IReadOnlyList<CountedRef<CameraFrameData>> sceneFrames)
        {
            // Frames are matched to cameras by index, so the counts must be equal.
            if (sceneFrames.Count != CameraStorages.Count) throw new InvalidOperationException("Number of frames must be the same as the number of camera storages.");
            for (var i = 0; i < _cameraStorages.Length; i++) _cameraStorages[i].UpdateFrame(sceneFrames[i]);
            UpdateLastShownFramesInternal(sceneFrames);
        }

        /// <exception cref="ArgumentNullException"><code>measuredDisplacements</code> is <code>null</code>.</exception>
        /// <exception cref="ArgumentException">Lengths of <code>measuredDisplacements</code> and
        /// <see cref="CalibrationDisplacements"/> do not match.</exception>
        public void UpdateExtensometerCalibration(double?[] measuredDisplacements, MeasurementCalibrationAxis calibrationAxis)
        {
            if (measuredDisplacements == null) throw new ArgumentNullException("measuredDisplacements");
            // This throws a NullReferenceException rather than the documented exceptions when no
            // frame with calibration probes has been stored, because CalibrationDisplacements is
            // then null.
            if (measuredDisplacements.Length != CalibrationDisplacements.Count) throw new ArgumentException("Lengths of measuredDisplacements and CalibrationDisplacements must match!");
            
            // Single() throws unless the reference results hold exactly one calibration probe.
            var color = ((DeformedTrackedData) ReferenceComputedData).GetCalibrationProbes().Single();
            var units = new List<MeasurementCalibrationUnit>();
            // Frames where either value is missing are skipped. For example, with a probe at X =
            // 10, measured 0.5 and actual 0.48, the unit stores 10.5 against 10.48.
            for (int i = 0; i < measuredDisplacements.Length; i++)
            {
                var measured = measuredDisplacements[i];
                var actual = CalibrationDisplacements[i];
                if (measured.HasValue && actual.HasValue)
                {
                    double measuredPosition, actualPosition;
                    switch (calibrationAxis) {
                        case MeasurementCalibrationAxis.X:
                            measuredPosition = color.Position.X + measured.Value;
                            actualPosition = color.Position.X + actual.Value;
                            break;
                        case MeasurementCalibrationAxis.Y:
                            measuredPosition = color.Position.Y + measured.Value;
                            actualPosition = color.Position.Y + actual.Value;
                            break;
                        case MeasurementCalibrationAxis.Z:
                            measuredPosition = color.Position.Z + measured.Value;
                            actualPosition = color.Position.Z + actual.Value;
                            break;
                        default:
                            throw new NotSupportedException("CalibrationAxis");
                    }
                    units.Add(new MeasurementCalibrationUnit { MeasuredPosition = measuredPosition, ActualPosition = actualPosition });
                }
            }
            // At least two usable pairs are needed to build a calibration; with fewer, any
            // existing calibration is removed, and listeners are notified either way.
            ExtensometerCalibration = units.Count > 1 ? new MeasurementCalibration(units, calibrationAxis) : null;
        }

        public void LoadExtensometerCalibration(string filePath)
        {
            ExtensometerCalibration = ObjectSerializer<MeasurementCalibration>.DeserializeFromFile(filePath, immediatelyFlush : false);    // Might throw
            InvalidateGraphData();
        }

        public void ClearExtensometerCalibration()
        {
            ExtensometerCalibration = null;
            InvalidateGraphData();
        }

        /// <summary>Updates <see cref="CameraStorage.ComputedImageData"/>s from the frames in <see cref="ISceneStorage.CameraStorages"/>.</summary>
        protected abstract void UpdateLastShownFramesInternal(IReadOnlyList<CountedRef<CameraFrameData>> sceneFrames);

        internal abstract ISceneDataComputer CreateSceneComputer(IReadOnlyList<CountedRef<CameraFrameData>> refFrameData, MeasuredData measuredData, IPointFilter pointFilter, bool applyMeasurementCalibration);

        internal abstract ISceneDataPostProcessor CreateScenePostProcessor(MeasuredData measuredData, IPointFilter pointFilter, int referenceIndex, bool applyMeasurementCalibration);

        protected abstract RealTrackedData ComputeReferenceData();

        protected abstract void PostInitReferenceData();

        protected abstract void LockCoordinateSystemIfNeeded();

        /// <summary>Saves the camera calibration into scene files if scene isn't filtered.</summary>
        /// <param name="cameraIndex">Camera index to save calibration for.</param>
        /// <returns>Path the file was saved to if success, <c>null</c> otherwise.</returns>
        public abstract string SaveCameraCalibrationIfAny(int cameraIndex);

        // Mutations
        internal void AllocateSingleDataStorage()
        {
            lock (_computedDataLock)
            {
                // Scene lists and camera storages grow together by one slot so that frame indices
                // stay aligned across them.
                _computedData.Add(null);
                _computedGraphData.Add(null);
            }

            foreach (var cameraStorage in _cameraStorages) cameraStorage.AllocateSingleDataStorage();
        }

        internal void SetAllComputedData(int index, SceneComputedData data)
        {
            if (index < 0 || index >= _computedData.Count) throw new IndexOutOfRangeException("index");
            if (data == null) throw new ArgumentNullException("data");
            // Each camera must supply exactly one image result, matched by position to the camera
            // storages.
            if (data.ImageData.Count != _cameraStorages.Length) throw new ArgumentException("data");

            SetSceneComputedData(index, data.SceneData);
            for (int i = 0; i < CameraStorages.Count; i++)
            {
                _cameraStorages[i].SetComputedImageData(index, data.ImageData[i]);
            }
        }

        /// <summary>Stores scene computed data only with its <see cref="RealTrackedData.Triangles"/> unset. Use primarily for computation.</summary>
        internal void SetSceneComputedData(int index, RealTrackedData data)
        {
            if (index < 0 || index >= _computedData.Count) throw new IndexOutOfRangeException("index");
            if (data == null) throw new ArgumentNullException("data");

            // The first frame stored after a clear becomes the reference result. Later frames only
            // fill their own slot, and _referenceUpdated stays set until a clear restores computed
            // reference data.
            if (!_referenceUpdated)
            {
                _referenceGraphData = null;
                ReferenceComputedData = data;
                _referenceUpdated = true;
            }
            // The frame's graph data is built again from the new data (it may have been read, as
            // a placeholder, before the frame was computed: a snap-mode pause shows the graphs first).
            lock (_computedDataLock) { _computedData[index] = data; _computedGraphData[index] = null; }

            // An empty displacement list is created once, on the first frame that carries
            // calibration probes, and stays until the scene data is cleared.
            if (((DeformedTrackedData) data).GetCalibrationProbes().Any() && CalibrationDisplacements == null)
            {
                CalibrationDisplacements = new List<double?>();
            }
        }

        /// <summary>Assigns mutable deserialized references in the same manner as the constructor and <see cref="CreateSceneComputer"/>. Initializes all deserialized storages.</summary>
        internal virtual void SetValuesOnDeserialized(SceneFilePaths filePaths, Rectangle[] aois, int dataLength, int referenceIndex)
        {
            FilePaths = filePaths;
            PostInitReferenceData();

            CameraStorages[0].ReferenceData.AllPrimitives.ForEach(item => item.RestoreLegacyNameIfAny());
            var serializer = new ComputedDataSerializer(FilePaths);
            var polygonalAreas = CameraStorages[0].ReferenceData.GetPrimitivesOfType<ReferencePolygonalArea>();
            ComputedData loadedData = null;
            try {
                loadedData = serializer.LoadComputedDataFileIfAble(polygonalAreas) ??
                             serializer.LoadComputedDataSubdirectoryIfAble(dataLength, _cameraStorages.Length, polygonalAreas);
            } catch (Exception ex) {
                Log.Error("Failed to load computed data!", ex);
            } finally {
                // Any load failure, including a thrown exception, falls back to an all-null list
                // so the scene still opens with empty results instead of failing.
                if (loadedData == null) loadedData = new ComputedData(dataLength, _cameraStorages.Length);
            }
            // From here on the computed list always has the length of the loaded data, which is
            // either a loaded file or a fresh list of dataLength empty entries when loading failed
            // or found nothing.
            _computedData = loadedData.SceneComputedData;
            if (_computedData.Any(item => item != null)) LockCoordinateSystemIfNeeded();
            // The graph cache is rebuilt after deserialization rather than read from the file,
            // with one empty slot per frame.
            _computedGraphData = new GraphFrameData[_computedData.Count].ToList();

            // Initialize extensometers
            if (LicenseManager.RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExtensometerCalibration))
            {
                var path = FilePaths.GetExtensometerCalibrationXmlFilePath();
                if (File.Exists(path)) ExtensometerCalibration = ObjectSerializer<MeasurementCalibration>.DeserializeFromFile(path, immediatelyFlush : false);
            }
            // A reference index outside the loaded list, or pointing at a skipped frame, falls
            // back to recomputing reference data from the reference primitives.
            ReferenceComputedData = referenceIndex >= 0 && referenceIndex < _computedData.Count && _computedData[referenceIndex] != null
                ? _computedData[referenceIndex]
                : ComputeReferenceData();
            _cameraStorages.ForEach((item, id) => item.SetValuesOnDeserialized(loadedData.CameraComputedData[id]));
            // Triangles are not saved with the computed data, so they are rebuilt here after the
            // camera storages have received their image data; calling this earlier would read
            // camera data that is not yet set.
            UpdateTrianglesInComputedData();
            
            // Clear calibration displacements if there is no data at all matching
            if (CalibrationDisplacements != null && ComputedData.All(data => data == null))
            {
                CalibrationDisplacements = null;
            }
        }

        private void UpdateTrianglesInComputedData()
        {
            var areaTriangulator = new AreaTriangulator();
            var referenceData = CameraStorages[0].ReferenceData;
            for (int i = 0; i < _computedData.Count; i++)
            {
                var sceneData = _computedData[i];
                var camerasData = CameraStorages.Select(a => a.ComputedImageData[i]).ToList();
                areaTriangulator.UpdateTrianglesInComputedAreas(referenceData, sceneData, camerasData);
            }
        }

        /// <summary>
        /// Clears every graph cache and, when no frame is computed yet, rebuilds the reference data
        /// so that calibration or primitive changes show up at once.
        /// </summary>
        protected void InvalidateGraphData()
        {
            lock (_computedDataLock) _computedGraphData.ClearData();
            _referenceGraphData = null;
            _placeholderGraphData = null;
            if (ComputedData.All(item => item == null))
            {
                // Regenerate reference data in such case to apply changes
                ReferenceComputedData = ComputeReferenceData();
            }
            GraphDataChanged.SafeInvoke(this);
        }

        /// <summary>Raised when the graph data gets invalidated.</summary>
        public event EventHandler GraphDataChanged;

        /// <summary>
        /// The material is applied only to the affected stressable line, using the active preset's
        /// specimen cross-section. Removals are forwarded before the general change event.
        /// </summary>
        protected void ReferenceData_DataChanged(object sender, ReferenceTrackedDataChangedEventArgs e)
        {
            if (e.Reason == DataChangeReason.Added)
            {
                // Optimalization - only copy material if needed
                var stressable = _cameraStorages[0].ReferenceData.FindPrimitiveByTypeIndex(e.PrimitiveType, e.PrimitiveOrPolygonIndex) as IStressableLine;
                if (stressable != null)
                {
                    var preset = TestRigPresetManager.Instance.ActivePreset;
                    if (preset != null)
                    {
                        double csa = preset.SpecimenParameters.Specimen.CrossSectionArea;
                        stressable.CrossSectionArea = csa;
                    }
                }
            }
            else if (e.Reason == DataChangeReason.RemovedEverything || e.Reason == DataChangeReason.Removed)
            {
                ReferencePrimitiveRemoved.SafeInvoke(sender, e);
            }

            // During a complex operation both invalidation and the public event are deferred.
            if (e.ComplexOperationInProgress) return;
            if (e.IsPrimitiveDataChanged())
            {
                InvalidateGraphData();
            }
            ReferenceDataChanged.SafeInvoke(sender, e);
        }

        /// <summary>Always raised first when reference data are modified with <see cref="ReferenceTrackedDataChangedEventArgs"/> values
        /// converted to appropriate representation for the scene (assuming the reference data points to actual scene reference data).</summary>
        internal event EventHandler<ReferenceTrackedDataChangedEventArgs> ReferencePrimitiveRemoved;

        [System.Runtime.Serialization.OnSerialized]
        private void OnValuesSerialized(StreamingContext context)
        {
            // Computed results are written beside the scene file only when the license allows it.
            // A failure is logged and does not stop the scene from saving.
            if (LicenseManager.RegistrationManager.Instance.SaveComputedDataEnabled)
            {
                try
                {
                    var serializer = new ComputedDataSerializer(FilePaths);
                    var cameraData = _cameraStorages.Select(item => item.ComputedImageData.ToList()).ToArray();
                    var polygonalAreas = CameraStorages[0].ReferenceData.GetPrimitivesOfType<ReferencePolygonalArea>();

                    if (SettingsLocator.Instance.GetSettings<SystemSettings>().DebuggingParameters.SplitComputedDataAmongMultipleFiles)
                    {
                        serializer.SaveComputedDataSubdirectory(_computedData, cameraData, polygonalAreas);
                    }
                    else
                    {
                        serializer.SaveComputedDataFile(_computedData, cameraData, polygonalAreas);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to save computed data!", ex);
                }
            }

            // The calibration file is deleted first so that a scene without a calibration leaves
            // no stale file to reload later.
            var calibrationPath = FilePaths.GetExtensometerCalibrationXmlFilePath();
            if (File.Exists(calibrationPath)) File.Delete(calibrationPath);
            if (ExtensometerCalibration != null) ObjectSerializer<MeasurementCalibration>.Serialize(calibrationPath, ExtensometerCalibration, immediatelyFlush : false);
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // DataContract deserialization skips constructors and field initializers, so the lock
            // must be recreated here; without it every lock on the computed data would fail on a
            // null object. Camera storages are the only serialized state checked before the scene
            // is used.
            if (_cameraStorages == null) throw new NullReferenceException("_cameraStorages");
            _computedDataLock = new object();
        }
    }
}
