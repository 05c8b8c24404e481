/*
 * Reads values and key listings from HKEY_LOCAL_MACHINE, opening the key path afresh for each call
 * and disposing it when done. Each reader checks that the key exists and that the value name is
 * listed before reading. A missing key, a missing value or any thrown exception becomes a logged
 * result of null, an empty list or the caller's default, so registry exceptions do not reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Admin.Utils.Registry
{
    public class RegistryHelper : IRegistryHelper
    {
        public string GetStringFromLocalMachine(string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    // The value name must match exactly, including case, because Contains compares
                    // the listed names ordinally.
                    if (registry != null && registry.GetValueNames().Contains(valueName))
                    {
                        // A value that is not stored as a string, or is an empty string, falls
                        // through to the not-found log and returns null.
                        string valueString = registry.GetValue(valueName) as string;
                        if (!string.IsNullOrEmpty(valueString))
                        {
                            return valueString;
                        }
                    }
                }
                Logger.TraceError(string.Format("String value not found in registry '{0}\\{1}'", keyPath, valueName));
                return null;
            }
            catch (Exception ex)
            {
                // Any exception from opening or reading the key is logged with its path and
                // reported as null, the same result as a missing value.
                Logger.TraceException(ex, string.Format("Error while getting string from registry '{0}\\{1}'", keyPath, valueName));
                return null;
            }
        }

        public int? GetIntFromLocalMachine(string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (registry != null && registry.GetValueNames().Contains(valueName))
                    {
                        // The unboxing cast succeeds only for a value stored as a 32-bit integer;
                        // any other kind throws, and the catch below turns that into null.
                        var valueInt = (int) registry.GetValue(valueName);
                        return valueInt;
                    }
                }
                Logger.TraceError(string.Format("Integer value not found in registry '{0}\\{1}'", keyPath, valueName));
                return null;
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, string.Format("Error while getting integer from registry '{0}\\{1}'", keyPath, valueName));
                return null;
            }
        }

        public bool GetBoolFromLocalMachine(string keyPath, string valueName, bool defaultValue)
        {
            try
            {
                using (RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (registry != null && registry.GetValueNames().Contains(valueName))
                    {
                        // The value must be stored as text that bool.TryParse accepts, such as
                        // "True" or "false"; a non-string value or other text yields defaultValue
                        // without logging.
                        string valueString = registry.GetValue(valueName) as string;
                        bool retBool;
                        return bool.TryParse(valueString, out retBool)
                               ? retBool
                               : defaultValue;
                    }
                    // Reached when the key is missing or the value name is not listed.
                    Logger.TraceError(string.Format("Boolean value not found in registry '{0}\\{1}'", keyPath, valueName));
                    return defaultValue;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, string.Format("Error while getting boolean from registry '{0}\\{1}'", keyPath, valueName));
                return defaultValue;
            }
        }

        public IList<string> GetSubKeyNamesFromLocalMachine(string keyPath)
        {
            try
            {
                var retList = new List<string>();
                using (RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    // A missing key returns an empty list; only an exception returns null.
                    if (registry != null)
                    {
                        string[] subkeyNames = registry.GetSubKeyNames();
                        retList.AddRange(subkeyNames);
                    }
                }
                return retList;
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, string.Format("Error while getting subkey names from registry '{0}'", keyPath));
                return null;
            }
        }

        public IList<string> GetValueNamesFromLocalMachine(string keyPath)
        {
            try
            {
                var retList = new List<string>();
                using (RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    // As with subkey names, a missing key gives an empty list and an exception
                    // gives null.
                    if (registry != null)
                    {
                        string[] valueNames = registry.GetValueNames();
                        retList.AddRange(valueNames);
                    }
                }
                return retList;
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, string.Format("Error while getting value names from registry '{0}'", keyPath));
                return null;
            }
        }
    }
}
