using System.Runtime.Serialization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Represents a range of decimal values.
    /// </summary>
    [DataContract(Name = "RM")]
    public sealed class RangeM : NumericRange<decimal, NumericOperationsDecimal>
    {
        public RangeM() { }

        /// <summary>
        /// Decimal halving is exact here: MiddlePoint of 0.1..0.2 is 0.15.
        /// </summary>
        public RangeM(decimal min, decimal max) : base(min, max) { }
    }
}
