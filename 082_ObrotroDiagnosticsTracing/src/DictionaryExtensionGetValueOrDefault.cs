using System.Collections.Generic;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Returns default(TValue) for a null dictionary or a missing key.
    /// </summary>
    public static class DictionaryExtensionGetValueOrDefault
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null)
            {
                return default(TValue);
            }

            TValue value;
            // TryGetValue sets value to default on a miss, so its result needs no check.
            dictionary.TryGetValue(key, out value);
            return value;
        }
    }
}
