namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Contains information about a single input range.
    /// </summary>
    public class RangeInfo
    {
        /// <summary>
        /// Constructs a new RangeInfo instance.
        /// </summary>
        /// <param name="description">A human-readable desription of the range e.g. "0 ~ 2.5 V"</param>
        /// <param name="rangeLow">Low limit of the range.</param>
        /// <param name="rangeHigh">High limit of the range.</param>
        public RangeInfo(string description, float rangeLow, float rangeHigh)
        {
            // Limits are stored exactly as given and are not reordered.
            Description = description;
            // Milliamp ranges also store amps in these Volts-named properties.
            RangeLowVolts = rangeLow;
            RangeHighVolts = rangeHigh;
        }

        /// <summary>
        /// A human-readable desription of the range e.g. "0 ~ 2.5 V"
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Low limit of the range.
        /// </summary>
        public float RangeLowVolts { get; private set; }

        /// <summary>
        /// High limit of the range.
        /// </summary>
        public float RangeHighVolts { get; private set; }

        /// <summary>
        /// The range of the input (RangeHighVolts - RangeLowVolts).
        /// </summary>
        public float RangeVolts { get { return RangeHighVolts - RangeLowVolts; } }
    }
}
