/*
 * Keeps the recorded moments of a multi-camera capture: for each moment a MeasuredData record and
 * the per-camera frame file paths, which are stored relative to the project directory when this
 * class wrote or copied them. New frames enter through TryAddFrameData, which makes them the
 * single cached moment and, when saving is on or forced, queues an asynchronous image write on a
 * bounded task queue. Readers call GetFrameData, which serves the cached moment or loads another
 * moment from disk into the cache. _cacheLock guards the cache and _dataLock guards the moment
 * list. The copy and rename methods move or convert image files and rewrite the stored paths,
 * reporting progress through SavingProgressChanged.
 */
namespace EvraRen.Domain.Repository
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Cameras;
    using DataTypes;
    using DataTypes.Settings;
    using log4net;
    using SharedCvTypes;
    using Utilities;
    using Utilities.DomainTools;

    /// <summary>
    /// Only the DataMember members are persisted; the locks, cache, camera set, file paths and
    /// saving queue are runtime state that OnValuesDeserialized and the constructors rebuild.
    /// </summary>
    [DataContract]
    public sealed class FrameStorage : IFrameStorage
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Not readonly because OnValuesDeserialized must assign both locks again: data contract
        /// deserialization skips field initializers, so they would otherwise be null.
        /// </summary>
        private object _cacheLock = new object();
        private object _dataLock = new object();
        /// <summary>
        /// -1 means no moment is cached; GetFrameData compares the requested momentIndex with this
        /// value.
        /// </summary>
        private int _indexOfCachedFrameData = -1;

        /// <summary>
        /// One entry per moment in recording order; an entry's FramePaths is null when that
        /// moment's frames were not saved.
        /// </summary>
        private List<FrameStorageData> _data;
        // Saved as a copy taken under the data lock: a stopping live test saves the project while
        // the recorder still adds frames.
        [DataMember(Name = "Data")]
        private List<FrameStorageData> SavedData { get { lock (_dataLock) { return new List<FrameStorageData>(_data); } } set { _data = value; } }
        /// <summary>
        /// Indexed [scene][camera]. It stays null for a storage built from existing data, and
        /// GetCameraInfo and TryToCreateCameraSet check for that.
        /// </summary>
        [DataMember(Name = "DeviceCameraInfos")]
        private readonly DeviceCameraInfo[][] _deviceCameraInfos;
        /// <summary>
        /// For each scene, the indices into a moment's per-camera frame array; e.g. a mapping of
        /// [[0,1],[2]] gives scene 1 only the third camera's frame.
        /// </summary>
        [DataMember(Name = "StorageIdMapping")]
        private readonly int[][] _storageIdMapping;
        /// <summary>
        /// Frames of the moment at _indexOfCachedFrameData, one slot per camera; a slot is null
        /// when that frame could not be loaded.
        /// </summary>
        private CountedRef<CameraFrameData>[] _cachedFrameData;

        /// <summary>
        /// With EmitDefaultValue off, a count of zero is not written.
        /// </summary>
        [DataMember(Name = "DroppedFrames", EmitDefaultValue = false)]
        private int _droppedFrames = 0;

        private ProjectFilePaths _filePaths;
        /// <summary>
        /// Bounded queue of background image writes, capped by MaximumSavingBufferSize;
        /// TryAddFrameData fills it and WaitForBufferToEmpty drains it.
        /// </summary>
        private LimitedQueueOfOptionalTasks _imageSavingTasks;

        /// <summary>
        /// Shared by both public constructors: it stores the paths and scene mapping, which must
        /// not be null, and creates the saving queue.
        /// </summary>
        private FrameStorage(ProjectFilePaths filePaths, int[][] storageIdMapping)
        {
            if (storageIdMapping == null)
            {
                throw new ArgumentNullException("storageIdMapping");
            }

            _filePaths = filePaths;
            _storageIdMapping = storageIdMapping;
            InitializeImageSavingTaks();
        }

        // Constructor that initializes a new instance of FrameStorage based on provided camera library.
        // This constructor is used when newly created project is analyzed.
        public FrameStorage(CameraLibrary cameraLibrary, SceneSetup cameraSetup, ProjectFilePaths filePaths)
            : this(filePaths, cameraSetup.GroupIdMapping)
        {
            if (cameraLibrary == null)
            {
                throw new ArgumentNullException("cameraLibrary");
            }

            _data = new List<FrameStorageData>();
            _deviceCameraInfos = cameraSetup.ExtractCameraInfos();
            
            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            var bufferSize = systemSettings.CameraParameters.CameraFrameInputBufferSize;
            // Opens the cameras described by the extracted infos, using the configured input
            // buffer size.
            this.CameraSet = OpenedCameraSet.CreateForSpecifiedCameras(cameraLibrary, _deviceCameraInfos, bufferSize, false);
            this.CameraSet.SetComputerTimestampCorrectionEnabled(systemSettings.CameraParameters.SystemTimestampCorrectionEnabled);
            
            // Observe settings changes.
            systemSettings.PropertyChanged += SystemSettings_PropertyChanged;

            // Every frame array passed to TryAddFrameData must have exactly this many entries.
            this.NumberOfCameras = this.CameraSet.MultiCamera.CameraCount;
        }

        // Constructor that initializes a new instance of FrameStorage based on provided data instances.
        // This constructor is used when already existing project is opened.
        public FrameStorage(FrameStorageData[] data, int[][] storageIdMapping, ProjectFilePaths filePaths)
            : this(filePaths, storageIdMapping)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // At least one moment is required because the camera count is read from the first
            // moment's paths.
            if (data.Length == 0)
            {
                throw new ArgumentException("data");
            }

            _data = new List<FrameStorageData>(data);
            this.NumberOfCameras = data[0].FramePaths.Count;

            DiscardWrongCameraTimes();
        }

        public OpenedCameraSet CameraSet { get; private set; }

        /// <summary>
        /// Throws while saves are still queued, so callers must run WaitForBufferToEmpty first;
        /// only then are the camera set and the cached frames released.
        /// </summary>
        public void Dispose()
        {
            if (_imageSavingTasks.Size > 0)
            {
                throw new InvalidOperationException("Cannot dispose FrameStorage that is still saving images.");
            }

            RemoveCameraSetIfAny();
            RemoveCachedFrameDataIfAny();
        }

        /// <summary>
        /// Serialized through its private setter, so a reopened project keeps its camera count
        /// without opening any camera.
        /// </summary>
        [DataMember]
        public int NumberOfCameras { get; private set; }
        public int Count { get { lock (_dataLock) { return _data.Count; } } }
        public int BatchCount
        {
            get
            {
                lock (_dataLock)
                {
                    if (_data.Count == 0)
                    {
                        return 0;
                    }

                    // Read from the last moment alone; e.g. a last BatchId of 3 gives 4.
                    return _data.Last().MeasuredData.BatchId + 1;
                }
            }
        }
        public bool IsEmpty { get { return this.Count == 0; } }
        public bool IsBufferEmpty { get { return _imageSavingTasks.Size == 0; } }

        public event EventHandler<FailedEventArgs> FramesSavingFailedAsync;
        public event EventHandler<IdentifiedProgressEventArgs> SavingProgressChanged;

        /// <summary>
        /// The caller owns and disposes the returned list. On a miss, the requested moment's frames
        /// are loaded from disk and replace the cache, so alternating between two moments reloads
        /// each time.
        /// </summary>
        public DisposableIList<CountedRef<CameraFrameData>> GetFrameData(int momentIndex)
        {
            lock (_cacheLock)
            {
                // Also hits when the cached moment was unsaved, so repeated requests for it are
                // answered without reading paths again.
                if (momentIndex == _indexOfCachedFrameData)
                {
                    return _cachedFrameData.CopyOrNull().AsDisposableOrNull();
                }
                else
                {
                    // Throws ArgumentException for an out-of-range index before any cache change.
                    var paths = GetFullFramePaths(momentIndex);
                    if (paths != null)
                    {
                        LoadFrameDataToCache(paths);
                    }
                    else
                    {
                        // Null is returned if frames of this moment were not saved. In that case
                        // we return null also (because cached frame data are obsolete too).
                        RemoveCachedFrameDataIfAny();
                    }

                    // Recorded in both branches, so the null cache of an unsaved moment is
                    // remembered as well.
                    _indexOfCachedFrameData = momentIndex;
                    return _cachedFrameData.CopyOrNull().AsDisposableOrNull();
                }
            }
        }

        public DisposableIList<CountedRef<CameraFrameData>> GetFrameData(int momentIndex, int sceneIndex)
        {
            if (sceneIndex < 0 || sceneIndex >= _storageIdMapping.Length)
            {
                throw new ArgumentOutOfRangeException("sceneIndex");
            }

            // Each selected frame is copied before the using block disposes the moment-wide list,
            // so the returned list holds its own references.
            using (var frames = GetFrameData(momentIndex))
            {
                return frames == null ? null : _storageIdMapping[sceneIndex].Select(frameId => frames[frameId].CopyOrNull()).ToArray().AsDisposable();
            }
        }

        public IReadOnlyList<int> GetCameraFrameIndices(int sceneIndex)
        {
            // No range check here; an invalid sceneIndex throws IndexOutOfRangeException from the
            // array.
            return _storageIdMapping[sceneIndex];
        }

        public MeasuredData GetMeasuredData(int momentIndex)
        {
            lock (_dataLock)
            {
                if (momentIndex < 0 || momentIndex >= _data.Count)
                {
                    throw new ArgumentException("momentIndex");
                }

                return _data[momentIndex].MeasuredData;
            }
        }

        public IReadOnlyList<string> GetFullFramePaths(int momentIndex)
        {
            lock (_dataLock)
            {
                if (momentIndex < 0 || momentIndex >= _data.Count)
                {
                    throw new ArgumentException("momentIndex");
                }

                var framePaths = _data[momentIndex].FramePaths;
                // Relative entries are joined with ProjectDirPath; rooted ones, such as frames
                // copied outside the future project directory, are returned unchanged.
                return framePaths == null ? null : framePaths.Select(item => Path.IsPathRooted(item) ? item : Path.Combine(_filePaths.ProjectDirPath, item)).ToArray();
            }
        }

        public IReadOnlyList<IReadOnlyList<string>> GetAllFullFramePaths()
        {
            var fullPaths = new List<IReadOnlyList<string>>();

            // The lock is taken once per moment inside GetFullFramePaths, not across the loop, so
            // moments added meanwhile may or may not be included.
            for (int i = 0; i < this.Count; i++)
            {
                fullPaths.Add(GetFullFramePaths(i));
            }

            return fullPaths;
        }

        public bool CameraFrameFilesExist(int momentIndex)
        {
            IReadOnlyList<string> paths = GetFullFramePaths(momentIndex);
            // False for an unsaved moment or if any one camera's file is missing.
            return paths != null && paths.All(File.Exists);
        }

        public int GetNumberOfDroppedFrames()
        {
            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            // Without StoreDroppedCameraFramesInStorage, drops are tallied in _droppedFrames by
            // TryAddFrameData; with it, they are kept as moments with null paths and counted by
            // the scan below. A nonzero counter always takes precedence.
            if (_droppedFrames > 0 || !systemSettings.DebuggingParameters.StoreDroppedCameraFramesInStorage)
            {
                return _droppedFrames;
            }

            lock (_dataLock)
            {
                return _data.Count(item => item.FramePaths == null);
            }
        }

        public DeviceCameraInfo GetCameraInfo(int sceneIndex, int cameraIndex)
        {
            if (_deviceCameraInfos == null)
            {
                return null;
            }

            if (sceneIndex >= 0 && sceneIndex < _deviceCameraInfos.Length && cameraIndex >= 0 && cameraIndex < _deviceCameraInfos[sceneIndex].Length)
            {
                return _deviceCameraInfos[sceneIndex][cameraIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// imagesPaths is indexed [moment][camera]. Each saved moment's images are copied to the
        /// project frame path for that camera and moment, and the stored paths are rewritten
        /// relative to the project directory.
        /// </summary>
        public void CopyImageFilesIntoProjectDir(IReadOnlyList<IReadOnlyList<string>> imagesPaths)
        {
            if (imagesPaths == null)
            {
                throw new ArgumentNullException();
            }

            if (imagesPaths.Count != this.Count)
            {
                throw new ArgumentException("Count of copied images must equal to number of recorded moments.");
            }

            if (imagesPaths.Count == 0)
            {
                return;
            }

            if (imagesPaths.Any(p => p == null))
            {
                throw new ArgumentException("Any image paths cannot be null.");
            }

            // Only the first moment's camera count is compared with NumberOfCameras.
            if (imagesPaths[0].Count != this.NumberOfCameras)
            {
                throw new ArgumentException("Camera count must match.");
            }

            lock (_dataLock)
            {
                var copiedCount = 0;
                // Only saved moments count toward the progress total; unsaved moments keep null
                // paths and their imagesPaths entries are ignored.
                var copiedTotal = _data.Where(item => item.FramePaths != null).Sum(item => item.FramePaths.Count);
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                
                for (var momentIndex = 0; momentIndex < _data.Count; momentIndex++)
                {
                    var data = _data[momentIndex];
                    if (data.FramePaths != null)
                    {
                        var imgPaths = imagesPaths[momentIndex];
                        var framePaths = new String[imgPaths.Count];
                        for (var cameraIndex = 0; cameraIndex < imgPaths.Count; cameraIndex++)
                        {
                            copiedCount++;
                            var sourcePath = imgPaths[cameraIndex];
                            var destinationPath = _filePaths.GetFrameFilePath(cameraIndex, momentIndex);
                            // The destination takes the source's extension; e.g. a source ending
                            // in .bmp yields a destination ending in .bmp.
                            destinationPath = Path.ChangeExtension(destinationPath, Path.GetExtension(sourcePath));

                            if (File.Exists(sourcePath))
                            {
                                // When source and destination are the same file, no copy is made
                                // but the path is still rewritten.
                                if (sourcePath != destinationPath)
                                {
                                    try
                                    {
                                        File.Copy(sourcePath, destinationPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed copy is only logged; the moment still records
                                        // the destination path.
                                        _log.Error("Copy operation failed!", ex);
                                    }
                                }
                            }

                            // Strips the project directory and its separator; e.g. a directory of
                            // 4 characters after trimming the trailing backslash leaves the
                            // substring from index 5. The destination must lie under the project
                            // directory.
                            framePaths[cameraIndex] = destinationPath.Substring(_filePaths.ProjectDirPath.TrimEnd('\\').Length + 1);

                            // E.g. 3 of 12 files copied gives 25 percent.
                            double progressPercentage = (double)(copiedCount * 100) / (double)copiedTotal;
                            int remainingTimeSeconds = stopwatch.GetRemainingTimeSeconds(progressPercentage);
                            SavingProgressChanged.SafeInvoke(this, new IdentifiedProgressEventArgs((int)progressPercentage, remainingTimeSeconds));
                        }
                        // The entry is replaced with a new FrameStorageData instead of being
                        // changed in place.
                        _data[momentIndex] = new FrameStorageData(data.MeasuredData, framePaths);
                    }
                }
            }
        }

        /// <summary>
        /// Each saved frame is copied, or converted when conversionExtension is given, into
        /// remoteDirPath, with a cam&lt;index&gt; subfolder per camera when there is more than one
        /// camera. Stored paths become relative to futureProjectDirPath when they lie under it and
        /// stay absolute otherwise.
        /// </summary>
        public void CopyImageFilesIntoRemoteDir(string remoteDirPath, string futureProjectDirPath, string conversionExtension)
        {
            if (!Directory.Exists(remoteDirPath))
            {
                Directory.CreateDirectory(remoteDirPath);
            }

            if (this.NumberOfCameras > 1)
            {
                for (var cameraIndex = 0; cameraIndex < this.NumberOfCameras; cameraIndex++)
                {
                    var cameraDirPath = Path.Combine(remoteDirPath, "cam" + cameraIndex);
                    if (!Directory.Exists(cameraDirPath))
                    {
                        Directory.CreateDirectory(cameraDirPath);
                    }
                }
            }

            lock (_dataLock)
            {
                var copiedCount = 0;
                var copiedTotal = _data.Where(item => item.FramePaths != null).Sum(item => item.FramePaths.Count);
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                for (var momentIndex = 0; momentIndex < _data.Count; momentIndex++)
                {
                    var data = _data[momentIndex];
                    if (data.FramePaths != null)
                    {
                        // GetFullFramePaths takes _dataLock again on the same thread, which
                        // Monitor-based locking allows.
                        var imgPaths = this.GetFullFramePaths(momentIndex);
                        var framePaths = new String[imgPaths.Count];
                        for (var cameraIndex = 0; cameraIndex < imgPaths.Count; cameraIndex++)
                        {
                            copiedCount++;
                            var sourcePath = imgPaths[cameraIndex];
                            var cameraDirPath = this.NumberOfCameras > 1 ? Path.Combine(remoteDirPath, "cam" + cameraIndex) : remoteDirPath;
                            var destinationPath = Path.Combine(cameraDirPath, Path.GetFileName(sourcePath));
                            // A conversion extension renames the destination and switches the
                            // write below from a file copy to a GrayImage load and save.
                            if (!string.IsNullOrEmpty(conversionExtension))
                            {
                                destinationPath = Path.ChangeExtension(destinationPath, conversionExtension);
                            }

                            // An existing destination is never overwritten, yet its path is still
                            // recorded for the moment.
                            if (File.Exists(sourcePath) && !File.Exists(destinationPath))
                            {
                                if (string.IsNullOrEmpty(conversionExtension))
                                {
                                    try
                                    {
                                        File.Copy(sourcePath, destinationPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        _log.Error("Copy operation failed!", ex);
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        GrayImage.Load(sourcePath).Save(destinationPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        _log.Error("Conversion failed!", ex);
                                    }
                                }
                            }

                            framePaths[cameraIndex] = destinationPath.StartsWith(futureProjectDirPath) ?
                                destinationPath.Substring(futureProjectDirPath.TrimEnd('\\').Length + 1) :
                                destinationPath;

                            double progressPercentage = (double)(copiedCount * 100) / (double)copiedTotal;
                            int remainingTimeSeconds = stopwatch.GetRemainingTimeSeconds(progressPercentage);
                            SavingProgressChanged.SafeInvoke(this, new IdentifiedProgressEventArgs((int)progressPercentage, remainingTimeSeconds));
                        }
                        _data[momentIndex] = new FrameStorageData(data.MeasuredData, framePaths);
                    }
                }
            }
        }

        public void ClearAllBatchIds()
        {
            lock (_dataLock)
            {
                _data.ForEach(item => item.MeasuredData.ClearBatchId());
            }
        }

        /// <summary>
        /// Paths that start with the old data directory name are rebased onto the current
        /// ProjectDataDirName; e.g. OldData\cam0\f.png becomes the current data directory name
        /// joined with cam0\f.png. Other paths are kept.
        /// </summary>
        public void RenameRelativePaths(string oldProjectDataDirName)
        {
            lock (_dataLock)
            {
                for (var momentIndex = 0; momentIndex < _data.Count; momentIndex++)
                {
                    var data = _data[momentIndex];
                    if (data.FramePaths != null)
                    {
                        var framePaths = new String[data.FramePaths.Count];
                        for (var cameraIndex = 0; cameraIndex < data.FramePaths.Count; cameraIndex++)
                        {
                            var framePath = data.FramePaths[cameraIndex];
                            framePaths[cameraIndex] = framePath.StartsWith(oldProjectDataDirName) ?
                                Path.Combine(_filePaths.ProjectDataDirName, framePath.Substring(oldProjectDataDirName.TrimEnd('\\').Length + 1)) :
                                framePath;
                        }
                        _data[momentIndex] = new FrameStorageData(data.MeasuredData, framePaths);
                    }
                }
            }
        }

        public void WaitForBufferToEmpty()
        {
            // When the queue is already empty the loop never runs, so the division by initialCount
            // below cannot see zero.
            var initialCount = _imageSavingTasks.Size;
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            while (_imageSavingTasks.Size > 0)
            {
                _imageSavingTasks.WaitOne();
                // E.g. 8 tasks at the start with 2 left gives 75 percent.
                double progressPercentage = (double)((initialCount - _imageSavingTasks.Size) * 100) / (double)initialCount;
                int remainingTimeSeconds = stopwatch.GetRemainingTimeSeconds(progressPercentage);
                SavingProgressChanged.SafeInvoke(this, new IdentifiedProgressEventArgs((int)progressPercentage, remainingTimeSeconds));
            }
        }

        /// <summary>
        /// Returns false only when the saving queue is full and dropped frames are not stored.
        /// Otherwise the moment is appended, or in run-without-recording mode replaces entry 1.
        /// </summary>
        public Boolean TryAddFrameData(MeasuredData measuredData, CountedRef<CameraFrameData>[] cameraFrameData,
            Boolean forceSaving)
        {
            if (measuredData == null)
            {
                throw new ArgumentNullException("measuredData");
            }

            if (cameraFrameData == null)
            {
                throw new ArgumentNullException("cameraFrameData");
            }

            if (cameraFrameData.Length != NumberOfCameras)
            {
                throw new ArgumentException("cameraFrameData");
            }

            var liveTestParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;

            String[] fullFrameDataFilePaths;
            FrameStorageData filteredDataPacket;

            // We have to backup data from camera in case we need them.
            lock (_cacheLock)
            {
                // The incoming frames become the cache, so GetFrameData for the new moment index
                // serves them without a disk load.
                RemoveCachedFrameDataIfAny();
                _cachedFrameData = cameraFrameData.Copy();

                // The index the frame takes below: without recording, once two frames are held the
                // latest replaces the second (index 1); otherwise it is appended.
                _indexOfCachedFrameData = _data.Count > 1 && liveTestParams.RunMode == LiveTestRunMode.RunWithoutRecording && !forceSaving
                    ? _data.Count - 1
                    : _data.Count;
            }

            // Stays null when saving is off, so the moment is recorded without frame files.
            fullFrameDataFilePaths = null;

            // When auto save is turned on (or forced for example when test result is detected).
            if (liveTestParams.FramesSaved || forceSaving)
            {
                // Paths are built from the cache index, so the file names match the slot the
                // moment will occupy.
                fullFrameDataFilePaths = SaveFrameDataAsync(cameraFrameData, _indexOfCachedFrameData);

                var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
                // A full queue yields null paths. With the debugging setting on, the moment is
                // still added with null paths and counted later by GetNumberOfDroppedFrames.
                if (fullFrameDataFilePaths == null && !systemSettings.DebuggingParameters.StoreDroppedCameraFramesInStorage)
                {
                    _droppedFrames++;
                    return false; // Currently maximum saving buffer size limit is reached. Operation cannot be added (and there is also no requirement for that).
                }

                if (forceSaving)
                {
                    // We have to wait until image has been saved and released.
                    _imageSavingTasks.Wait();
                }
            }

            filteredDataPacket = new FrameStorageData(measuredData, fullFrameDataFilePaths);

            lock (_dataLock)
            {
                // Same condition as the cache index above. It keeps the list at two entries, the
                // first moment and the latest, so both indices agree.
                if (_data.Count > 1 && liveTestParams.RunMode == LiveTestRunMode.RunWithoutRecording && !forceSaving)
                {
                    _data[1] = filteredDataPacket;
                }
                else
                {
                    _data.Add(filteredDataPacket);
                }
            }

            return true;
        }
        
        /// <summary>
        /// Clears the moments, the dropped-frame counter and the cache, then empties each camera's
        /// data folder; a missing folder is only logged.
        /// </summary>
        public void ReInitialize()
        {
            _droppedFrames = 0;
            lock (_dataLock)
            {
                _data.Clear();
            }
            RemoveCachedFrameDataIfAny();
            _indexOfCachedFrameData = -1;
            
            for (int i = 0; i < this.NumberOfCameras; i++)
            {
                try
                {
                    FileManager.DeleteFolderContent(_filePaths.GetCameraDataDirPath(i));
                }
                catch (DirectoryNotFoundException ex)
                {
                    _log.Error("Failed to delete camera images.", ex);
                }              
            }
        }

        /// <summary>
        /// The cache is dropped because the cached index may no longer refer to the same moment
        /// after the list is reduced.
        /// </summary>
        public void Reduce(IList<int> frameIndices)
        {
            _droppedFrames = 0;
            lock (_dataLock)
            {
                _data.Reduce(frameIndices);
            }
            RemoveCachedFrameDataIfAny();
            _indexOfCachedFrameData = -1;
        }

        /// <summary>
        /// Only the root changes; stored relative paths resolve against the new project directory
        /// afterwards.
        /// </summary>
        internal void ChangeFilePaths(ProjectFilePaths filePaths)
        {
            _filePaths = filePaths;
        }

        /// <summary>
        /// For a storage without an open camera set. It does nothing when there are no device
        /// infos. An open failure is downgraded to a warning when moments exist and is rethrown
        /// when the storage is empty.
        /// </summary>
        internal void TryToCreateCameraSet(CameraLibrary cameraLibrary)
        {
            if (cameraLibrary == null)
            {
                throw new ArgumentNullException("cameraLibrary");
            }

            if (this.CameraSet != null)
            {
                throw new InvalidOperationException("CameraSet is already initialized!");
            }

            if (_deviceCameraInfos == null)
            {
                return;
            }

            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            var bufferSize = systemSettings.CameraParameters.CameraFrameInputBufferSize;
            try
            {
                this.CameraSet = OpenedCameraSet.CreateForSpecifiedCameras(cameraLibrary, _deviceCameraInfos, bufferSize, false);
                this.CameraSet.SetComputerTimestampCorrectionEnabled(systemSettings.CameraParameters.SystemTimestampCorrectionEnabled);
            }
            catch (Exception ex)
            {
                // If camera set cannot be obtained and there is some data a warning is logged and just nothing happens.
                // When there is no data then this indicates that there is nothing to analyze anyway.
                // (not to display warning like "source images are from cameras that are not connected anymore
                // because dataset is empty)
                if (this.Count > 0)
                {
                    _log.Warn(ex.Message);
                }
                else
                {
                    throw;
                }
            }

            // Observe settings changes.
            systemSettings.PropertyChanged += SystemSettings_PropertyChanged;
        }

        /// <summary>
        /// Requires a camera set, so TryToCreateCameraSet must have succeeded first.
        /// </summary>
        internal void ValidateDeviceCameraInfos()
        {
            if (this.CameraSet == null)
            {
                throw new InvalidOperationException("CameraSet is not initialized!");
            }

            this.CameraSet.ValidateCameraParameters(_deviceCameraInfos);
        }

        /// <summary>
        /// After deserialization the locks and the saving queue are recreated and the cache is
        /// reset; CameraSet stays null and _filePaths is unset until TryToCreateCameraSet and
        /// ChangeFilePaths are called.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (_data == null)
            {
                throw new NullReferenceException("_data");
            }

            if (_storageIdMapping == null)
            {
                throw new NullReferenceException("_storageIdMapping");
            }

            _indexOfCachedFrameData = -1;
            _cacheLock = new Object();
            _dataLock = new Object();

            DiscardWrongCameraTimes();

            InitializeImageSavingTaks();
        }

        // workaround to discard camera time, when it is the same as computer time (because camera time is not supported).
        private void DiscardWrongCameraTimes()
        {
            lock (_dataLock)
            {
                var itemsWithCameraTime = _data.Where(item => item.MeasuredData.FrameInfo.CameraInternalTimeSeconds.HasValue).ToArray();
                // All returns true for an empty set, so with no camera times nothing is discarded.
                // E.g. camera times of 0 and 12.5, where 12.5 also equals the computer time, cause
                // a discard; any other value keeps them all.
                var discardCameraTime = itemsWithCameraTime.All(item =>
                        Math.Abs(item.MeasuredData.FrameInfo.CameraInternalTimeSeconds.Value) < Double.Epsilon
                     || Math.Abs(item.MeasuredData.FrameInfo.CameraInternalTimeSeconds.Value - item.MeasuredData.FrameInfo.ComputerClockTimeSeconds) < Double.Epsilon);

                if (discardCameraTime)
                {
                    itemsWithCameraTime.ForEach(item => item.MeasuredData.DiscardCameraTime());
                }
            }
        }

        private void InitializeImageSavingTaks()
        {
            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _imageSavingTasks = new LimitedQueueOfOptionalTasks(systemSettings.DebuggingParameters.MaximumSavingBufferSize);
            // Task failures raised by the queue are forwarded to FramesSavingFailedAsync
            // subscribers.
            _imageSavingTasks.TaskFailedAsync += (sender, args) => FramesSavingFailedAsync.SafeInvoke(sender, args);
        }

        /// <summary>
        /// Runs under _cacheLock from GetFrameData. Each camera's previous frame area (width times
        /// height) is passed to CameraFrameData.Load; without a cache, every hint is null.
        /// </summary>
        private void LoadFrameDataToCache(IReadOnlyList<string> fullFramePaths)
        {
            var previousSizes = _cachedFrameData == null ? new Int32?[this.NumberOfCameras] : _cachedFrameData.Select(a => a == null ? null : (Int32?)(a.Value.Width * a.Value.Height)).ToArray();
            RemoveCachedFrameDataIfAny();
            _cachedFrameData = new CountedRef<CameraFrameData>[this.NumberOfCameras];
            for (var cameraId = 0; cameraId < this.NumberOfCameras; ++cameraId)
            {
                var frame = CameraFrameData.Load(fullFramePaths[cameraId], previousSizes[cameraId], true);
                _cachedFrameData[cameraId] = frame == null ? null : new CountedRef<CameraFrameData>(frame);
            }
        }

        /// <summary>
        /// Returns paths relative to the project directory when the write is queued and null when
        /// the queue refuses it. The copied references belong to the task, which disposes them
        /// after writing even if a write throws; on refusal they are disposed here instead.
        /// </summary>
        private String[] SaveFrameDataAsync(CountedRef<CameraFrameData>[] cameraFrameData, Int32 frameId)
        {
            var absolutePaths = new String[cameraFrameData.Length];
            for (var cameraId = 0; cameraId < cameraFrameData.Length; ++cameraId)
            {
                absolutePaths[cameraId] = _filePaths.GetFrameFilePath(cameraId, frameId);
            }

            var frameDataToSave = cameraFrameData.Copy();

            Action operation = () =>
            {
                try
                {
                    for (var i = 0; i < frameDataToSave.Length; ++i)
                    {
                        if (frameDataToSave[i] != null)
                        {
                            frameDataToSave[i].Value.SaveImageData(absolutePaths[i]);
                        }
                    }
                }
                finally
                {
                    foreach (var disposable in frameDataToSave)
                    {
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            };

            if (_imageSavingTasks.TryCreateAndScheduleTask(operation, false))
            {
                var relativePaths = new String[cameraFrameData.Length];
                for (int i = 0; i < cameraFrameData.Length; ++i)
                {
                    relativePaths[i] = absolutePaths[i].Substring(_filePaths.ProjectDirPath.TrimEnd('\\').Length + 1);
                }
                return relativePaths;
            }

            foreach (var disposable in frameDataToSave)
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// Disposes each cached frame and leaves _cachedFrameData null; calling it again does
        /// nothing.
        /// </summary>
        private void RemoveCachedFrameDataIfAny()
        {
            if (_cachedFrameData == null)
            {
                return;
            }

            for (int i = 0; i < _cachedFrameData.Length; ++i)
            {
                if (_cachedFrameData[i] != null)
                {
                    _cachedFrameData[i].Dispose();
                    _cachedFrameData[i] = null;
                }
            }

            _cachedFrameData = null;
        }

        private void RemoveCameraSetIfAny()
        {
            if (this.CameraSet != null)
            {
                this.CameraSet.Dispose();
                this.CameraSet = null;
            }
        }

        /// <summary>
        /// Reapplies the timestamp-correction setting to an open camera set when the camera
        /// parameters change.
        /// </summary>
        private void SystemSettings_PropertyChanged(object sender, SystemSettingPropertyName args)
        {
            if (args == SystemSettingPropertyName.CameraParameters && this.CameraSet != null)
            {
                var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
                this.CameraSet.SetComputerTimestampCorrectionEnabled(systemSettings.CameraParameters.SystemTimestampCorrectionEnabled);
            }
        }
    }
}
