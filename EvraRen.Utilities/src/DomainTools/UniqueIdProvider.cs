using System.Collections.Generic;
using System;

namespace EvraRen.Utilities.DomainTools
{
    /// <summary>
    ///     Provider class which increments unique id per specified type.
    /// </summary>
    public class UniqueIdProvider<T> where T : struct, IConvertible
    {
        /// <summary>
        /// Synchronized context.
        /// </summary>
        private readonly object _spinLock = new object();
        /// <summary>
        /// The unique identifier type counter.
        /// </summary>
        private Dictionary<T, int> _uniqueIdTypeCounter = new Dictionary<T, int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UniqueIdProvider{T}"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentException">T must be an enumerated type</exception>
        public UniqueIdProvider()
        {
            // Checked at run time because the generic constraint cannot restrict T to enums.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }
        }

        /// <summary>
        /// Sets the unique identifier type counter.
        /// </summary>
        /// <param name="uniqueIdTypeCounter">The unique identifier type counter.</param>
        public void SetUniqueIdTypeCounter(Dictionary<T, int> uniqueIdTypeCounter)
        {
            // The caller's dictionary is used directly, so later changes to it by either side are
            // shared.
            _uniqueIdTypeCounter = uniqueIdTypeCounter;
        }

        /// <summary>
        /// Resets the unique identifier type counter.
        /// </summary>
        /// <param name="uniqueIdType">Type of the unique identifier.</param>
        public void ResetUniqueIdTypeCounter(T uniqueIdType)
        {
            // The next GetId for this type starts again at 1.
            _uniqueIdTypeCounter.Remove(uniqueIdType);
        }

        /// <summary>
        /// Resets the unique identifier type counter.
        /// </summary>
        public void ResetUniqueIdTypeCounter()
        {
            _uniqueIdTypeCounter.Clear();
        }
        /// <summary>
        /// Gets the unique identifier type counter.
        /// </summary>
        /// <returns>Dictionary&lt;T, System.Int32&gt;.</returns>
        public Dictionary<T, int> GetUniqueIdTypeCounter()
        {
            // Returns a copy, so callers cannot alter the counters through it.
            return new Dictionary<T, int>(_uniqueIdTypeCounter);
        }
        /// <summary>
        /// Gets the identifier per supplied type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Integer unique number in range 1 to <see cref="int.MaxValue"/>; 0 for the zero-valued type.</returns>
        public int GetId(T type)
        {
            // The zero-valued enum member always gets 0 and never advances a counter.
            if (Convert.ToInt64(type) == 0)
            {
                return 0;
            }

            lock (_spinLock)
            {
                // The first request for a type therefore returns 1.
                if (!_uniqueIdTypeCounter.ContainsKey(type))
                {
                    _uniqueIdTypeCounter.Add(type, 0);
                }

                // Incremented under the lock so that concurrent callers receive distinct ids.
                return ++_uniqueIdTypeCounter[type];
            }
        }
    }
}
