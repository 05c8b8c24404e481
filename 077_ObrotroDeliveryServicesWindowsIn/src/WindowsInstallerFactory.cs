/*
 * Builds IWindowsInstaller instances from an assembly path and a type name read from platform
 * registry properties. The static constructor loads both values once, ResetDefaultImplementation
 * rereads them, and each Create call uses whatever values are current at that time.
 */
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Windows.Installer.Interfaces
{
    /// <summary>
    /// Allows subscribers to replace the default implementation through the platform registry settings
    /// </summary>
    public static class WindowsInstallerFactory
    {
        private const string AssemblyPathPropertyName = "WindowsInstallerAssemblyPath";
        private const string TypePropertyName = "WindowsInstallerType";

        static WindowsInstallerFactory()
        {
            ResetDefaultImplementation();
        }

        public static string AssemblyPath { get; private set; }
        public static string InstallerType { get; private set; }

        public static IWindowsInstaller Create()
        {
            // A new Factory is built on every call, so values reread by ResetDefaultImplementation
            // take effect on the next Create.
            var factory = new Factory<IWindowsInstaller>() { AssemblyPath = AssemblyPath, Typename = InstallerType };
            return factory.Create(null);
        }

        public static void ResetDefaultImplementation()
        {
            // If the stored value is not a string, the as cast leaves null.
            AssemblyPath = StoreFrontRegistry.GetPlatformProperty(AssemblyPathPropertyName) as string;
            InstallerType = StoreFrontRegistry.GetPlatformProperty(TypePropertyName) as string;
        }

    }
}
