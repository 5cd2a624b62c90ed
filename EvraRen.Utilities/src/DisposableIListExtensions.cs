/*
 * Extension shortcuts that wrap a read-only list in DisposableIList; AsDisposable requires a list,
 * while AsDisposableOrNull returns null for a null list instead of failing.
 */
using System.Collections.Generic;
using EvraRen.Utilities.Contracts;


namespace EvraRen.Utilities
{
    public static class DisposableIListExtensions
    {
        public static DisposableIList<T> AsDisposable<T>(this IReadOnlyList<T> list)
            where T : System.IDisposable
        {
            LegacyContract.Requires<System.ArgumentNullException>(list != null, "list");
            
            return new DisposableIList<T>(list);
        }
        public static DisposableIList<T> AsDisposableOrNull<T>(this IReadOnlyList<T> list)
            where T : System.IDisposable
        {
            if (list == null) return null;

            return new DisposableIList<T>(list);
        }
    }
}
