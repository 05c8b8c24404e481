using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value stored under the key, or <paramref name="defaultValue"/> when there is none.
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The value stored under the key; when there is none, the creator's value is stored and returned.
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> creator)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = creator();
                dictionary[key] = value;
            }
            return value;
        }

        /// <summary>
        /// Adds every pair of <paramref name="source"/>; a key already present throws, as Add does.
        /// </summary>
        public static void AddAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            foreach (var pair in source)
            {
                dictionary.Add(pair.Key, pair.Value);
            }
        }
    }
}
