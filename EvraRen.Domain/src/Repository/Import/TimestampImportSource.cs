/*
 * Opens a timestamp file of unknown legacy format by trying three readers in turn, keeping the
 * first whose result has at least one timestamp. Every query then forwards to that reader. When no
 * reader is held, the counts are 0 and the getters return null. The preferred source camera index
 * is set after parsing, because it is only forwarded once a reader exists.
 */
using System;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Import
{
    public class TimestampImportSource : ILegacyProjectDataProvider, ITimestampProvider
    {
        private ILegacyProjectDataProvider _data;

        public TimestampImportSource(string timestampFilePath, int preferredSourceCameraIndex)
        {
            TryParse(timestampFilePath);
            SetPreferredSourceCameraIndex(preferredSourceCameraIndex);
        }

        public int TimestampCount
        {
            get { return _data == null ? 0 : _data.TimestampCount; }
        }

        public int SensorDataCount { get { return _data == null ? 0 : _data.SensorDataCount; } }


        public void SetPreferredSourceCameraIndex(int value)
        {
            if (_data != null)
            {
                _data.SetPreferredSourceCameraIndex(value);
            }
        }

        public CameraFrameInfo GetCameraFrameInfo(int frameIndex)
        {
            return _data != null ? _data.GetCameraFrameInfo(frameIndex) : null;
        }

        public SensorData? GetTestRigSensorData(int frameIndex)
        {
            return _data != null ? _data.GetTestRigSensorData(frameIndex) : null;
        }

        public SyncBoxData? GetSyncBoxData(int frameIndex)
        {
            return _data != null ? _data.GetSyncBoxData(frameIndex) : null;
        }

        private void TryParse(string timestampFilePath)
        {
            _data = null;
            // The order matters: the first format that yields timestamps wins, and no later
            // attempt is made.
            if (TryParseTimestamps1_5(timestampFilePath)) { return;}
            if (TryParseTimestamp<LegacyTimestampProviderRC1>(timestampFilePath)) { return;}
            TryParseTimestamp<LegacyTimestampProviderRC2AndRC3>(timestampFilePath);
        }

        private bool TryParseTimestamps1_5(string timestampFilePath)
        {
            try
            {
                _data = new LegacyTimestampProvider(timestampFilePath);
            }
            catch (Exception)
            {
                // probably wrong format
            }
            // Success is judged by TimestampCount, which reads _data. A reader that loads but has
            // no timestamps therefore counts as a failure, and the next format is tried. An
            // attempt that throws leaves _data as the previous attempt set it.
            return TimestampCount > 0;
        }

        private bool TryParseTimestamp<T>(string timestampFilePath) where T : class, ILegacyProjectDataProvider
        {
            try
            {
                // The constraint on T lets the deserialized object be cast to the provider
                // interface.
                _data = (ILegacyProjectDataProvider)ObjectSerializer<T>.DeserializeFromFile(timestampFilePath, false);
            }
            catch (Exception)
            {
                // probably wrong format
            }
            return TimestampCount > 0;
        }
    }
}
