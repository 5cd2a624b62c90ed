/*
 * Reads the legacy project format: a list of camera storages, each holding frame-indexed measured
 * data. Timestamp and sensor queries are answered from one preferred storage. The preferred index
 * may be set to any value, and an out-of-range value falls back to the first storage when it is
 * read. Deserialization hooks replace missing lists with empty ones, so every query works after
 * loading; with no storages, the counts are 0 and the getters return null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Import
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.Repository", Name="PD")]
    [IgnoreInDiscovery]
    class LegacyTimestampProviderRC2AndRC3 : ILegacyProjectDataProvider, ITimestampProvider
    {
        /// <summary>
        /// Filled only by the serializer. OnValuesDeserialized makes sure it is non-null
        /// afterwards.
        /// </summary>
        [DataMember(Name = "CS")] private List<LegacyCameraStorageRC2AndRC3> _cameraStorages;

        public int TimestampCount
        {
            get
            {
                // Counts come from the preferred storage alone and are not summed across cameras.
                return _cameraStorages.Count == 0 ? 0 : PreferredCameraStorage.TimestampCount;
            }
        }

        public int SensorDataCount
        {
            get
            {
                return _cameraStorages.Count == 0 ? 0 : PreferredCameraStorage.SensorDataCount;
            }
        }

        private LegacyCameraStorageRC2AndRC3 PreferredCameraStorage
        {
            get
            {
                if (_cameraStorages.Count == 0)
                {
                    return null;
                }
                var prefIndex = _preferredCameraIndex;
                // The range is checked on each read rather than in the setter, so any stored value
                // can be used. For example, index 3 or -1 with two storages both read storage 0.
                prefIndex = (prefIndex < 0 || prefIndex >= _cameraStorages.Count) ? 0 : prefIndex;
                return _cameraStorages[prefIndex];
            }
        }
        /// <summary>
        /// Starts at 0, so the first storage is used until SetPreferredSourceCameraIndex is called.
        /// </summary>
        private int _preferredCameraIndex;

        public void SetPreferredSourceCameraIndex(int value)
        {
            _preferredCameraIndex = value;
        }

        public CameraFrameInfo GetCameraFrameInfo(int frameIndex)
        {
            // This guard avoids dereferencing PreferredCameraStorage, which is null when there are
            // no storages.
            if (_cameraStorages.Count == 0)
            {
                return null;
            }
            return PreferredCameraStorage.GetCameraFrameInfo(frameIndex);
        }

        public SensorData? GetTestRigSensorData(int frameIndex)
        {
            if (_cameraStorages.Count == 0)
            {
                return null;
            }
            return PreferredCameraStorage.GetTestRigSensorData(frameIndex);
        }

        public SyncBoxData? GetSyncBoxData(int frameIndex)
        {
            if (_cameraStorages.Count == 0)
            {
                return null;
            }
            return PreferredCameraStorage.GetSyncBoxData(frameIndex);
        }

        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnValuesDeserialized(StreamingContext context)
        {
            // DataContractSerializer does not run constructors or field initializers, so a file
            // without a CS member would otherwise leave the list null.
            if (_cameraStorages == null)
            {
                _cameraStorages = new List<LegacyCameraStorageRC2AndRC3>();
            }
        }
    }

    /// <summary>
    /// One camera's measured data, where frame index n reads list entry n. Indexes at or past the
    /// end of the list yield null.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.Repository", Name="CS")]
    [IgnoreInDiscovery]
    class LegacyCameraStorageRC2AndRC3
    {
        [DataMember(Name = "MDL")] private List<LegacyMeasuredData> _measuredDataList;

        public int TimestampCount
        {
            // Counts only entries that have frame info, so the result can be lower than the list
            // length.
            get { return _measuredDataList.Count(item => item.FrameInfo != null); }
        }
        public int SensorDataCount
        {
            // Records that were nulled because all their sensor values were zero are not counted.
            get { return _measuredDataList.Count(item => item.TestRigSensorData != null); }
        }


        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (_measuredDataList == null)
            {
                _measuredDataList = new List<LegacyMeasuredData>();
            }
        }

        public CameraFrameInfo GetCameraFrameInfo(int frameIndex)
        {
            // An index at or past the list end returns null instead of throwing.
            if (frameIndex < _measuredDataList.Count)
            {
                var frameInfo = _measuredDataList[frameIndex].FrameInfo;
                return frameInfo != null ? frameInfo.ToCameraFrameInfo() : null;
            }
            return null;
        }

        public SensorData? GetTestRigSensorData(int frameIndex)
        {
            if (frameIndex < _measuredDataList.Count)
            {
                var testRigSensorData = _measuredDataList[frameIndex].TestRigSensorData;
                // The cast gives both branches of the conditional the same nullable type.
                return testRigSensorData != null ? testRigSensorData.ToSensorData() : (SensorData?)null;
            }
            return null;
        }

        public SyncBoxData? GetSyncBoxData(int frameIndex)
        {
            if (frameIndex < _measuredDataList.Count)
            {
                return _measuredDataList[frameIndex].GetSyncBoxData();
            }
            return null;
        }
    }
}
