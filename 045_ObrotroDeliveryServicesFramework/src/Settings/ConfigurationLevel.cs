/*
 * Stores a configuration level as GUID text under the platform property "ConfigurationLevel"
 * through StoreFrontRegistry, with Level reading and writing it directly. SetModified writes a
 * freshly generated GUID, so each call leaves a value different from any earlier one. Guid.Empty
 * is reserved to mean that no usable level is recorded.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Win32;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Settings
{
    public static class ConfigurationLevel
    {
        #region Public_properties

        public static Guid Level
        {
            get { return GetConfigurationLevel(); }
            set { SetConfigurationLevel(value); }
        }

        #endregion

        #region Public_methods

        public static void SetModified()
        {
            SetConfigurationLevel(Guid.NewGuid());            
        }

        #endregion

        #region Private_methods

        [Localizable(false)] public static readonly string RegistryKeyPath = "Software\\Obrotro\\DeliveryServices";
        [Localizable(false)] public static readonly string ConfigurationLevelValueName = "ConfigurationLevel";

        private static Guid GetConfigurationLevel()
        {
            // Guid.Empty is what the caller gets when the property is missing, empty or
            // unparsable.
            Guid level = Guid.Empty;
            string value = StoreFrontRegistry.GetPlatformProperty(ConfigurationLevelValueName) as string;
            if (!string.IsNullOrEmpty(value))
            {
                // has a value, should be valid.
                try
                {
                    // Text that is not a valid GUID throws here; the catch only traces it and
                    // keeps Guid.Empty, so the getter never throws to its caller.
                    level = new Guid(value);
                }
                catch (Exception)
                {
                    // oh. it isn't. Odd.
                    Trace.WriteLine(string.Format("ConfigurationLevel: Get failed '{0}', using default", value));
                }
            }
            return level;
        }

        private static void SetConfigurationLevel(Guid value)
        {
            Guid emptyLevel = Guid.Empty;

            // Guid.Empty is rejected because the getter returns it for a missing value, so storing
            // it could not be told apart from an unset level.
            if (emptyLevel.Equals(value))
            {
                throw new ArgumentOutOfRangeException("value");
            }

            StoreFrontRegistry.SetPlatformProperty(ConfigurationLevelValueName, value.ToString());
        }

        #endregion
    }

}
