using Microsoft.Win32;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Reads and writes the delivery services' values under HKEY_LOCAL_MACHINE: the platform key,
    /// the administration (management console) key and the meta installer key.
    /// </summary>
    public static class StoreFrontRegistry
    {
        public static readonly string PlatformRegistryKeyPath = @"SOFTWARE\Obrotro\DeliveryServices";
        public static readonly string AdministrationRegistryKeyPath = @"SOFTWARE\Obrotro\DeliveryServicesManagement";
        public static readonly string MetaInstallerRegistryKeyPath = @"SOFTWARE\Obrotro\MetaInstall";

        /// <summary>
        /// Opens the platform key; null when it does not exist. The caller disposes it.
        /// </summary>
        public static RegistryKey GetPlatformKey(bool writable)
        {
            return Registry.LocalMachine.OpenSubKey(PlatformRegistryKeyPath, writable);
        }

        /// <summary>
        /// Reads a value of an open key; null when the key is null or has no such value.
        /// </summary>
        public static object GetProperty(RegistryKey key, string name)
        {
            return key == null ? null : key.GetValue(name);
        }

        public static void SetProperty(RegistryKey key, string name, object value)
        {
            key.SetValue(name, value);
        }

        /// <summary>
        /// Writes a value under HKEY_LOCAL_MACHINE\<paramref name="keyPath"/>, creating the key if needed.
        /// </summary>
        public static void SetProperty(string keyPath, string name, object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                SetProperty(key, name, value);
            }
        }

        public static object GetPlatformProperty(string name)
        {
            return GetProperty(PlatformRegistryKeyPath, name);
        }

        public static void SetPlatformProperty(string name, object value)
        {
            SetProperty(PlatformRegistryKeyPath, name, value);
        }

        public static object GetAdministrationProperty(string name)
        {
            return GetProperty(AdministrationRegistryKeyPath, name);
        }

        public static object GetMetaInstallerProperty(string name)
        {
            return GetProperty(MetaInstallerRegistryKeyPath, name);
        }

        /// <summary>
        /// Null where the host has no registry (pwsh on Linux leaves Registry.LocalMachine null).
        /// </summary>
        private static object GetProperty(string keyPath, string name)
        {
            using (var key = Registry.LocalMachine?.OpenSubKey(keyPath, false))
            {
                return GetProperty(key, name);
            }
        }
    }
}
