using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// This struct represents storing of a synchronized data
    /// </summary>
    [DataContract]
    public struct SyncBoxData
    {
        /// <summary>
        /// A null timestamp is not emitted, so after serialization it reads back as null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? SynchronizedTimestampSec;
        [DataMember(EmitDefaultValue = false)]
        public double? ExcitationFrequencyHz;

        /// <summary>
        /// Changes the data timestamp
        /// </summary>
        public SyncBoxData CloneWithChangedTimestampSec(double? timestampSec)
        {
            // Only the timestamp changes; the frequency is copied.
            return new SyncBoxData
            {
                SynchronizedTimestampSec = timestampSec,
                ExcitationFrequencyHz = ExcitationFrequencyHz
            };
        }

        /// <summary>
        /// Changes the data frequency
        /// </summary>
        public SyncBoxData CloneWithChangedFrequencyHz(double? frequencyHz)
        {
            // Only the frequency changes; the timestamp is copied.
            return new SyncBoxData
            {
                SynchronizedTimestampSec = SynchronizedTimestampSec,
                ExcitationFrequencyHz = frequencyHz
            };
        }
    }
}
