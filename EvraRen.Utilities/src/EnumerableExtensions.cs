using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Utilities
{
    public static class EnumerableExtensions
    {
        private static readonly Random ShuffleRandom = new Random();

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Calls the action with each item and its index.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in source)
                action(item, index++);
        }

        /// <summary>
        /// Index of the first item at or after <paramref name="startIndex"/> that matches; -1 when
        /// none does.
        /// </summary>
        public static int IndexOfFirst<T>(this IEnumerable<T> source, Func<T, bool> predicate, int startIndex = 0)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (index >= startIndex && predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Index of the last item that matches; -1 when none does.
        /// </summary>
        public static int IndexOfLast<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            var found = -1;
            foreach (var item in source)
            {
                if (predicate(item))
                    found = index;
                index++;
            }
            return found;
        }

        /// <summary>
        /// The item with the smallest key (the first of equal ones).
        /// </summary>
        public static T MinBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return source.IndexMinOrMaxBy(keySelector, -1).Item1;
        }

        /// <summary>
        /// The item with the largest key (the first of equal ones).
        /// </summary>
        public static T MaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return source.IndexMaxBy(keySelector).Item1;
        }

        /// <summary>
        /// The item with the largest key and its index.
        /// </summary>
        public static Tuple<T, int> IndexMaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return source.IndexMinOrMaxBy(keySelector, 1);
        }

        private static Tuple<T, int> IndexMinOrMaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, int sign)
        {
            var comparer = Comparer<TKey>.Default;
            var found = false;
            var best = default(T);
            var bestKey = default(TKey);
            var bestIndex = -1;
            var index = 0;
            foreach (var item in source)
            {
                var key = keySelector(item);
                if (!found || sign * comparer.Compare(key, bestKey) > 0)
                {
                    found = true;
                    best = item;
                    bestKey = key;
                    bestIndex = index;
                }
                index++;
            }

            if (!found)
                throw new InvalidOperationException("Sequence contains no elements.");

            return Tuple.Create(best, bestIndex);
        }

        /// <summary>
        /// Index of the largest value, nulls skipped; -1 when there is none.
        /// </summary>
        public static int MaxAt(this IEnumerable<double?> values)
        {
            var maxIndex = -1;
            double max = 0;
            var index = 0;
            foreach (var value in values)
            {
                if (value.HasValue && (maxIndex == -1 || value.Value > max))
                {
                    max = value.Value;
                    maxIndex = index;
                }
                index++;
            }
            return maxIndex;
        }

        /// <summary>
        /// The first item of each key, in order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seen.Add(keySelector(item)))
                    yield return item;
            }
        }

        /// <summary>
        /// The items in random order.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            var items = source.ToArray();
            lock (ShuffleRandom)
            {
                for (var i = items.Length - 1; i > 0; i--)
                {
                    var j = ShuffleRandom.Next(i + 1);
                    var swap = items[i];
                    items[i] = items[j];
                    items[j] = swap;
                }
            }
            return items;
        }

        public static IEnumerable<T> ConcatOne<T>(this IEnumerable<T> source, T item)
        {
            foreach (var sourceItem in source)
                yield return sourceItem;
            yield return item;
        }

        /// <summary>
        /// Projects each item; a null item gives <paramref name="defaultValue"/>.
        /// </summary>
        public static IEnumerable<TResult> SelectOrDefault<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector, TResult defaultValue = default(TResult))
        {
            return source.Select(item => item == null ? defaultValue : selector(item));
        }

        public static bool TryFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate, out T found)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    found = item;
                    return true;
                }
            }

            found = default(T);
            return false;
        }

        public static void Swap<T>(this IList<T> list, int first, int second)
        {
            var item = list[first];
            list[first] = list[second];
            list[second] = item;
        }

        /// <summary>
        /// Sets every item to its default, keeping the length.
        /// </summary>
        public static void ClearData<T>(this IList<T> list)
        {
            for (var i = 0; i < list.Count; i++)
                list[i] = default(T);
        }

        /// <summary>
        /// Shortens the list to <paramref name="newLength"/> (greater than 0, not above the current
        /// length) and clears every item.
        /// </summary>
        public static void ReduceAndClearData<T>(this List<T> list, int newLength)
        {
            LegacyContract.Requires<ArgumentOutOfRangeException>(newLength > 0 && newLength <= list.Count, "newLength");

            list.RemoveRange(newLength, list.Count - newLength);
            list.ClearData();
        }

        /// <summary>
        /// Keeps only the items at the given indices, in their order.
        /// </summary>
        public static void Reduce<T>(this List<T> list, IList<int> indicesToKeep)
        {
            var kept = indicesToKeep.Select(index => list[index]).ToList();
            list.Clear();
            list.AddRange(kept);
        }
    }
}
