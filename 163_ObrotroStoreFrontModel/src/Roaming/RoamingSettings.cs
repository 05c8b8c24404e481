using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    /// <summary>
    /// Contains settings applied for plugin
    /// </summary>
    public class RoamingSettings : Dictionary<string, IRoamingSettingsObject>
    {
        /// <summary>
        /// Each value is cloned through IRoamingSettingsObject, so each setting is copied
        /// separately.
        /// </summary>
        public RoamingSettings Clone()
        {
            var c = new RoamingSettings();
            foreach (var key in Keys)
            {
                c.Add(key, this[key].Clone());
            }
            return c;
        }

        /// <summary>
        /// Tries to find key-object pair, key is the object type
        /// </summary>
        public T GetRoamingSetting<T>()
        {
            // Returns the first value of type T in dictionary order, not a lookup by key.
            var result = Values.FirstOrDefault(roamingSetting => roamingSetting is T);
            if (result != null)
            {
                return (T)result;
            }
            // When no value of type T exists, returns null for reference types and the default
            // value for value types.
            return default(T);
        }
    }
}
