using System.Collections.Generic;

namespace Shared.Core.Utilities
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the value under the key, or replaces the value already there.
        /// </summary>
        public static void Set<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
