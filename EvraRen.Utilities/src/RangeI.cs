using System.Runtime.Serialization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Represents a range of integer values.
    /// </summary>
    [DataContract(Name = "RI")]
    public sealed class RangeI : NumericRange<int, NumericOperationsInt>
    {
        /// <summary>
        /// Default range is 0..0. Halve truncates, so MiddlePoint of 1..4 is 2.
        /// </summary>
        public RangeI() { }

        public RangeI(int min, int max) : base(min, max) { }
    }
}
