namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities
{
    using System.Collections.Generic;

    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key, or defaultValue when the key is missing.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
