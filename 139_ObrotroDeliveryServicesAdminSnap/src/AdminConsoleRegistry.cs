/*
 * Collects the registry key paths and value names that the admin console and its plugins read, and
 * reads the console help URL. The plugin keys are built from ManagementRegistryKey, so every
 * plugin path sits below the management key. GetHelpUrlFromRegistry is the only member that
 * touches the registry.
 */
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
	public static class AdminConsoleRegistry
    {
        public const string AdminConsoleRootNodeName = "Root";
        public const string RegistryKey = @"SOFTWARE\Obrotro\DeliveryServices";

        public const string InstallDirValueName = "InstallDir";

        public const string ManagementRegistryKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement";

        /// <summary>
        /// Parent key of all plugin subkeys. PluginKeyFormat and PluginExtensionsKeyFormat write
        /// out the same prefix rather than building on this constant.
        /// </summary>
        public const string PluginsKey = ManagementRegistryKey + @"\Plugins";
        /// <summary>
        /// {0} takes a plugin name; for example, a plugin named Stores gives
        /// SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\Stores.
        /// </summary>
        public const string PluginKeyFormat = ManagementRegistryKey + @"\Plugins\{0}";
        /// <summary>
        /// {0} is the plugin name. For a plugin named Stores this gives
        /// SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\Stores\Extensions.
        /// </summary>
        public const string PluginExtensionsKeyFormat = ManagementRegistryKey + @"\Plugins\{0}\Extensions";

        /// <summary>
        /// The constants below are value names read under a plugin's key. PluginInstallDirValueName
        /// has the same string as InstallDirValueName, but it is read under a different key.
        /// </summary>
        public const string PluginOrderHintValueName = "OrderingHint";
        public const string HelpUrlValueName = "AdminConsoleHelpUrl";
        public const string PluginIsFirstUseValueName = "IsFirstUsePlugin";
        public const string PluginIsEnabledValueName = "IsEnabled";
        public const string PluginParentValueName = "Parent";
        public const string PluginInstallDirValueName = "InstallDir";
        public const string RalveVanSideBySideValueName = "RalveVanSideBySide";
        
        public static string GetHelpUrlFromRegistry()
        {
            // Resolves the helper on each call instead of caching it, so the call depends on the
            // current container registration.
            var registryHelper = IoC.Resolve<IRegistryHelper>();
            // Reads the help URL from the management key, not from the DeliveryServices key.
            return registryHelper.GetStringFromLocalMachine(ManagementRegistryKey, HelpUrlValueName);
        }
    }
}
