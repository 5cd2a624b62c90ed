/*
 * Exposes the protected range operations of the generic base as public RangeD methods, rewrapping
 * each base result through the private copy constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Represents a range of double values.
    /// </summary>
    [DataContract(Name = "RD")]
    public sealed class RangeD : NumericRange<double, NumericOperationsDouble>
    {
        public RangeD() { }

        public RangeD(double min, double max) : base(min, max) { }

        private RangeD(NumericRange<double, NumericOperationsDouble> other) : base(other) { }



        public bool ContainsRange(RangeD other)
        {
            return base.ContainsRange(other);
        }
        
        /// <summary>
        /// Null when the ranges do not overlap. [0,5] and [3,8] give [3,5], while [0,2] and [3,4]
        /// give null because 3 exceeds 2.
        /// </summary>
        public RangeD GetIntersection(RangeD other)
        {
            NumericRange<double, NumericOperationsDouble> numericRangeResult = base.GetIntersection(other);
            return numericRangeResult != null ? new RangeD(numericRangeResult) : null;
        }
        
        /// <summary>
        /// Spans both ranges including any gap between them: [0,2] and [5,6] give [0,6].
        /// </summary>
        public RangeD GetUnifyingUnion(RangeD other)
        {
            NumericRange<double, NumericOperationsDouble> numericRangeResult = base.GetUnifyingUnion(other);
            return numericRangeResult != null ? new RangeD(numericRangeResult) : null;
        }

        /// <summary>
        /// Edges within maxUnifyingDistance of each other collapse. With distance 2, [0,3] and
        /// [4,10] leave edges 0, 3 and 10, giving [0,3] and [3,10].
        /// </summary>
        public static RangeD[] MergeIntersections(IEnumerable<RangeD> ranges, double maxUnifyingDistance)
        {
            IEnumerable<NumericRange<double, NumericOperationsDouble>> numericResult = NumericRange<double, NumericOperationsDouble>.MergeIntersections(ranges, maxUnifyingDistance);
            return numericResult.Select(range => new RangeD(range)).ToArray();
        }

        // Right side operations
        public static RangeD operator +(RangeD range, double offset)
        {
            // Shifts both ends by the offset: [1,3] + 2 gives [3,5].
            return new RangeD(range.Min + offset, range.Max + offset);
        }

        public static RangeD operator -(RangeD range, double offset)
        {
            return new RangeD(range.Min - offset, range.Max - offset);
        }
    }
}
