using System;
using System.Collections.Generic;


namespace EvraRen.Utilities
{
    /// <summary>
    /// Wraps a specified array of disposable items. The array is disposed when the wrapper is disposed. Also, it carries an optional index that tells which item this wrapper is interested in. It is disposed with the other items but the name emphasises the fact that this is the item that is most fundamantally responsible for making this object useful and, if it is disposed, this wrapper shuts down as well.
    /// 
    /// Disposables array is expected to contain alive disposables at the construction time. Afterwards they can be disposed without affecting this wrapper and it can be expected to behave correctly. If disposed at the construction time it is obviously not guaranteed to behave correctly. The assumptions are made to minimise the amount of checks performed in client code.
    /// </summary>
    public sealed class DisposableArrayAdapter<T> : IDisposable
        where T : class, IDisposable
    {
        /// <summary>
        /// The optional index comes before the params array, so passing items without naming the
        /// parameters requires an explicit index argument, such as null.
        /// </summary>
        public DisposableArrayAdapter(int? index = null, params T[] items)
        {
            Reset(index, items);
        }



        /// <returns>The most significant and distinguished item, that is, the item the array shall be disposed if and only if it is disposed itself. Null is returned if the index is null.</returns>
        public T Item
        {
            // Null when no index is set. Otherwise the index was range-checked against the current
            // items when it was assigned.
            get { return _index.HasValue ? _items[_index.Value] : null; }
        }
        /// <summary>
        /// <exception cref="ArgumentException">If the value is outside of the collection range.</exception>
        /// </summary>
        public int? Index
        {
            get { return _index; }
            set
            {
                if (value.HasValue)
                {
                    // Validated against Items, so the new array must already be stored before
                    // Index is assigned.
                    if (!(0 <= value.Value && value.Value < Items.Count))
                    {
                        throw new ArgumentException("Index is outside of the collection range.");
                    }

                    _index = value;

                    return;
                }

                _index = value;
            }
        }

        /// <returns>All the provided disposables.</returns>
        public IReadOnlyList<T> Items
        {
            get { return _items; }
        }



        public void Dispose()
        {
            // Only the items are disposed. The wrapper itself stays usable and can be given new
            // items through Reset.
            DisposeItems();
        }
        
        /// <summary>
        /// Use to replace the current set with a new.
        /// </summary>
        /// <param name="index">see Index property.</param>
        /// <param name="items">see Items property.</param>
        /// <exception cref="ArgumentNullException">If the argument 'items' is null or it contains a null reference.</exception>
        public void Reset(int? index = null, params T[] items)
        {
            // The current items are disposed before the new arguments are validated, so they are
            // gone even if this call then throws.
            DisposeItems();

            if (items == null)    throw new ArgumentNullException("items", "Array must be non-null.");
            foreach (var item in items)
            {
                if (item == null) throw new ArgumentNullException("items", "Items must be non-null.");
            }

            // Must come before setting Index, because the setter checks the range against Items.
            _items = items;
            // Goes through the setter, so an out-of-range index throws ArgumentException after the
            // items are already replaced.
            Index = index;
        }


        private void DisposeItems()
        {
            foreach (var item in _items)
            {
                item.Dispose();
            }
        }



        private int? _index;
        
        /// <summary>
        /// Starts as an empty array so the first DisposeItems call from the constructor does
        /// nothing.
        /// </summary>
        private T[] _items = new T[0];
    }
}
