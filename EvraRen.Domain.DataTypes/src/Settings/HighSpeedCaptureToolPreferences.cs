using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>What the high-speed capture tool last used (kept in HiddenSystemInfo).</summary>
    public class HighSpeedCaptureToolPreferences : MemberwiseEqualityAndClonableObject
    {
        public HighSpeedCaptureToolPreferences()
        {
            PretriggerLengthPercentage = PretriggerLengthPercentage.Zero;
        }

        public PretriggerLengthPercentage PretriggerLengthPercentage { get; set; }

        /// <summary>Frames to record; null for as many as the camera can hold.</summary>
        public int? RecordedSequenceLength { get; set; }

        public SequenceLengthUnit SequenceLengthUnit { get; set; }
    }
}
