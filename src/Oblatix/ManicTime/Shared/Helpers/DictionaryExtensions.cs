/*
 * Reads a dictionary entry without throwing: a missing key gives default(TValue), such as null or
 * 0.
 */
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared.Helpers
{
    public static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
