using System.Collections.Generic;


namespace EvraRen.Utilities
{
    /// <summary>
    /// Container for common <see cref="IDictionary{T,TU}"/> methods
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the specified key and value to the dictionary should it not be already present.
        /// </summary>
        /// <param name="dictionary">Dictionary to extend.</param>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add. The value can be null for reference types.</param>
        public static void AddIfMissing<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // An existing key keeps its old value. A duplicate is ignored rather than throwing or
            // overwriting.
            if (!dictionary.ContainsKey(key)) dictionary.Add(key, value);
        }
    }
}
