/*
 * List helpers that keep a list at a wanted size: one grows it with default-constructed items, the
 * other shrinks it and disposes what it removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Utilities
{
    /// <see cref="MachineCanvas"/>
    public static class CanvasExtensions
    {
        /// <summary>
        /// Appends new T() until index is valid, then returns that element. With 2 items and index
        /// 4, three items are added and the fifth is returned.
        /// </summary>
        public static T AddOrModify<T>(this IList<T> collection, int index) where T : new()
        {
            while (index >= collection.Count)
            {
                collection.Add(new T());
            }

            return collection[index];
        }

        public static void TrimExcess<T>(this IList<T> collection, int count) where T : IDisposable
        {
            // fast exits
            if (collection.Count <= count)
                return;

            // optimized version for List - in order not the get the last element
            var list = collection as List<T>;
            if (list != null)
            {
                list.TrimExcess(count);
                return;
            }

            // slow version
            while (collection.Count > count)
            {
                collection.Last().Dispose();
                collection.RemoveAt(collection.Count - 1);
            }
        }

        /// <summary>
        /// Disposes the items from index count to the end, then removes them with one RemoveRange
        /// instead of one removal per item.
        /// </summary>
        private static void TrimExcess<T>(this List<T> collection, int count) where T : IDisposable
        {
            for (int i = count; i < collection.Count; i++)
            {
                collection[i].Dispose();
            }
            collection.RemoveRange(count, collection.Count - count);
        }
    }
}
