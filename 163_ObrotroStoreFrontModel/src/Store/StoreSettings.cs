using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;


namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A dictionary of settings
    /// </summary>
    public class StoreSettings : Dictionary<string, IStoreSettingsObject>
    {
        /// <summary>
        /// A mechanism to clone all the contents of this dictionary of settings
        /// </summary>
        /// <returns></returns>
        public StoreSettings Clone()
        {
            var c = new StoreSettings();

            foreach (var key in Keys)
            {
                // Each value is cloned, and the keys are reused as they are.
                c.Add(key, this[key].Clone());
            }
            return c;
        }

        /// <summary>
        /// Get a setting of a specific type
        /// </summary>
        /// <typeparam name="T">The type of setting to get</typeparam>
        /// <returns>An instance of the setting or null</returns>
        public T GetStoreSettingSetting<T>()
        {
            // This returns the first value that is assignable to T, in the order the dictionary
            // enumerates its values. A value of a derived type also matches.
            var settingForType = Values.FirstOrDefault(authSetting => authSetting is T);
            if (settingForType != null)
            {
                return (T)settingForType;
            }
            return default(T);
        }
    }
}
