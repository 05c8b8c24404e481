// Stand-in for the setup engine's registry access (Obrotro.Cxmi.Common): the registry service the engine
// serves to its steps, a value reader with a tracer, and the service lookup; over Microsoft.Win32.Registry.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Obrotro.Cxmi.Common
{
    /// <summary>Registry keys named in full, e.g. HKEY_LOCAL_MACHINE\Software\...</summary>
    public interface IRegistry
    {
        bool KeyExists(string key);
        /// <summary>The key's values by name.</summary>
        IEnumerable<KeyValuePair<string, object>> GetValues(string key);
        void SetValue(string key, string name, object value);
    }

    public class CxmiRegistry : IRegistry
    {
        public bool KeyExists(string key)
        {
            using (var subKey = Open(key, false))
            {
                return subKey != null;
            }
        }

        public IEnumerable<KeyValuePair<string, object>> GetValues(string key)
        {
            using (var subKey = Open(key, false))
            {
                return subKey == null
                    ? new List<KeyValuePair<string, object>>()
                    : subKey.GetValueNames().Select(name => new KeyValuePair<string, object>(name, subKey.GetValue(name))).ToList();
            }
        }

        public void SetValue(string key, string name, object value)
        {
            Registry.SetValue(key, name, value);
        }

        private static RegistryKey Open(string key, bool writable)
        {
            var separator = key.IndexOf('\\');
            var hive = separator < 0 ? key : key.Substring(0, separator);
            RegistryKey root;
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": root = Registry.LocalMachine; break;
                case "HKEY_CURRENT_USER": root = Registry.CurrentUser; break;
                case "HKEY_CLASSES_ROOT": root = Registry.ClassesRoot; break;
                case "HKEY_USERS": root = Registry.Users; break;
                default: throw new ArgumentException("Unknown registry hive: " + hive, "key");
            }

            return separator < 0 ? root : root.OpenSubKey(key.Substring(separator + 1), writable);
        }
    }

    public static class RegistryHelper
    {
        /// <summary>Reads a value as a string; null when the key or value is missing or can't be read (traced).</summary>
        public static void GetValue(string key, string valueName, Action<string> tracer, out string value)
        {
            value = null;
            try
            {
                var read = Registry.GetValue(key, valueName, null);
                value = read == null ? null : read.ToString();
            }
            catch (Exception ex)
            {
                tracer(string.Format("[RegistryHelper::GetValue] Unable to read {0}\\{1}: {2}", key, valueName, ex.Message));
            }
        }
    }

    public static partial class ServiceLocator
    {
        /// <summary>The instance registered for the type; throws when none is.</summary>
        public static T GetService<T>()
        {
            lock (Services)
            {
                object service;
                if (!Services.TryGetValue(typeof(T), out service))
                {
                    throw new InvalidOperationException("No service registered for " + typeof(T).FullName);
                }

                return (T)service;
            }
        }
    }
}
