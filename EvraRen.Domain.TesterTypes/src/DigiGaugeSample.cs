namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Structure representing a DigiGauge sample
    /// </summary>
    public struct DigiGaugeSample
    {
        /// <summary>
        /// Measurement timestamp in us
        /// </summary>
        public ulong TimestampUs;

        /// <summary>
        /// Channel index of the DigiGauge
        /// </summary>
        public int Channel;

        /// <summary>
        /// Normalized measurement value
        /// </summary>
        public double NormalizedValue;
    }
}
