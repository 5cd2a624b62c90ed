/*
 * Holds all stored data of one project: the captured frames, one scene storage per configured
 * camera group, and per-frame caches of graph data, and it is serialized to and from the project
 * file with a data contract. A new project is built by one of two constructors, either empty for
 * live capture or from imported files or video. A loaded project must be finished with
 * SetValuesOnDeserialized, which rebuilds every member the contract does not carry. Frames arrive
 * through TryAddFrameStorageData, results through SetAllComputedData and SetSceneComputedData, and
 * graph data is merged lazily in GetGraphData. Clearing, reducing and reinitializing raise
 * DataClearing before and DataCleared after the change, and all three graph caches are guarded by
 * one lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository.Import;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using log4net;

namespace EvraRen.Domain.Repository
{
  /// <summary>
  /// Only members marked DataMember are written to the project file. The provider array, the graph
  /// caches and the notifier are rebuilt by SetValuesOnDeserialized after loading.
  /// </summary>
  [DataContract]
  public sealed class ProjectStorage : IFramesProvider, IDisposable
  {
    //----------------------------------------------------------------Constants & Fields

    private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

    [DataMember(Name = "FrameStorage")]
    private readonly FrameStorage _frameStorage;
    [DataMember(Name = "SceneStorages")]
    private readonly SceneStorage[] _sceneStorages;

    [DataMember(Name = "CamSyncActive")]
    private bool _camSyncActive;
    [DataMember(Name = "CamSyncParameters")]
    private CameraSyncParameters _camSyncParameters;

    [DataMember(Name = "ProjectSettings")]
    private ComputationSettings _computationSettings;

    /// <summary>
    /// Providers of extra graph data, set through SetExternalGraphDataProviders. While this is
    /// null, every external lookup yields an empty array.
    /// </summary>
    private IExternalGraphDataProvider[] _externalGraphDataProviders;
    /// <summary>
    /// Per-frame cache of graph data derived from measured data relative to the reference frame. A
    /// null slot means that frame's data has not been computed yet.
    /// </summary>
    private List<MeasuredGraphDataUnit[]> _measuredGraphData;
    /// <summary>
    /// Per-frame cache of data from the external providers. As in the measured cache, null means
    /// not yet computed.
    /// </summary>
    private List<GraphDataUnitBase[]> _externalGraphData;
    /// <summary>
    /// Per-frame cache of the full merged graph data, built by GetGraphData from scene, measured
    /// and external data.
    /// </summary>
    private List<GraphFrameData> _mergedGraphData;
    /// <summary>
    /// Queues frames whose data is not computed and passes them on as ComputedDataSet from a
    /// background thread.
    /// </summary>
    private BackgroundThreadQueuingNotifier<FramesEventArgs> _notComputedDataNotifier;

    [DataMember(Name = "PresentationSettings")]
    private PresentationSettings _presentationSettings;
    [DataMember(Name = "ProgramRevisionNumber")]
    private int _programRevisionNumber;
    [DataMember(Name = "ReferenceFrameIndex")]
    private int _referenceFrameIndexOrNegative;
    [DataMember(Name = "UniqueIdCounters")]
    private Dictionary<ProjectUniqueIdType, int> _uniqueIdCounters;

    /// <summary>
    /// Guards the three graph caches. It is recreated in OnValuesDeserialized because the data
    /// contract does not carry it.
    /// </summary>
    private object _graphDataLock = new object();

    //----------------------------------------------------------------Constructors

    internal ProjectStorage(
      string projectFilePath,
      PresentationSettings presentationSettings,
      ComputationSettings computationSettings,
      SceneSetup cameraSetup,
      CameraLibrary cameraLibrary,
      bool isCalibrationProject)
    {
      // The arguments are validated before any directory is created or any setting is registered.
      if (string.IsNullOrEmpty(projectFilePath)) { throw new ArgumentException("" + nameof(projectFilePath)); }
      if (presentationSettings == null) { throw new ArgumentNullException(nameof(presentationSettings)); }
      if (computationSettings == null) { throw new ArgumentNullException(nameof(computationSettings)); }
      if (cameraSetup == null) { throw new ArgumentNullException(nameof(cameraSetup)); }
      if (cameraLibrary == null) { throw new ArgumentNullException(nameof(cameraLibrary)); }

      FilePaths = new ProjectFilePaths(projectFilePath);
      // Directories are laid out for every camera and every group before storages that use these
      // paths are created.
      FilePaths.RecreateDirectoryStructure(cameraSetup.CameraCount, cameraSetup.GroupConfigs.Length);
      RegisterProjectSettings(presentationSettings, computationSettings);

      // This constructor starts with an empty frame storage, so the scene storages get zero data
      // slots and the graph caches start as empty lists.
      _frameStorage = new FrameStorage(cameraLibrary, cameraSetup, FilePaths);
      _sceneStorages = CreateSceneStoragesFromConfig(cameraSetup.GroupConfigs, FilePaths, 0);
      RegisterSceneStorageEvents();

      _measuredGraphData = new List<MeasuredGraphDataUnit[]>();
      _externalGraphData = new List<GraphDataUnitBase[]>();
      _mergedGraphData = new List<GraphFrameData>();
      InitBackgroundNotifier();

      // With no frames there is no reference or end frame. TryAddFrameStorageData moves the
      // reference to 0 when the first frame arrives.
      _referenceFrameIndexOrNegative = EndFrameIndexOrNegative = -1;
      IsCalibrationProject = isCalibrationProject;
    }

    internal ProjectStorage(
      string projectFilePath,
      PresentationSettings presentationSettings,
      ComputationSettings computationSettings,
      SceneSetup cameraSetup,
      DataImporter importer,
      bool importSensorDataIfAvailable)
    {
      if (string.IsNullOrEmpty(projectFilePath)) { throw new ArgumentException("" + nameof(projectFilePath)); }
      if (presentationSettings == null) { throw new ArgumentNullException(nameof(presentationSettings)); }
      if (computationSettings == null) { throw new ArgumentNullException(nameof(computationSettings)); }
      if (cameraSetup == null) { throw new ArgumentNullException(nameof(cameraSetup)); }
      if (importer == null) { throw new ArgumentNullException(nameof(importer)); }

      FilePaths = new ProjectFilePaths(projectFilePath);
      // The import source directories of all groups are passed as well, so the directory structure
      // can account for the imported material.
      FilePaths.RecreateDirectoryStructure(
        cameraSetup.CameraCount,
        cameraSetup.GroupConfigs.Length,
        cameraSetup.GroupConfigs.SelectMany(item => item.ImportSourceDirectories).ToArray());
      RegisterProjectSettings(presentationSettings, computationSettings);

      // The importer fills the frame storage. Scene storages and caches are then sized to its
      // frame count.
      _frameStorage = importer.ImportFilesOrVideo(cameraSetup, FilePaths, importSensorDataIfAvailable);
      _sceneStorages = CreateSceneStoragesFromConfig(cameraSetup.GroupConfigs, FilePaths, FrameStorage.Count);
      RegisterSceneStorageEvents();

      // A new array of the frame count turned into a list gives one null slot per frame. For
      // example, 3 frames give [null, null, null], with every slot filled lazily later.
      _measuredGraphData = new MeasuredGraphDataUnit[FrameStorage.Count][].ToList();
      _externalGraphData = new GraphDataUnitBase[FrameStorage.Count][].ToList();
      _mergedGraphData = new GraphFrameData[FrameStorage.Count].ToList();
      InitBackgroundNotifier();

      // An imported project starts with its first frame as reference and its last frame as end.
      // For example, 10 frames give reference 0 and end 9.
      _referenceFrameIndexOrNegative = 0;
      EndFrameIndexOrNegative = FrameStorage.Count - 1;
    }

    //----------------------------------------------------------------Properties

    [DataMember(EmitDefaultValue = false)]
    public bool IsCalibrationProject { get; internal set; }

    public IReadOnlyList<ISceneStorage> SceneStorages { get { return _sceneStorages; } }

    public ProjectFilePaths FilePaths { get; private set; }
    public IFrameStorage FrameStorage { get { return _frameStorage; } }
    public OpenedCameraSet CameraSet { get { return _frameStorage.CameraSet; } }
    public bool IsEmpty { get { return FrameStorage.IsEmpty; } }

    /// <summary>
    /// Index of the reference frame that measured graph data is computed against, or -1 when there
    /// is none.
    /// </summary>
    public int ReferenceFrameIndexOrNegative
    {
      get { return _referenceFrameIndexOrNegative; }
      set
      {
        // Setting the same value returns early, so computed data is not cleared for nothing.
        if (value == _referenceFrameIndexOrNegative) { return; }
        _referenceFrameIndexOrNegative = value;
        // A new reference makes computed data and measured graph data stale, so both are cleared.
        // referenceChanged is true, so the measured cache is dropped too.
        ClearAllData(false, true);
      }
    }
    public bool ReferenceDataLocked
    {
      // True when a reference frame exists and at least one scene storage already holds computed
      // data for it.
      get { return ReferenceFrameIndexOrNegative >= 0 && SceneStorages.Any(sceneStorage => sceneStorage.ComputedData[ReferenceFrameIndexOrNegative] != null); }
    }

    [DataMember(Name = "EndFrameIndex")]
    public int EndFrameIndexOrNegative { get; set; }

    [DataMember]
    public int? TimeSliceMark { get; set; }

    public int NumberOfDiscardedFrames { get; private set; }

    //----------------------------------------------------------------Methods

    public void Dispose()
    {
      // The frame storage, every scene storage and the notifier are disposed. The graph caches
      // hold no disposable state of their own.
      _frameStorage.Dispose();
      _sceneStorages.ForEach(item => { item.Dispose(); });

      _notComputedDataNotifier.Dispose();
    }

    public event EventHandler<FramesAddedEventArgs> FramesAdded;
    public event EventHandler<FramesEventArgs> ComputedDataSet;
    public event EventHandler<FramesEventArgs> PostProcessedDataSet;
    public event EventHandler<DataClearingEventArgs> DataClearing;
    public event EventHandler DataCleared;

    public bool CheckRangeForComputedData(int start, int end)
    {
      // Checks the inclusive range start..end. For example, start 2 and end 5 skip two entries and
      // take four, which checks indices 2 to 5. When end is less than start, nothing is taken and
      // the result is false.
      return SceneStorages.Any(item => item.ComputedData.Skip(start).Take(end - start + 1).Any(data => data != null));
    }

    public bool CheckMomentForComputedData(int index)
    {
      return SceneStorages.Any(item => item.ComputedData[index] != null);
    }

    public void SetAllComputedData(
      int index,
      IReadOnlyList<SceneComputedData> data,
      IReadOnlyList<CountedRef<CameraFrameData>> frames,
      bool isLive)
    {
      // The index must lie within the frame storage, and data must hold exactly one entry per
      // scene storage, in storage order.
      if (index < 0 || index >= FrameStorage.Count) { throw new IndexOutOfRangeException("" + nameof(index)); }
      if (data == null) { throw new ArgumentNullException("" + nameof(data)); }
      if (data.Count != _sceneStorages.Length) { throw new ArgumentException("" + nameof(data)); }

      for (int i = 0; i < data.Count; i++)
      {
        // A null entry leaves that scene's stored data for this frame unchanged.
        if (data[i] != null) { _sceneStorages[i].SetAllComputedData(index, data[i]); }
      }

      // The event goes out after every scene has stored its data, so handlers can read the new
      // results.
      ComputedDataSet.SafeInvoke(this, new FramesEventArgs(index, frames));
	  var testerParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
      // In a live test without recording, results after the first frame are discarded once the
      // event has gone out, as the frame storage keeps only two frames. Frame 0 is kept.
      if (isLive && testerParams.RunMode == LiveTestRunMode.RunWithoutRecording && index > 0) { ClearLastData(); }
    }

    public void SetSceneComputedData(int index, IReadOnlyList<RealTrackedData> data)
    {
      // The same checks as SetAllComputedData apply: a valid frame index and one entry per scene
      // storage.
      if (index < 0 || index >= FrameStorage.Count) { throw new IndexOutOfRangeException("" + nameof(index)); }
      if (data == null) { throw new ArgumentNullException("" + nameof(data)); }
      if (data.Count != _sceneStorages.Length) { throw new ArgumentException("" + nameof(data)); }

      for (int i = 0; i < data.Count; i++)
      {
        // Only scenes with a non-null entry get post-processed data. The others keep what they
        // have.
        if (data[i] != null) { _sceneStorages[i].SetSceneComputedData(index, data[i]); }
      }

      PostProcessedDataSet.SafeInvoke(this, new FramesEventArgs(index, null));
    }

    /// <summary>
    /// Will clear the graph data and any non referenced video data. Only use while live processing!
    /// </summary>
    private void ClearLastData()
    {
      // Each scene storage drops its data for the last frame slot. The graph caches then null
      // their last slot, which is the slot that live frames keep reusing.
      foreach (var sceneStorage in _sceneStorages)
      {
        sceneStorage.ClearLastData();
      }

      lock (_graphDataLock)
      {
        // Index Count - 1 assumes at least one slot exists. TryAddFrameStorageData allocates it
        // before any live result is stored.
        _measuredGraphData[_measuredGraphData.Count - 1] = null;
        _externalGraphData[_externalGraphData.Count - 1] = null;
        _mergedGraphData[_mergedGraphData.Count - 1] = null;
      }
    }

    public void ClearAllData(bool recomputationRunning, bool referenceChanged)
    {
      // Handlers are told before anything is removed, so they can stop reading data that is about
      // to vanish.
      DataClearing.SafeInvoke(this, new DataClearingEventArgs(false));

      // recomputationRunning is passed to each scene storage unchanged.
      foreach (var item in _sceneStorages) { item.ClearAllData(recomputationRunning); }

      // Measured graph data depends on the reference frame, so it is dropped only when the
      // reference changed. Dropping it also drops external and merged data. Otherwise only
      // external and merged data are dropped.
      if (referenceChanged) { InvalidateMeasuredGraphData(); }
      else { InvalidateExternalGraphData(); }

      DataCleared.SafeInvoke(this);
    }

    public void ClearSceneData()
    {
      // Only scene data is cleared. Measured graph data is kept, because it does not depend on
      // scene results.
      DataClearing.SafeInvoke(this, new DataClearingEventArgs(false));

      foreach (var item in _sceneStorages) { item.ClearSceneData(); }
      InvalidateExternalGraphData();

      DataCleared.SafeInvoke(this);
    }

    public void ReInitialize(bool liveTestRunning = false)
    {
      // This passes true to DataClearingEventArgs, as ReduceAndClearData does, while the two
      // data-clearing methods pass false.
      DataClearing.SafeInvoke(this, new DataClearingEventArgs(true));

      _frameStorage.ReInitialize();
      foreach (var item in _sceneStorages) { item.ClearStorage(liveTestRunning); }

      lock (_graphDataLock)
      {
        // The caches become empty lists rather than lists of nulls, matching a frame storage that
        // holds no frames.
        _measuredGraphData.Clear();
        _externalGraphData.Clear();
        _mergedGraphData.Clear();
      }

      // The project returns to the same state as a new empty project: no reference, no end, no
      // discarded frames and no time slice mark.
      _referenceFrameIndexOrNegative = EndFrameIndexOrNegative = -1;
      NumberOfDiscardedFrames = 0;
      TimeSliceMark = null;

      DataCleared.SafeInvoke(this);
    }

    public void ReduceAndClearData(IList<int> frameIndices)
    {
      DataClearing.SafeInvoke(this, new DataClearingEventArgs(true));

      // The frame storage keeps only the given frame indices. Every other store is then resized to
      // the new frame count and has its data cleared.
      _frameStorage.Reduce(frameIndices);
      foreach (var item in _sceneStorages) { item.ReduceAndClearStorage(FrameStorage.Count); }

      lock (_graphDataLock)
      {
        // Each cache is resized to the new frame count and emptied, so all graph data is
        // recomputed lazily.
        _measuredGraphData.ReduceAndClearData(FrameStorage.Count);
        _externalGraphData.ReduceAndClearData(FrameStorage.Count);
        _mergedGraphData.ReduceAndClearData(FrameStorage.Count);
      }

      // After reduction the first remaining frame becomes the reference and the last one the end.
      // For example, keeping 4 frames gives reference 0 and end 3.
      _referenceFrameIndexOrNegative = 0;
      EndFrameIndexOrNegative = FrameStorage.Count - 1;
      TimeSliceMark = null;

      DataCleared.SafeInvoke(this);
    }

    public GraphFrameData GetGraphData(int index, Type externalDataBackstop = null)
    {
      lock (_graphDataLock)
      {
        // The index is checked inside the lock, so the cache cannot shrink between the check and
        // the lookup.
        if (index < 0 || index >= _mergedGraphData.Count) { throw new IndexOutOfRangeException("" + nameof(index)); }

        if (_mergedGraphData[index] == null)
        {
          // Graph data is merged in a fixed order: each scene storage first, then measured data,
          // then external data.
          GraphFrameData frameData = new GraphFrameData();
          foreach (var sceneStorage in SceneStorages)
          {
            frameData.Merge(sceneStorage.GetGraphData(index));
          }
          frameData.Merge(GetMeasuredGraphData(index));
          frameData.Merge(GetExternalGraphData(index, externalDataBackstop));

          // A backstop leaves out some providers, so this partial result is returned without
          // caching. The cache therefore only ever holds the full data set.
          if (externalDataBackstop != null) { return frameData; }

          _mergedGraphData[index] = frameData;
        }

        // A clone is returned, so callers can change their copy without touching the cached entry.
        return _mergedGraphData[index].Clone();
      }
    }

    /// <summary>
    /// The reference frame's graph data is merged in the same order as GetGraphData, but it is
    /// never cached.
    /// </summary>
    public GraphFrameData GetReferenceGraphData(Type externalDataBackstop = null)
    {
      var frameData = new GraphFrameData();
      foreach (var sceneStorage in SceneStorages)
      {
        frameData.Merge(sceneStorage.GetReferenceGraphData());
      }
      frameData.Merge(GetReferenceMeasuredGraphData());
      frameData.Merge(GetReferenceExternalGraphData(externalDataBackstop));
      return frameData;
    }

    public ReferencePrimitiveBase[] GetReferencePrimitives()
    {
      // Only the first camera storage of each scene is read for reference primitives. The
      // primitives of all scenes are combined into one array.
      return SceneStorages.SelectMany(sceneStorage => sceneStorage.CameraStorages[0].ReferenceData.AllPrimitives).ToArray();
    }

    //----------------------------------------------------------------Internal methods

    public void TryAddFrameStorageData(MeasuredData measuredData, CountedRef<CameraFrameData>[] cameraFrameData, bool batchFinished, bool saveOnly)
    {
      // The count is taken before the add, so the allocation rule below sees how many frames
      // existed before this one.
      int oldFrameDataCount = _frameStorage.Count;
      bool wasAdded = _frameStorage.TryAddFrameData(measuredData, cameraFrameData, saveOnly);

      // If the frame storage rejects the frame, no slots are allocated and no event is raised.
      if (!wasAdded) { return; }

      var testerParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
      // During a live test without recording, new slots are allocated only while fewer than two
      // frames exist (the frame storage keeps two). After that, every frame reuses the last slot, which ClearLastData empties after
      // each result. Saving or running outside a live test allocates one slot per added frame.
      if (oldFrameDataCount < 2 || testerParams.RunMode != LiveTestRunMode.RunWithoutRecording || saveOnly)
      {
        foreach (var sceneStorage in _sceneStorages)
        {
          sceneStorage.AllocateSingleDataStorage();
        }
        lock (_graphDataLock)
        {
          _measuredGraphData.Add(null);
          _externalGraphData.Add(null);
          _mergedGraphData.Add(null);
        }
        // Math.Max turns a missing reference (-1) into 0 once the first frame has a slot. An
        // existing reference stays where it is.
        _referenceFrameIndexOrNegative = Math.Max(0, _referenceFrameIndexOrNegative);
        // In live mode without recording, this line runs only for the first two frames, so the end
        // index stays at 1 after that.
        EndFrameIndexOrNegative = _frameStorage.Count - 1;
      }

      // A frame that is only saved raises no event and is not counted as discarded.
      if (saveOnly) { return; }

      // This counts every frame added during a live test without recording, including the first
      // two that got their own slots.
      if (testerParams.RunMode == LiveTestRunMode.RunWithoutRecording) { NumberOfDiscardedFrames++; }

      // If data was already computed for this frame, listeners get FramesAdded at the end index,
      // and the notifier is bypassed.
      if (testerParams.DataComputed)
      {
        FramesAdded.SafeInvoke(this, new FramesAddedEventArgs(EndFrameIndexOrNegative, batchFinished, true));
        return;
      }

      // A frame is queued only while the queue has room. Otherwise it is not announced as
      // ComputedDataSet at all.
      if (_notComputedDataNotifier.Count < _notComputedDataNotifier.Capacity)
      {
        var data = new FramesEventArgs(EndFrameIndexOrNegative, cameraFrameData.CopyOrNull());
        _notComputedDataNotifier.NotifyNonBlocking(data);
      }
    }

    public void InvalidateMeasuredGraphData()
    {
      lock (_graphDataLock)
      {
        // Measured data depends on the reference, and external and merged data are built on top of
        // it, so all three are dropped together.
        _measuredGraphData.ClearData();
        InvalidateExternalGraphData();
      }
    }

    public void InvalidateExternalGraphData()
    {
      lock (_graphDataLock)
      {
        // Merged data contains external data, so both are dropped together. Measured data is kept.
        _externalGraphData.ClearData();
        _mergedGraphData.ClearData();
      }
    }

    public void WaitForNotifierToFinishAfterTest()
    {
      // This polls every 100 ms and blocks the caller until the queue is empty. It has no time
      // limit.
      while (_notComputedDataNotifier.Count > 0) { Thread.Sleep(100); }
    }

    internal ISceneDataComputer[] CreateSceneComputers(
      IReadOnlyList<CountedRef<CameraFrameData>> frames,
      int referenceFrameMomentIndex)
    {
      // The result has one entry per scene storage at the same index. A scene with an empty
      // reference gets null.
      ISceneDataComputer[] result = new ISceneDataComputer[_sceneStorages.Length];

      for (int i = 0; i < _sceneStorages.Length; i++)
      {
        if (!_sceneStorages[i].ReferenceEmpty)
        {
          // Only the frames of this scene's cameras are picked from the full frame list, using the
          // indices the frame storage gives for scene i.
          var framesOfScene = FrameStorage.GetCameraFrameIndices(i).Select(frameId => frames[frameId]).ToArray();
          var measured = FrameStorage.GetMeasuredData(referenceFrameMomentIndex);
          // Each scene gets its own filter instance, so rolling filter state is never shared
          // between scenes.
          var filter = CreatePointFilter();
          // Calibration projects pass false as the last argument and also get an identity filter
          // from CreatePointFilter.
          result[i] = _sceneStorages[i].CreateSceneComputer(framesOfScene, measured, filter, !IsCalibrationProject);
        }
      }

      return result;
    }

    internal ISceneDataPostProcessor[] CreateScenePostProcessors(int referenceFrameMomentIndex)
    {
      ISceneDataPostProcessor[] result = new ISceneDataPostProcessor[_sceneStorages.Length];

      for (int i = 0; i < _sceneStorages.Length; i++)
      {
        if (!_sceneStorages[i].ReferenceEmpty)
        {
          // The measured data of the reference moment is looked up again for each scene that has a
          // reference.
          var measured = FrameStorage.GetMeasuredData(referenceFrameMomentIndex);
          var filter = CreatePointFilter();
          result[i] = _sceneStorages[i].CreateScenePostProcessor(measured, filter, referenceFrameMomentIndex, !IsCalibrationProject);
        }
      }

      return result;
    }

    internal void TryToCreateCameraSet(CameraLibrary cameraLibrary)
    {
      // The frame storage may still have no camera set after this call, for example when no
      // matching cameras are found, so the null check follows.
      _frameStorage.TryToCreateCameraSet(cameraLibrary);

      if (CameraSet != null)
      {
        try
        {
          // The sync state restored from the project file is applied, or default parameters when
          // none were stored. A failure here is swallowed, so ValidateDeviceCameraInfos still
          // runs.
          SetCameraSynchronization(_camSyncActive, _camSyncParameters ?? new CameraSyncParameters());
        }
        catch (Exception)
        {
        }
        _frameStorage.ValidateDeviceCameraInfos();
      }
    }

    internal void SetCameraSynchronization(bool enableSync, CameraSyncParameters camSyncParams)
    {
      // A camera set must exist before synchronization can be changed.
      if (CameraSet == null) { throw new NullReferenceException(nameof(CameraSet)); }

      CameraParameters camParams = SettingsLocator.Instance.GetSettings<SystemSettings>().CameraParameters;

      // Only in master-slave mode is the chosen master camera moved into each property group that
      // contains it.
      bool isMasterCamOutMode = camSyncParams.Mode == CameraSyncMode.MasterSlave;

      foreach (var propCamSet in CameraSet.PropertyCameras)
      {
        bool containsSelectedMasterCam = propCamSet.ContainsMasterCamera(camSyncParams.MasterCameraId);
        if (isMasterCamOutMode && containsSelectedMasterCam)
        {
          propCamSet.ChangeMasterCameraInGroup(camSyncParams.MasterCameraId);
        }
      }

      // The trigger parameters for master and slave cameras come from the system settings, not
      // from the project.
      CameraSet.SyncedCameras.SetCameraSynchronization(
        enableSync, camSyncParams, camParams.MasterCameraTriggerParameters, camParams.SlaveCameraTriggerParameters);
    }

    internal void ChangeFilePaths(string newProjectFilePath, bool copyProjectNotes)
    {
      // The old notes path is read before FilePaths is replaced, because afterwards it would point
      // into the new location.
      var oldRtfFilePath = FilePaths.NotesRtfFilePath;

      FilePaths = new ProjectFilePaths(newProjectFilePath);
      FilePaths.RecreateDirectoryStructure(_frameStorage.NumberOfCameras, _sceneStorages.Length);

      if (copyProjectNotes && File.Exists(oldRtfFilePath))
      {
        // File.Copy without an overwrite flag throws if a notes file already exists at the new
        // path.
        File.Copy(oldRtfFilePath, FilePaths.NotesRtfFilePath);
      }

      _frameStorage.ChangeFilePaths(FilePaths);
      // Each scene storage gets new paths built from its position in the storage array.
      _sceneStorages.ForEach((item, id) => item.ChangeFilePaths(new SceneFilePaths(id, FilePaths)));
    }

    internal void SetExternalGraphDataProviders(params IExternalGraphDataProvider[] externalGraphDataProviders)
    {
      _externalGraphDataProviders = externalGraphDataProviders;
    }

    internal void SetValuesOnDeserialized(string projectFilePath)
    {
      // A project saved without frames gets no reference and no end index, whatever values were
      // stored.
      if (FrameStorage.Count == 0) { _referenceFrameIndexOrNegative = EndFrameIndexOrNegative = -1; }

      // The id counters restored from the file are handed back to the id service, so new ids
      // continue from the saved counts.
      UniqueIdService.Instance.ProjectIdProvider.SetUniqueIdTypeCounter(_uniqueIdCounters);
      FilePaths = new ProjectFilePaths(projectFilePath);
      RegisterProjectSettings(_presentationSettings, _computationSettings);

      _frameStorage.ChangeFilePaths(FilePaths);
      // Each scene storage needs its file paths, its camera AOIs, the frame count and the
      // reference index before it can be used.
      _sceneStorages.ForEach((item, id) => item.SetValuesOnDeserialized(new SceneFilePaths(id, FilePaths), GetSceneAois(id), _frameStorage.Count, ReferenceFrameIndexOrNegative));
      // Event handlers are not serialized, so they must be registered again on every load.
      RegisterSceneStorageEvents();

      // The caches are rebuilt as one null slot per frame, exactly as in the import constructor.
      _measuredGraphData = new MeasuredGraphDataUnit[FrameStorage.Count][].ToList();
      _externalGraphData = new GraphDataUnitBase[FrameStorage.Count][].ToList();
      _mergedGraphData = new GraphFrameData[FrameStorage.Count].ToList();
      InitBackgroundNotifier();
    }

    //----------------------------------------------------------------Private methods

    private Rectangle[] GetSceneAois(int sceneIndex)
    {
      // One AOI is returned per camera storage of the scene. A camera without info keeps a
      // default, empty Rectangle.
      int n = SceneStorages[sceneIndex].CameraStorages.Count;
      Rectangle[] aoIs = new Rectangle[n];

      for (int i = 0; i < n; i++)
      {
        var infos = FrameStorage.GetCameraInfo(sceneIndex, i);
        if (infos != null) { aoIs[i] = infos.AOI; }
      }

      return aoIs;
    }

    private IPointFilter CreatePointFilter()
    {
      // Calibration projects always use the identity filter and ignore the filtering settings.
      if (IsCalibrationProject) { return new PointIdentityFilter(); }

      var pointFilteringParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().PointFilteringParameters;

      switch (pointFilteringParams.FilterType)
      {
        case FilterType.Disabled:
          return new PointIdentityFilter();
        case FilterType.Averaging:
          // Averaging and Gaussian filters place the result at the centre of the time window.
          return new RollingPointFilter(
            pointFilteringParams.FilteredTimeWindowSize,
            pointFilteringParams.FilterOnlyValidSamples,
            new AveragingValueFilter(),
            RollingPointFilter.TargetTimeSource.WindowCenter);
        case FilterType.GaussianSmoothing:
          // The Gaussian width is one sixth of the window size. For example, a window of 30 gives
          // 5.0.
          return new RollingPointFilter(
            pointFilteringParams.FilteredTimeWindowSize,
            pointFilteringParams.FilterOnlyValidSamples,
            new GaussianSmoothingValueFilter(pointFilteringParams.FilteredTimeWindowSize / 6.0),
            RollingPointFilter.TargetTimeSource.WindowCenter);
        case FilterType.BatchesAveraging:
          // Batch averaging uses only the valid-samples flag, not a window size.
          return new BatchesAveragingFilter(pointFilteringParams.FilterOnlyValidSamples);
        case FilterType.LinearPolynomialFit:
          // The polynomial fits of degree 1, 2 and 3 place the result at the last measured time
          // instead of the window centre.
          return new RollingPointFilter(
            pointFilteringParams.FilteredTimeWindowSize,
            pointFilteringParams.FilterOnlyValidSamples,
            new PolynomFittingValueFilter(1),
            RollingPointFilter.TargetTimeSource.LastMeasuredTime);
        case FilterType.QuadraticPolynomialFit:
          return new RollingPointFilter(
            pointFilteringParams.FilteredTimeWindowSize,
            pointFilteringParams.FilterOnlyValidSamples,
            new PolynomFittingValueFilter(2),
            RollingPointFilter.TargetTimeSource.LastMeasuredTime);
        case FilterType.CubicPolynomialFit:
          return new RollingPointFilter(
            pointFilteringParams.FilteredTimeWindowSize,
            pointFilteringParams.FilterOnlyValidSamples,
            new PolynomFittingValueFilter(3),
            RollingPointFilter.TargetTimeSource.LastMeasuredTime);
        default:
          // A filter type without a case here makes the method throw rather than fall back to a
          // default.
          throw new InvalidOperationException("" + nameof(FilterType));
      }
    }

    private MeasuredGraphDataUnit[] GetMeasuredGraphData(int index)
    {
      lock (_graphDataLock)
      {
        if (index < 0 || index >= _measuredGraphData.Count) { throw new IndexOutOfRangeException("" + nameof(index)); }

        if (_measuredGraphData[index] == null)
        {
          // Measured graph data for any frame is computed relative to the measured data of the
          // current reference frame.
          var referenceMeasuredData = _frameStorage.GetMeasuredData(ReferenceFrameIndexOrNegative);
          var measuredData = _frameStorage.GetMeasuredData(index);
          _measuredGraphData[index] = measuredData.GetGraphData(referenceMeasuredData);
        }

        return _measuredGraphData[index];
      }
    }

    private MeasuredGraphDataUnit[] GetReferenceMeasuredGraphData()
    {
      // Without frames or without a reference frame, an empty graph data set is returned instead
      // of looking up an index.
      if (IsEmpty || ReferenceFrameIndexOrNegative < 0) { return MeasuredData.GetEmptyGraphData(); }

      return GetMeasuredGraphData(ReferenceFrameIndexOrNegative);
    }

    private GraphDataUnitBase[] GetExternalGraphData(int index, Type backstop)
    {
      lock (_graphDataLock)
      {
        if (index < 0 || index >= _externalGraphData.Count) { throw new IndexOutOfRangeException("" + nameof(index)); }
        // Without providers there is nothing to cache, so an empty array is returned each time.
        if (_externalGraphDataProviders == null) { return new GraphDataUnitBase[0]; }

        if (_externalGraphData[index] == null)
        {
          // TakeWhile stops at the first provider whose type equals the backstop, so that provider
          // and all after it are left out. For example, with providers [A, B, C] and backstop
          // typeof(B), only A is used. A null backstop matches no provider, so all of them are
          // used.
          var internalData = _externalGraphDataProviders
            .TakeWhile(item => item.GetType() != backstop)
            .SelectMany(item => item.GetGraphData(index, index == ReferenceFrameIndexOrNegative)).ToArray();

          // As in GetGraphData, a partial result from a backstop is never stored in the cache.
          if (backstop != null) { return internalData; }

          _externalGraphData[index] = internalData;
        }

        return _externalGraphData[index];
      }
    }

    private GraphDataUnitBase[] GetReferenceExternalGraphData(Type backstop)
    {
      if (_externalGraphDataProviders == null) { return new GraphDataUnitBase[0]; }

      // The reference data is built fresh on each call with the same backstop rule, and the
      // providers are told it is the reference.
      return _externalGraphDataProviders
        .TakeWhile(item => item.GetType() != backstop)
        .SelectMany(item => item.GetGraphData(ReferenceFrameIndexOrNegative, true)).ToArray();
    }

    private void RegisterSceneStorageEvents()
    {
      foreach (var item in _sceneStorages)
      {
        item.GraphDataChanged += SceneStorage_GraphDataChanged;
        item.ReferencePrimitiveRemoved += SceneStorage_ReferencePrimitiveRemoved;
      }
    }

    private void SceneStorage_GraphDataChanged(object sender, EventArgs e)
    {
      // Providers refresh their source indices first, so the lazy rebuild after the invalidation
      // reads current scene data.
      _externalGraphDataProviders?.ForEach(item => { item.UpdateSourceGraphDataIndices(); });
      InvalidateExternalGraphData();
    }

    private void SceneStorage_ReferencePrimitiveRemoved(object sender, ReferenceTrackedDataChangedEventArgs e)
    {
      if (e.Reason == DataChangeReason.Removed)
      {
        // When the last reference primitive of a type is removed, that type's id counter is reset,
        // so numbering starts over.
        if (GetReferencePrimitives().All(item => item.Type != e.PrimitiveType))
        {
          var uniqueIdType = ReferencePrimitiveBase.PrimitiveToUniqueIdTypeMap[e.PrimitiveType];
          UniqueIdService.Instance.ProjectIdProvider.ResetUniqueIdTypeCounter(uniqueIdType);
        }
      }
      else if (e.Reason == DataChangeReason.RemovedEverything)
      {
        // When everything is removed, each primitive type that has an id type and no remaining
        // primitive gets its counter reset.
        var primitives = GetReferencePrimitives();
        foreach (PrimitiveType type in Enum.GetValues(typeof(PrimitiveType)))
        {
          // Kinds with no id type (None, and the overlay kinds Circle and GaugeLine) are skipped.
          if (ReferencePrimitiveBase.PrimitiveToUniqueIdTypeMap.ContainsKey(type) && primitives.All(item => item.Type != type))
          {
            var uniqueIdType = ReferencePrimitiveBase.PrimitiveToUniqueIdTypeMap[type];
            UniqueIdService.Instance.ProjectIdProvider.ResetUniqueIdTypeCounter(uniqueIdType);
          }
        }
      }
    }

    private void InitBackgroundNotifier()
    {
      // The lambda passed at construction disposes the frames held by an event argument.
      _notComputedDataNotifier = new BackgroundThreadQueuingNotifier<FramesEventArgs>(
        "ProjectStorage",
        1,
        e =>
        {
          var frames = e.Frames.AsDisposableOrNull();
          frames.Dispose();
        });

      // Each queued item is raised as ComputedDataSet from the notifier, so handlers may run on a
      // background thread.
      _notComputedDataNotifier.BackgroundNotice += (s, e) =>
      {
        ComputedDataSet.SafeInvoke(this, e);
      };
    }

    //--------Serialization

    [OnSerializing]
    private void OnValuesSerializing(StreamingContext context)
    {
      // The current assembly revision, the global settings and the id counters are taken just
      // before saving, so the file holds the state in use at that moment.
      _programRevisionNumber = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;
      _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
      _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
      _uniqueIdCounters = UniqueIdService.Instance.ProjectIdProvider.GetUniqueIdTypeCounter();

      if (CameraSet != null)
      {
        // The sync state is read from the open cameras, so TryToCreateCameraSet can restore it
        // after loading.
        _camSyncActive = CameraSet.SyncedCameras.IsSyncActive;
        _camSyncParameters = CameraSet.SyncedCameras.CurrentSyncParameters;

        try
        {
          // The property camera group at scene index i is matched to scene storage i, and its
          // cameras are matched by position to the scene's camera infos.
          for (int i = 0; i < SceneStorages.Count; i++)
          {
            var propSet = CameraSet.PropertyCameras[i];
            for (int commonIndex = 0; commonIndex < SceneStorages[i].CameraStorages.Count; commonIndex++)
            {
              var deviceInfo = this.FrameStorage.GetCameraInfo(i, commonIndex);

              // Each camera property is copied only when the group reports that feature as
              // supported while open.
              if (propSet.SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.FPS))
              {
                deviceInfo.RequestedFPS = propSet.FPS.Value;
              }

              if (propSet.SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.ShutterMs))
              {
                deviceInfo.ShutterMs = propSet.ShutterMs.Value;
              }

              if (propSet.SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.GainISO))
              {
                deviceInfo.GainIso = propSet.GainISO.Value;
              }

              if (propSet.SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.AoiSize))
              {
                deviceInfo.AOI = propSet.Cameras[commonIndex].AOI;
              }

              // Thermal settings are stored only for cameras that implement IInfraCamera.
              if (propSet.Cameras[commonIndex] is IInfraCamera infraCamera)
              {
                deviceInfo.ThermalCameraInfo = new ThermalCameraInfo(
                  infraCamera.ShownTemperatures,
                  infraCamera.UsedCalibrationFilePath)
                {
                  AmbientTemperature = infraCamera.AmbientTemperature,
                  AtmosphereTemperature = infraCamera.AtmosphereTemperature,
                  Emissivity = infraCamera.Emissivity,
                  Transmittance = infraCamera.Transmittance
                };
              }
            }
          }
        }
        catch (Exception ex)
        {
          // A failure while reading camera info is logged and not rethrown, so saving continues
          // without the missing values.
          _log.Error("Failed to retrieve camera info!", ex);
        }
      }
    }

    [OnDeserialized]
    private void OnValuesDeserialized(StreamingContext context)
    {
      // Files that lack any settings or counters get defaults, so later code never sees null here.
      if (_presentationSettings == null)
      {
        _presentationSettings = new PresentationSettings();
      }
      if (_computationSettings == null)
      {
        _computationSettings = new ComputationSettings();
      }
      if (_uniqueIdCounters == null)
      {
        _uniqueIdCounters = new Dictionary<ProjectUniqueIdType, int>();
      }
      // Obsolete keys are removed by walking the index backwards with ElementAt, because removing
      // entries while enumerating a Dictionary throws.
      for (int i = _uniqueIdCounters.Count - 1; i >= 0; i--)
      {
        var pair = _uniqueIdCounters.ElementAt(i);
        if (pair.Key.IsEnumObsolete())
        {
          _uniqueIdCounters.Remove(pair.Key);
        }
      }

      // Both storages are required. A file without them fails to load here.
      if (_frameStorage == null) { throw new NullReferenceException("" + nameof(_frameStorage)); }
      if (_sceneStorages == null) { throw new NullReferenceException("" + nameof(_sceneStorages)); }

      // Data contract deserialization runs no constructor or field initializer, so the lock object
      // must be created here.
      _graphDataLock = new object();
    }

    //--------Static

    public void ImportProjectSettings()
    {
      // Both settings objects must be present before they can be copied into the global settings.
      if (_presentationSettings == null || _computationSettings == null)
      {
        throw new InvalidOperationException("The storage does not coontain any settings to import!");
      }

      // The project's settings are copied into the global instances and then committed, in
      // presentation-then-computation order.
      SettingsLocator.Instance.GetSettings<PresentationSettings>().AssignFrom(_presentationSettings);
      SettingsLocator.Instance.GetSettings<ComputationSettings>().AssignFrom(_computationSettings);
      SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
      SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
    }

    private static void RegisterProjectSettings(
      PresentationSettings presentationSettings,
      ComputationSettings computationSettings)
    {
      // Both settings objects are registered with the settings locator, presentation settings
      // first.
      SettingsLocator.Instance.RegisterSettings(presentationSettings);

      SettingsLocator.Instance.RegisterSettings(computationSettings);
    }

    private static SceneStorage[] CreateSceneStoragesFromConfig(
      SceneGroupConfig[] groupConfigs,
      ProjectFilePaths filePaths,
      int dataLength)
    {
      var sceneStorages = new List<SceneStorage>();
      // The loop index i is the group index and is used for the scene's file paths, even when
      // earlier groups produced no storage.
      for (int i = 0; i < groupConfigs.Length; i++)
      {
        SceneFilePaths sceneFilePaths = new SceneFilePaths(i, filePaths);
        switch (groupConfigs[i].Type)
        {
          // A Null group adds no storage, so the result can be shorter than groupConfigs.
          case SceneGroupConfigType.Null:
            break;
          case SceneGroupConfigType.Mono:
            sceneStorages.Add(new Scenes.MonoSceneStorage(sceneFilePaths, dataLength));
            break;
          case SceneGroupConfigType.Stereo:
            sceneStorages.Add(new Scenes.StereoSceneStorage(sceneFilePaths, dataLength));
            break;
          case SceneGroupConfigType.StitchedMono:
            // A stitched mono scene also needs the number of cameras in its group.
            sceneStorages.Add(new Scenes.StitchedMonoSceneStorage(sceneFilePaths, dataLength, groupConfigs[i].CameraCount));
            break;
          default:
            // An unknown group type stops creation with an exception.
            throw new ArgumentException("Specified group type is not supported.");
        }
      }

      return sceneStorages.ToArray();
    }
  }
}
