using System.Collections.Generic;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A stack of values under keys, holding at most <c>limit</c> values: pushing beyond it drops
    /// the oldest value. Not thread-safe; callers lock <see cref="SyncRoot"/>.
    /// </summary>
    public sealed class KeyedLimitedStack<TKey, TValue>
    {
        private readonly int _limit;
        private readonly LinkedList<KeyValuePair<TKey, TValue>> _items = new LinkedList<KeyValuePair<TKey, TValue>>();
        private readonly object _syncRoot = new object();

        public KeyedLimitedStack(int limit)
        {
            _limit = limit;
        }

        public object SyncRoot
        {
            get { return _syncRoot; }
        }

        public void Push(TKey key, TValue value)
        {
            _items.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
            while (_items.Count > _limit)
                _items.RemoveLast();
        }

        /// <summary>
        /// Takes the value pushed last under the key.
        /// </summary>
        public bool TryPop(TKey key, out TValue value)
        {
            var comparer = EqualityComparer<TKey>.Default;
            for (var node = _items.First; node != null; node = node.Next)
            {
                if (comparer.Equals(node.Value.Key, key))
                {
                    value = node.Value.Value;
                    _items.Remove(node);
                    return true;
                }
            }

            value = default(TValue);
            return false;
        }
    }
}
