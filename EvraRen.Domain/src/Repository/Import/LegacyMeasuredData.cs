/*
 * Reads one legacy per-frame measurement record: its frame info, test-rig sensor values and
 * optional sync box values. After deserialization, a sensor record whose three values are all zero
 * is dropped, so callers such as SensorDataCount treat it as absent. GetSyncBoxData turns the two
 * nullable sync fields into one struct.
 */
using System;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes;

namespace EvraRen.Domain.Repository.Import
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes", Name="MD")]
    class LegacyMeasuredData
    {
        [DataMember(Name = "FI")]
        public LegacyFrameInfo FrameInfo { get; private set; }

        [DataMember(Name = "SD")]
        public LegacySensorData TestRigSensorData { get; private set;  }

        [DataMember(Name="ST")]
        public double? SynchronizedTimestampSeconds { get; private set; }

        [DataMember(Name = "EF")]
        public double? ExcitationFrequencyHz { get; private set; }

        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnValuesDeserialized(StreamingContext context)
        {
            var testRigSensorData = TestRigSensorData;
            // A value counts as zero only when it lies within Epsilon of zero. For example,
            // extension 0, load 0 and position 0 null the record, while a load of 0.001 keeps it.
            // Members left out of the file read back as 0, so a record with all three omitted is
            // dropped as well.
            if (testRigSensorData != null && 
                Math.Abs(testRigSensorData.ExtensionMm) < double.Epsilon &&
                Math.Abs(testRigSensorData.LoadN) < double.Epsilon &&
                Math.Abs(testRigSensorData.PositionMm) < double.Epsilon)
            {
                TestRigSensorData = null;
            }
        }

        public SyncBoxData? GetSyncBoxData()
        {
            // Either value alone is enough to build the struct, and the missing one becomes 0. For
            // example, a frequency of 50 alone gives timestamp 0 and 50 Hz. With neither value the
            // result is null.
            if (SynchronizedTimestampSeconds != null || ExcitationFrequencyHz != null)
            {
                return new SyncBoxData()
                {
                    SynchronizedTimestampSec = SynchronizedTimestampSeconds ?? 0,
                    ExcitationFrequencyHz = ExcitationFrequencyHz ?? 0
                };
            }
            return null;
        }
    }
}
