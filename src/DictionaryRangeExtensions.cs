using System.Collections.Generic;

internal static class DictionaryRangeExtensions
{
    /// <summary>
    /// Adds every entry of items; a key already present throws, as Add does.
    /// </summary>
    public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> items)
    {
        foreach (KeyValuePair<TKey, TValue> item in items)
            dictionary.Add(item.Key, item.Value);
    }
}
