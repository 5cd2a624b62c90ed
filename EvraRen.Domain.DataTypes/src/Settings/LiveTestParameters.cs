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

        /// <summary>
        /// Frames recorded per batch. Only the snap and timer modes record in batches (the live
        /// test pauses after each); in the other modes it is -1, no limit, as 003's FramesRecorder
        /// reads it (011's measurement panel shows the batch size only for those two modes).
        /// </summary>
        public int BatchSizeFrames
        {
            get { return RunMode == LiveTestRunMode.RunInSnapMode || RunMode == LiveTestRunMode.RunWithTimer ? _batchSizeFrames : -1; }
            set { _batchSizeFrames = value; }
        }

        [DataMember(Name = "BatchSizeFrames")]
        private int _batchSizeFrames;

        /// <summary>Time between batches when run with the timer.</summary>
        [DataMember]
        public double TimerIntervalMinutes { get; set; }

        [DataMember]
        public bool FramesSaved { get; set; }

        [DataMember]
        public bool DataComputed { get; set; }
    }
}
