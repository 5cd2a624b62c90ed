using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    public enum LiveTestRunMode
    {
        /// <summary>
        /// Only RunAndNotAppend has an explicit value; the rest follow in order.
        /// </summary>
        [EnumMember]
        RunAndNotAppend = 0,
        [EnumMember]
        RunInSnapMode,
        [EnumMember]
        RunWithTimer,
        [EnumMember]
        RunWithoutRecording,
        /// <summary>Frames are kept only while the run lasts (003's FramesRecorder drops them at its end).</summary>
        [EnumMember]
        IndefinitelyCircularBuffer,
    }
}
