/*
 * Builds one frame-storage record per frame index from one or more image-list or video sources,
 * and attaches timing and, if present, sensor data from an ITimestampProvider. ImportFilesOrVideo
 * creates one import source per unique imported-file entry of the scene setup. Import then reads
 * every source once per frame index, up to the smallest frame count, and ImportFilesOrVideo
 * disposes the sources afterwards. The providers alongside derive timestamps from a fixed frame
 * rate, parse a tagged text file, or read lists deserialized from a legacy project, where only the
 * first measurement of a preferred camera is exposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Import
{
    public class DataImporter
    {
        /// <summary>
        /// Raised after each stored frame with an integer percentage and an estimate of the seconds
        /// remaining. Raised once more at the end with 100 and 0.
        /// </summary>
        public event EventHandler<IdentifiedProgressEventArgs> ProgressChanged;

        private readonly ITimestampProvider _timestampProvider;

        public DataImporter(ITimestampProvider timestampProvider)
        {
            if (timestampProvider == null)
            {
                throw new ArgumentNullException("timestampProvider");
            }

            _timestampProvider = timestampProvider;
        }

        /// <summary>
        /// For each frame index, every source is asked for its next path exactly once, and in
        /// source order, because sources such as ImageImportSource advance an internal cursor on
        /// each call. The source paths are taken before the frame info is checked. So a frame that
        /// the provider has no info for still consumes one path from every source, but it adds no
        /// record and raises no progress event.
        /// </summary>
        private FrameStorageData[] Import(IDataImportSource[] frameSources, ProjectFilePaths filePaths, bool importSensorDataIfAvailable)
        {
            var result = new List<FrameStorageData>();

            // The shortest source sets the frame count: sources of 120 and 100 frames import 100,
            // and the extra 20 are never read. LINQ Min throws InvalidOperationException if no
            // sources are given.
            var maxCount = frameSources.Min(a => a.FrameCount);

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            for (var i = 0; i < maxCount; i++)
            {
                var frameFilePaths = new string[frameSources.Length];

                for (var j = 0; j < frameSources.Length; j++)
                {
                    var defaultFilePath = filePaths.GetFrameFilePath(j, i);
                    frameFilePaths[j] = frameSources[j].GetNextFramePath(defaultFilePath);
                    // Paths inside the project directory are stored relative to it. For example,
                    // with ProjectDirPath "C:\Proj\" and path "C:\Proj\frames\0001.png", the
                    // trimmed prefix is 7 characters long, so the substring starts at 8 and gives
                    // "frames\0001.png". Paths outside the directory stay absolute.
                    if(frameFilePaths[j].StartsWith(filePaths.ProjectDirPath))
                    {
                        frameFilePaths[j] = frameFilePaths[j].Substring(filePaths.ProjectDirPath.TrimEnd('\\').Length + 1);
                    }
                }

                // A null result means the provider knows nothing about this index, and the frame
                // is dropped.
                var frameInfo = _timestampProvider.GetCameraFrameInfo(i);
                if (frameInfo != null)
                {
                    MeasuredData measurements;

                    // Only providers that also implement ILegacyProjectDataProvider supply
                    // sync-box data and, when the caller asks for it, sensor data. Other providers
                    // yield measurements that carry only the frame info.
                    var cameraFrameInfo = _timestampProvider as ILegacyProjectDataProvider;
                    if (cameraFrameInfo != null)
                    {
                        var sensorData = importSensorDataIfAvailable ? cameraFrameInfo.GetTestRigSensorData(i) : (SensorData?)null;
                        var syncBoxData = cameraFrameInfo.GetSyncBoxData(i);
                        measurements = new MeasuredData(frameInfo, 0, sensorData, syncBoxData);
                    }
                    else
                    {
                        measurements = new MeasuredData(frameInfo, 0);
                    }

                    var storeData = new FrameStorageData(measurements, frameFilePaths);
                    result.Add(storeData);

                    // raise progress event
                    var progress = (i * 100.0) / maxCount;
                    // The percentage uses i before it is incremented, so with 4 frames the events
                    // report 0, 25, 50 and 75. The 100 comes only from the final event after the
                    // loop.
                    var timeRemaining = stopwatch.GetRemainingTimeSeconds(progress);
                    this.ProgressChanged.SafeInvoke(this, new IdentifiedProgressEventArgs((int)progress, timeRemaining));
                }
            }

            // Sent even when no frame was stored, so listeners always see completion.
            this.ProgressChanged.SafeInvoke(this, new IdentifiedProgressEventArgs(100, 0));

            return result.ToArray();
        }

        /// <summary>
        /// Each unique entry becomes one source, and its position in the array becomes the source
        /// index passed to GetFrameFilePath.
        /// </summary>
        public FrameStorage ImportFilesOrVideo(SceneSetup cameraSetup, ProjectFilePaths projectFilePaths, bool importSensorDataIfAvailable)
        {
            var files = cameraSetup.ExtractUniqueImportedFiles();
            var importedFiles = new IDataImportSource[files.Length];
            for (var i = 0; i < files.Length; i++)
            {
                // The match is case-insensitive and looks for an extension anywhere in the entry.
                // A match makes the entry a newline-separated list of image paths; otherwise the
                // whole entry is taken as one video path.
                if (CameraFrameData.SupportedImageExtensions.Any(item => files[i].ToLower().Contains(item)))
                {
                    // Create image importer
                    var lines = files[i].Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    // Sorting the paths fixes the frame order, so frame i of this source is the
                    // i-th path in sorted order, whatever order the paths were listed in.
                    Array.Sort(lines);
                    importedFiles[i] = new ImageImportSource(lines);
                }
                else
                {
                    // Video importer
                    importedFiles[i] = new VideoImportSource(files[i]);
                }
            }
                
            // The sources are disposed only after this call returns, because Import reads from
            // them throughout.
            var storageData = this.Import(importedFiles, projectFilePaths, importSensorDataIfAvailable);

            importedFiles.ForEach(item => item.Dispose());

            // The records are wrapped together with the setup's group-id mapping and the same
            // project paths that were used to make the paths relative.
            return new FrameStorage(storageData, cameraSetup.GroupIdMapping, projectFilePaths);
        }

    }

    /// <summary>
    /// Gives frame i the time offset i / fps seconds. For example, at 25 fps frame 50 lies 2.0
    /// seconds after the base time, and the absolute timestamp is the base time plus that offset.
    /// </summary>
    public class FpsTimestampProvider : ITimestampProvider
    {
        private double _fps;
        /// <summary>
        /// Taken once, when the provider is created, so every frame shares the same base time.
        /// </summary>
        private DateTime _dateTime = DateTime.Now;
        public FpsTimestampProvider(double fps)
        {
            this._fps = fps;
        }

        public CameraFrameInfo GetCameraFrameInfo(int frameIndex)
        {
            var currentTimeStampInSeconds = frameIndex / this._fps;
            return new CameraFrameInfo(frameIndex, this._dateTime.AddSeconds(currentTimeStampInSeconds), currentTimeStampInSeconds);
        }

        /// <summary>
        /// Affects only later calls; frame info that was already returned keeps the old rate.
        /// </summary>
        public void ChangeFPS(double fps)
        {
            this._fps = fps;
        }
    }

    /// <summary>
    /// Hands out a fixed list of image paths in order, one per call, and returns null after the
    /// last one. Dispose has nothing to release.
    /// </summary>
    internal class ImageImportSource : IDataImportSource
    {
        private readonly IList<string> _imageNames;

        /// <summary>
        /// Starts at -1 so that the first increment selects index 0.
        /// </summary>
        private int _i = -1;

        public ImageImportSource(IList<string> imageNames)
        {
            this._imageNames = imageNames;
        }

        public int FrameCount
        {
            get { return this._imageNames.Count; }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The suggested default path is ignored, because image frames are referenced where they
        /// already are.
        /// </summary>
        public string GetNextFramePath(string path)
        {
            this._i++;
            if (this._i >= this.FrameCount)
            {
                return null;
            }
            return this._imageNames[this._i];
        }
    }

    /// <summary>
    /// Reads frames from a text file in which each frame is a block of lines between a Props start
    /// tag and a Props end tag. Each value tag must open and close on one line. Sync-box and sensor
    /// data are not available from this format.
    /// </summary>
    internal class LegacyTimestampProvider : ILegacyProjectDataProvider
    {
        /// <summary>
        /// Shared across calls, so only the first block read by this instance is discarded.
        /// </summary>
        private bool _firstFrameSkipped;

        private const string _propsStartTag = "<Props>";
        private const string _propsEndTag = "</Props>";
        private const string _numberStartTag = "<Number>";
        private const string _numberEndTag = "</Number>";
        private const string _timestampStartTag = "<Timestamp>";
        private const string _timestampEndTag = "</Timestamp>";
        private const string _firewireStartTag = "<FirewireBusSeconds>";
        private const string _firewireEndTag = "</FirewireBusSeconds>";
        private const string _compTimeStartTag = "<HighPrecisionComputerTime>";
        private const string _compTimeEndTag = "</HighPrecisionComputerTime>";

        /// <summary>
        /// Holds only the blocks that parsed successfully, in file order. A list index is therefore
        /// the position among valid blocks, not the parsed frame number.
        /// </summary>
        private readonly List<CameraFrameInfo> _frameInfoList = new List<CameraFrameInfo>();

        public LegacyTimestampProvider(string timestampFileName)
        {
            // A null or empty file name leaves the provider with no frames, so every lookup
            // returns null.
            if (!string.IsNullOrEmpty(timestampFileName))
            {
                ParseFile(timestampFileName);
            }
        }

        public int TimestampCount
        {
            // ParseFile adds only non-null entries, so this equals the list length.
            get { return this._frameInfoList.Count(item => item != null); }
        }

        public int SensorDataCount
        {
            get { return 0; }
        }

        public SyncBoxData? GetSyncBoxData(int frameIndex)
        {
            return null;
        }

        /// <summary>
        /// There is a single timeline in this format, so the preferred camera is ignored.
        /// </summary>
        public void SetPreferredSourceCameraIndex(int value)
        {
        }

        public CameraFrameInfo GetCameraFrameInfo(int frameIndex)
        {
            // An index past the end returns null, which makes Import skip that frame.
            return frameIndex < this._frameInfoList.Count ? this._frameInfoList[frameIndex] : null;
        }

        public SensorData? GetTestRigSensorData(int frameIndex)
        {
            return null;
        }

        /// <summary>
        /// Each call to GetNextFrameInfo consumes one block. Blocks that fail to parse are dropped,
        /// and any trailing lines after the last block are consumed by a final call that returns
        /// null.
        /// </summary>
        private void ParseFile(string timestampFileName)
        {
            using (var reader = new StreamReader(timestampFileName))
            {
                while (!reader.EndOfStream)
                {
                    var frameInfo = this.GetNextFrameInfo(reader);
                    if (frameInfo != null)
                    {
                        this._frameInfoList.Add(frameInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Skips lines until the first line containing the Props start tag, then looks at each
        /// following line in this order: number, timestamp, FireWire bus seconds, computer time,
        /// then the Props end tag. Only the first tag that matches on a line is read. Reading stops
        /// at the end tag or at the end of the stream.
        /// </summary>
        private CameraFrameInfo GetNextFrameInfo(StreamReader reader)
        {
            if (reader == null)
            {
                return null;
            }

            int? frameNumber = null;
            // Without a Timestamp line, the frame keeps the time at which it was parsed.
            var timestamp = DateTime.Now;
            double? firewireBusSeconds = null;
            double? hpCompTime = null;

            var grabStart = false;
            var isValid = false;
            while (reader.Peek() != -1)
            {
                var line = reader.ReadLine();
                if (!grabStart && line.IndexOf(_propsStartTag, StringComparison.Ordinal) != -1)
                {
                    grabStart = true;
                    continue;
                }

                if (grabStart)
                {
                    int start;
                    if ((start = line.IndexOf(_numberStartTag, StringComparison.Ordinal)) != -1)
                    {
                        var end = line.IndexOf(_numberEndTag, StringComparison.Ordinal);

                        start += _numberStartTag.Length;
                        frameNumber = Utilities.StringConversions.ConvertToNullable<int>(line.Substring(start, end - start));
                    }
                    else if ((start = line.IndexOf(_timestampStartTag, StringComparison.Ordinal)) != -1)
                    {
                        var end = line.IndexOf(_timestampEndTag, StringComparison.Ordinal);

                        start += _timestampStartTag.Length;
                        bool success;
                        timestamp = Utilities.StringConversions.ConvertToDefault<DateTime>(line.Substring(start, end - start), out success);
                    }
                    else if ((start = line.IndexOf(_firewireStartTag, StringComparison.Ordinal)) != -1)
                    {
                        var end = line.IndexOf(_firewireEndTag, StringComparison.Ordinal);

                        start += _firewireStartTag.Length;
                        firewireBusSeconds = Utilities.StringConversions.ConvertToNullable<double>(line.Substring(start, end - start));
                    }
                    else if ((start = line.IndexOf(_compTimeStartTag, StringComparison.Ordinal)) != -1)
                    {
                        var end = line.IndexOf(_compTimeEndTag, StringComparison.Ordinal);

                        start += _compTimeStartTag.Length;
                        hpCompTime = Utilities.StringConversions.ConvertToNullable<double>(line.Substring(start, end - start));
                    }
                    else if (line.IndexOf(_propsEndTag, StringComparison.Ordinal) != -1)
                    {
                        // False for the first block this instance reads and true for every later
                        // one. For example, with blocks A, B and C, A is discarded, and B and C
                        // become indexes 0 and 1.
                        isValid = this._firstFrameSkipped;
                        this._firstFrameSkipped = true;
                        break;
                    }
                }
            }

            // The frame number, the high-precision computer time and the FireWire seconds must all
            // be present. If any is missing the block yields null, and every later frame moves
            // down one index.
            return isValid && frameNumber.HasValue && hpCompTime.HasValue && firewireBusSeconds.HasValue ?
                new CameraFrameInfo(frameNumber.Value, timestamp, hpCompTime.Value, firewireBusSeconds.Value) : null;
        }
    }


    /// <summary>
    /// Exposes the frame and sensor data of one camera, and only of its first measurement, from a
    /// serialized legacy project. The contract and member names are short codes that have to match
    /// the stored data.
    /// </summary>
    [DataContract(Name = "PD", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.Repository")]
    [IgnoreInDiscovery]
    internal class LegacyTimestampProviderRC1 : ILegacyProjectDataProvider
    {
        /// <summary>
        /// Only the first measurement of the chosen camera is ever read.
        /// </summary>
        private const int ActiveMeasurementIndex = 0;
        [DataMember(Name = "CS")]
        private List<LegacyCameraStorageRC1> _cameraStorages;
        /// <summary>
        /// Not serialized, so it is 0 until SetPreferredSourceCameraIndex is called.
        /// </summary>
        private int _preferredCameraIndex;
        [DataMember(Name = "MN")]
        public List<string> MeasurementNames { get; internal set; }

        /// <summary>
        /// An index out of range falls back to camera 0. With 3 cameras, for example, both 5 and -1
        /// select camera 0.
        /// </summary>
        private LegacyCameraStorageRC1 PreferredCameraStorage
        {
            get
            {
                if (_cameraStorages.Count == 0)
                {
                    return null;
                }
                var index = (_preferredCameraIndex >= 0 && _preferredCameraIndex < _cameraStorages.Count) ? _preferredCameraIndex : 0;
                return _cameraStorages[index];
            }
        }

        public int TimestampCount
        {
            get
            {
                if (_cameraStorages.Count == 0)
                {
                    return 0;
                }
                return PreferredCameraStorage.CountTimestamps(ActiveMeasurementIndex);
            }
        }

        public int SensorDataCount
        {
            get
            {
                if (_cameraStorages.Count == 0)
                {
                    return 0;
                }
                return PreferredCameraStorage.CountSensorData(ActiveMeasurementIndex);
            }
        }

        public void SetPreferredSourceCameraIndex(int value)
        {
            _preferredCameraIndex = value;
        }

        public CameraFrameInfo GetCameraFrameInfo(int frameIndex)
        {
            return _cameraStorages.Count == 0 ? null : PreferredCameraStorage.GetCameraFrameInfo(frameIndex, ActiveMeasurementIndex);
        }

        public SensorData? GetTestRigSensorData(int frameIndex)
        {
            return _cameraStorages.Count == 0 ? null as SensorData? : PreferredCameraStorage.GetTestRigSensorData(frameIndex, ActiveMeasurementIndex);
        }

        /// <summary>
        /// This format stores no sync-box data.
        /// </summary>
        public SyncBoxData? GetSyncBoxData(int frameIndex)
        {
            return null;
        }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // DataContractSerializer runs neither constructors nor field initializers, so a
            // missing list would stay null. Replacing it with an empty list keeps the Count checks
            // above from throwing.
            if (this._cameraStorages == null)
            {
                this._cameraStorages = new List<LegacyCameraStorageRC1>();
            }
        }
    }

    /// <summary>
    /// Holds the measurement lists of one camera. A measurement index out of range yields 0 or null
    /// instead of throwing.
    /// </summary>
    [DataContract(Name = "CS", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.Repository")]
    [IgnoreInDiscovery]
    internal class LegacyCameraStorageRC1
    {
        [DataMember(Name = "MS")]
        private List<LegacyMeasurementStorage> _measurementStorage = new List<LegacyMeasurementStorage>();

        /// <summary>
        /// The field initializer does not run during deserialization, so a list missing from the
        /// data is restored here.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (this._measurementStorage == null)
            {
                this._measurementStorage = new List<LegacyMeasurementStorage>();
            }
        }

        public int CountTimestamps(int measurementIndex)
        {
            if (measurementIndex < 0 || measurementIndex >= _measurementStorage.Count)
            {
                return 0;
            }
            return _measurementStorage[measurementIndex].TimestampCount;
        }

        public int CountSensorData(int measurementIndex)
        {
            if (measurementIndex < 0 || measurementIndex >= _measurementStorage.Count)
            {
                return 0;
            }
            return _measurementStorage[measurementIndex].SensorDataCount;
        }

        public CameraFrameInfo GetCameraFrameInfo(int frameIndex, int measurementIndex)
        {
            return (measurementIndex >= 0 && measurementIndex < _measurementStorage.Count) ? _measurementStorage[measurementIndex].GetCameraFrameInfo(frameIndex) : null;
        }

        public SensorData? GetTestRigSensorData(int frameIndex, int measurementIndex)
        {
            return (measurementIndex >= 0 && measurementIndex < _measurementStorage.Count) ? _measurementStorage[measurementIndex].GetTestRigSensorData(frameIndex) : null as SensorData?;
        }
    }

    /// <summary>
    /// Holds one entry per frame index, and an entry may lack frame info, sensor data or both.
    /// </summary>
    [DataContract(Name = "MS", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.Repository")]
    internal class LegacyMeasurementStorage
    {
        [DataMember(Name = "MDL")]
        private List<LegacyMeasuredData> _measuredDataList;

        /// <summary>
        /// Counts only entries that have frame info, so the result can be smaller than the list
        /// length.
        /// </summary>
        public int TimestampCount
        {
            get
            {
                return _measuredDataList.Count(item => item.FrameInfo != null);
            }
        }

        public int SensorDataCount
        {
            get
            {
                return _measuredDataList.Count(item => item.TestRigSensorData != null);
            }
        }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Prevents a null list when the stored data has no entry list.
            if (this._measuredDataList == null)
            {
                this._measuredDataList = new List<LegacyMeasuredData>();
            }
        }

        /// <summary>
        /// An index past the end, or an entry without frame info, gives null. Otherwise the stored
        /// info is converted into a CameraFrameInfo.
        /// </summary>
        public CameraFrameInfo GetCameraFrameInfo(int frameIndex)
        {
            if (frameIndex < _measuredDataList.Count)
            {
                var frameInfo = _measuredDataList[frameIndex].FrameInfo;
                return frameInfo == null ? null : frameInfo.ToCameraFrameInfo();
            }
            return null;
        }

        public SensorData? GetTestRigSensorData(int frameIndex)
        {
            if (frameIndex < _measuredDataList.Count)
            {
                var sensorData = _measuredDataList[frameIndex].TestRigSensorData;
                // An entry without sensor data maps to a null SensorData.
                return sensorData == null ? null as SensorData? : sensorData.ToSensorData();
            }
            return null;
        }
    }
}
