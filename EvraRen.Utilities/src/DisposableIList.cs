/*
 * Wraps a read-only list and forwards indexing, count and enumeration to it unchanged, adding only
 * Dispose, which disposes each non-null element. The given list is stored as is, so later changes
 * to it show through the wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvraRen.Utilities.Contracts;


namespace EvraRen.Utilities
{
    /// <summary>
    /// Wraps an IReadOnlyList and implements IDisposable interface on it.
    /// </summary>
    public class DisposableIList<T> : IReadOnlyList<T>, IDisposable
        where T : IDisposable
    {
        public DisposableIList(IReadOnlyList<T> list)
        {
            LegacyContract.Requires<ArgumentNullException>(list != null, "list");
            
            _list = list;
        }


        public void Dispose()
        {
            foreach (var item in _list)
            {
                // No disposed state is kept, so a second call to Dispose disposes the same
                // elements again.
                if (item != null) item.Dispose();
            }
        }


        #region IReadOnlyList implementation

        public T this[int index]
        {
            get { return _list[index]; }
        }

        public int Count
        {
            get { return _list.Count; }
        }
        
        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion


        private readonly IReadOnlyList<T> _list;
    }
}
