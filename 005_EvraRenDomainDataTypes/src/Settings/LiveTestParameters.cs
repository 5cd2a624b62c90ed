using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>How a live test runs and what it keeps (set in the measurement panel).</summary>
    [DataContract]
    public class LiveTestParameters : MemberwiseEqualityAndClonableObject
    {
        public LiveTestParameters()
        {
            RunMode = LiveTestRunMode.RunAndNotAppend;
            BatchSizeFrames = 1;
            TimerIntervalMinutes = 1;
            FramesSaved = true;
            DataComputed = true;
        }

        [DataMember]
        public LiveTestRunMode RunMode { get; set; }

        /// <summary>Frames recorded per batch.</summary>
        [DataMember]
        public int BatchSizeFrames { get; set; }

        /// <summary>Time between batches when run with the timer.</summary>
        [DataMember]
        public double TimerIntervalMinutes { get; set; }

        [DataMember]
        public bool FramesSaved { get; set; }

        [DataMember]
        public bool DataComputed { get; set; }
    }
}
