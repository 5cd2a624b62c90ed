using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Encapsulates numeric operations such as Add and Halve generically.
    /// </summary>
    public interface NumericOperations<T>
    {
        T Add(T val1, T val2);
        T Negate(T val1);
        T Halve(T val1);
    }

    public struct NumericOperationsFloat : NumericOperations<float>
    {
        public float Add(float val1, float val2)
        {
            return val1 + val2;
        }

        public float Negate(float val1)
        {
            return -val1;
        }

        public float Halve(float val1)
        {
            return val1 / 2;
        }
    }

    public struct NumericOperationsDouble : NumericOperations<double>
    {
        public double Add(double val1, double val2)
        {
            return val1 + val2;
        }

        public double Negate(double val1)
        {
            return -val1;
        }

        public double Halve(double val1)
        {
            return val1 / 2;
        }
    }

    public struct NumericOperationsInt : NumericOperations<int>
    {
        public int Add(int val1, int val2)
        {
            return val1 + val2;
        }

        public int Negate(int val1)
        {
            return -val1;
        }

        public int Halve(int val1)
        {
            // Integer division truncates toward zero: 5 halves to 2, and -5 halves to -2.
            return val1 / 2;
        }
    }

    public struct NumericOperationsDecimal : NumericOperations<decimal>
    {
        public decimal Add(decimal val1, decimal val2)
        {
            return val1 + val2;
        }

        public decimal Negate(decimal val1)
        {
            return -val1;
        }

        public decimal Halve(decimal val1)
        {
            return val1 / 2;
        }
    }
    
    /// <summary>
    /// Represents the range between and including <see cref="Min"/> and <see cref="Max"/>.
    /// </summary>
    [DataContract(Name = "NR")]
    public class NumericRange<T, NumericOperationsT> : MemberwiseEqualityAndClonableObject
        where T : struct, IComparable, IComparable<T>, IConvertible, IEquatable<T>, IFormattable
        where NumericOperationsT : NumericOperations<T>, new()
    {
        /// <summary>
        /// Since generic types can't make legal use of mathematical operators, we have to work around that by an interface method.
        /// This protected static field provides a convenient instance of such an ops object that implements all mathematical operations
        /// using the standard C# operators.
        /// </summary>
        protected static readonly NumericOperationsT Ops = new NumericOperationsT();

        public NumericRange()
            : this(default(T), default(T))
        {
        }

        /// <summary>
        /// Ends are not ordered here; Min above Max is accepted and reported through IsValid.
        /// </summary>
        protected NumericRange(T min, T max)
        {
            Min = min;
            Max = max;
        }

        protected NumericRange(NumericRange<T, NumericOperationsT> other)
            : this(other.Min, other.Max)
        {
        }

        /// <summary>
        /// Minimum value for the range.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public T Min { get; set; }

        /// <summary>
        /// Maximum value for the range.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public T Max { get; set; }

        /// <summary>
        /// Indicates whether the range <see cref="Min"/> is not greater than <see cref="Max"/>.
        /// </summary>
        [Browsable(false)]
        public bool IsValid
        {
            // Equal ends are valid, so a single-point range such as 2..2 counts as valid.
            get { return Min.CompareTo(Max) <= 0; }
        }

        /// <summary>
        /// Calculates the difference between the Max and the Min values.
        /// </summary>
        [Browsable(false)]
        public T RangeSize
        {
            get
            {
                // Computed as Max + (-Min): 2..7 gives 5. An invalid range gives a negative size.
                return Ops.Add(Max, Ops.Negate(Min));
            }
        }

        /// <summary>
        /// Calculates the middle point of the range.
        /// </summary>
        [Browsable(false)]
        public T MiddlePoint
        {
            get
            {
                // The sum is halved in the numeric type: 3..8 gives 5 for int and 5.5 for double.
                return Ops.Halve(Ops.Add(Max, Min));
            }
        }

        public bool ContainsValue(T value)
        {
            // Both ends are inclusive. An invalid range (Min > Max) contains no value.
            return Min.CompareTo(value) <= 0 && value.CompareTo(Max) <= 0;
        }

        protected bool ContainsRange(NumericRange<T, NumericOperationsT> other)
        {
            // Checking only the ends is enough because a range covers every value between its
            // ends.
            return ContainsValue(other.Min) && ContainsValue(other.Max);
        }

        /// <summary>
        /// Finds the range composed of all points in common between <c>this</c> and <c><paramref name="other"/></c>.
        /// </summary>
        protected NumericRange<T, NumericOperationsT> GetIntersection(NumericRange<T, NumericOperationsT> other)
        {
            // max is the larger of the two Mins and becomes the result's Min; min is the smaller
            // Max and becomes its Max. For example, 1..5 with 3..8 gives 3..5.
            T max = GetMaxValue(Min, other.Min);
            T min = GetMinValue(Max, other.Max);

            // no intersection
            if (max.CompareTo(min) > 0)
                return null;

            // result exists
            return new NumericRange<T, NumericOperationsT>(max, min);
        }

        /// <summary>
        /// Compiles a range out of all points in <c>this</c> and <c><paramref name="other"/></c>.
        /// </summary>
        protected NumericRange<T, NumericOperationsT> GetUnifyingUnion(NumericRange<T, NumericOperationsT> other)
        {
            // Always non-null, unlike GetIntersection. The result is a base NumericRange, so
            // derived types must rewrap it.
            T min = GetMinValue(Min, other.Min);
            T max = GetMaxValue(Max, other.Max);

            return new NumericRange<T, NumericOperationsT>(min, max);
        }

        /// <summary>
        /// Unifies a collection of ranges that intersect into a collection of ranges with no intersections at all.
        /// Optionally unifies close but non-intersecting ranges.
        /// Result is sorted by <see cref="Min"/>, i.e. in ascending order.
        /// <para />
        /// <remarks>
        /// This code had only been checked thoroughly for integers and for all tests to pass.
        /// Reducing the distance to below 2 seems to cause bad edge cases.
        ///  </remarks>
        /// </summary>
        /// <param name="maxUnifyingDistance">Maximum distance of independent ranges for which a new unifying range should be created.</param>
        protected static NumericRange<T, NumericOperationsT>[] MergeIntersections(IEnumerable<NumericRange<T, NumericOperationsT>> ranges, T maxUnifyingDistance)
        {
            // Materialized once because it is read for the edges and again for every candidate
            // range.
            NumericRange<T, NumericOperationsT>[] rangesArray = ranges.ToArray();

            // generate a sorted set of edges, using the distance from neighboring edges
            SortedSet<T> edges = new SortedSet<T>(
                rangesArray.SelectMany(range => new[] { range.Min, range.Max }),
                new ProximityComparer(maxUnifyingDistance));

            // The proximity comparer makes the SortedSet drop any edge that compares equal to one
            // already kept, i.e. lies within maxUnifyingDistance of it.
            var resultRangesList = new List<NumericRange<T, NumericOperationsT>>(edges.Count);

            // Null marks that no edge has been seen yet; the first edge only opens the first
            // candidate range.
            T? previousEdge = null;
			foreach (var edge in edges)
            {
                if (previousEdge == null)
                {
                    previousEdge = edge;
                    continue;
                }

                // Each candidate spans two neighbouring kept edges and is kept only if its middle
                // point lies in some input range. For example, 0..3 and 10..12 yield 0..3 and
                // 10..12; the 3..10 gap is dropped because its middle, 6, is in neither.
                var newRange = new NumericRange<T, NumericOperationsT>(previousEdge.Value, edge);
                // If there is a range for which the new range middle point is included, we can make it
                if (rangesArray.Any(range => range.ContainsValue(newRange.MiddlePoint)))
                    resultRangesList.Add(newRange);
    
                previousEdge = edge;
            }

            // Empty input gives an empty array, as does a single point range such as 4..4, since
            // one edge forms no pair.
            return resultRangesList.ToArray();
        }

        protected static T GetAbsValue(T val1)
        {
            // default(T) is zero for the int, float, double and decimal operations defined here.
            if (val1.CompareTo(default(T)) >= 0)
                return val1;

            return Ops.Negate(val1);
        }

        protected static T GetMinValue(T val1, T val2)
        {
            if (val1.CompareTo(val2) <= 0)
                return val1;

            return val2;
        }

        protected static T GetMaxValue(T val1, T val2)
        {
            if (val1.CompareTo(val2) >= 0)
                return val1;

            return val2;
        }

        /// <summary>
        /// Compares a pair of possibles based on their absolute proximity.
        /// </summary>
        [ImmutableObject(true)]
        protected sealed class ProximityComparer : IComparer<T>
        {
            private readonly T _maxUnifyingDistance;

            public ProximityComparer(T maxUnifyingDistance)
            {
                _maxUnifyingDistance = maxUnifyingDistance;
            }

            /// <summary>
            /// Values within the distance compare as equal: with distance 2, Compare(5, 7) returns
            /// 0 while Compare(5, 8) returns -1.
            /// </summary>
            public int Compare(T x, T y)
            {
                if (GetAbsValue(Ops.Add(x, Ops.Negate(y))).CompareTo(_maxUnifyingDistance) <= 0)
                {
                    return 0;
                }
                return x.CompareTo(y);
            }
        }
    }
}
