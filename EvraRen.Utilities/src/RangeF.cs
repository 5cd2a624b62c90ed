using System.Runtime.Serialization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Represents a range of float values.
    /// </summary>
    [DataContract(Name = "RF")]
    public sealed class RangeF : NumericRange<float, NumericOperationsFloat>
    {
        /// <summary>
        /// The parameterless constructor gives the range 0..0, which counts as valid.
        /// </summary>
        public RangeF() { }

        public RangeF(float min, float max)
            : base(min, max) { }
    }
}
