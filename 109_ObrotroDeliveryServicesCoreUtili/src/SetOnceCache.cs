using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Thread-safe cache whose entries are created once, on first request, and never replaced.
    /// </summary>
    public class SetOnceCache<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> map = new Dictionary<TKey, TValue>();

        public TValue GetOrCreate(TKey key, Func<TKey, TValue> create)
        {
            lock (map)
            {
                TValue value;
                if (!map.TryGetValue(key, out value))
                {
                    value = create(key);
                    map.Add(key, value);
                }
                return value;
            }
        }
    }
}
