using System.Collections.Generic;
using Microsoft.Win32;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// The process's framework controller and install paths. A host sets them with SetRegistry;
    /// otherwise the first GetRegistry loads them from the platform registry key: InstallDir, the
    /// controller class named by FrameworkControllerType (and FrameworkControllerAssemblyPath), and
    /// the values of the FrameworkControllerData subkey, handed to the controller's constructor.
    /// </summary>
    public class DSRegistry
    {
        public const string InstallDirValueName = "InstallDir";
        public const string FrameworkControllerTypeValueName = "FrameworkControllerType";
        public const string FrameworkControllerAssemblyPathValueName = "FrameworkControllerAssemblyPath";
        public const string FrameworkControllerDataKeyName = "FrameworkControllerData";
        public const string LightweightFrameworkControllerTypeValueName = "LightweightFrameworkControllerType";

        private static readonly object RegistryLock = new object();
        private static DSRegistry current;

        public IFrameworkController FrameworkController { get; set; }

        /// <summary>
        /// The read-only controller named by LightweightFrameworkControllerType (in the framework
        /// controller's assembly), built on the same FrameworkControllerData; null when not named.
        /// </summary>
        public ILightweightFrameworkController LightweightFrameworkController { get; set; }

        public DSPath Path { get; set; }

        public static DSRegistry GetRegistry()
        {
            lock (RegistryLock)
            {
                return current ?? (current = Load());
            }
        }

        public static void SetRegistry(DSRegistry registry)
        {
            lock (RegistryLock)
            {
                current = registry;
            }
        }

        /// <summary>
        /// Drops the current registry, so the next GetRegistry loads it afresh.
        /// </summary>
        public static void Close()
        {
            SetRegistry(null);
        }

        private static DSRegistry Load()
        {
            using (RegistryKey platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                if (platformKey == null)
                {
                    throw new RegistryNotFoundException(StoreFrontRegistry.PlatformRegistryKeyPath);
                }

                var installDir = StoreFrontRegistry.GetProperty(platformKey, InstallDirValueName) as string;
                if (string.IsNullOrEmpty(installDir))
                {
                    throw new DSPathNotFoundException(InstallDirValueName);
                }

                var registryData = new Dictionary<string, object>();
                using (RegistryKey dataKey = platformKey.OpenSubKey(FrameworkControllerDataKeyName, false))
                {
                    if (dataKey != null)
                    {
                        foreach (string name in dataKey.GetValueNames())
                        {
                            registryData[name] = dataKey.GetValue(name);
                        }
                    }
                }

                var factory = new Factory<IFrameworkController>
                {
                    Typename = StoreFrontRegistry.GetProperty(platformKey, FrameworkControllerTypeValueName) as string,
                    AssemblyPath = StoreFrontRegistry.GetProperty(platformKey, FrameworkControllerAssemblyPathValueName) as string
                };
                IFrameworkController controller = factory.Create(new object[] { registryData });
                if (controller == null)
                {
                    throw new FrameworkControllerNotFoundException(FrameworkControllerTypeValueName);
                }

                var lightweightFactory = new Factory<ILightweightFrameworkController>
                {
                    Typename = StoreFrontRegistry.GetProperty(platformKey, LightweightFrameworkControllerTypeValueName) as string,
                    AssemblyPath = factory.AssemblyPath
                };

                controller.Load();
                return new DSRegistry
                {
                    FrameworkController = controller,
                    LightweightFrameworkController = lightweightFactory.Create(new object[] { registryData }),
                    Path = new DSPath(installDir)
                };
            }
        }
    }
}
