/*
 * Reads plugin and extension registrations from HKEY_LOCAL_MACHINE under the
 * DeliveryServicesManagement key and loads matching types from assemblies under the configured
 * install directory. DiscoverPlugins selects plugin keys through GetPluginsToLoad, resolves each
 * key's binary against GetInstallDir, asks the IoC-resolved assembly helper for concrete
 * PluggableScopeNodeBase types, names them after the key and returns them sorted by OrderingHint.
 * DiscoverExtensions goes through DiscoverExtensionsOfType, which walks the enabled subkeys under
 * a service's Extensions key, loads each binary and keeps implementations whose ServiceName
 * matches. Both paths read the install directory before touching any plugin key.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Plugin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.SnapIn.Exceptions;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.SnapIn.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;

    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.Registry;
    using Obrotro.DeliveryServices.Admin.Utils.Types;

    /// <summary>
    /// Enumerates plugins as defined in the HKLM\SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins Registry Key
    /// </summary>
    public class PluginDiscovery : IPluginDiscovery
    {
        /// <summary>
        /// Key whose InstallDir value is the base directory for every plugin and extension binary
        /// path.
        /// </summary>
        private const string ManagementRegistryKeyRoot = @"SOFTWARE\Obrotro\DeliveryServicesManagement";

        private const string InstallDir = "InstallDir";

        private const string PluginRegistryKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins";

        /// <summary>
        /// Format string taking a plugin's subkey name; that key holds the binary path plus the
        /// IsEnabled, IsFirstUsePlugin, Parent and OrderingHint values read below.
        /// </summary>
        private const string PluginRegistryRoot = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\{0}";

        /// <summary>
        /// Takes a service name; each subkey beneath it is one extension, holding its binary path
        /// and IsEnabled flag.
        /// </summary>
        private const string ExtensionRegistryRootFormatString =
            @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\{0}\Extensions";

        /// <summary>
        /// Gets the plugins to enumerate
        /// </summary>
        /// <returns>
        /// A list of IPluggableScopeNodes
        /// </returns>
        public IList<IPluggableScopeNodeFramework> DiscoverPlugins(OperationMode adminConsoleMode, string parentName)
        {
            Logger.TraceInfo("PluginDiscovery.DiscoverPlugins: {0}; {1}", adminConsoleMode, parentName);
            var plugins = new List<IPluggableScopeNodeFramework>();
            var registryHelper = IoC.Resolve<IRegistryHelper>();
            var assemblyHelper = IoC.Resolve<IAssemblyHelper>();

            // Resolved first, so an empty InstallDir throws DeliveryServicesAdminException even
            // when no plugins are registered.
            string installDir = GetInstallDir(registryHelper);

            List<string> pluginsToLoad = GetPluginsToLoad(registryHelper, adminConsoleMode, parentName);

            var allPluginScopeNodes = new List<OrderedScopeNode>();
            foreach (string pluginToLoad in pluginsToLoad)
            {
                // This string value of the plugin key is the assembly path relative to installDir;
                // keys without one are skipped rather than treated as errors.
                var binaryRelativePath = registryHelper.GetStringFromLocalMachine(
                    string.Format(PluginRegistryRoot, pluginToLoad),
                    string.Empty);
                if (string.IsNullOrEmpty(binaryRelativePath))
                {
                    continue;
                }

                int? pluginOrderHint;

                // Optional; a missing hint becomes int.MaxValue below, so unhinted plugins sort
                // after every hinted one.
                pluginOrderHint = registryHelper.GetIntFromLocalMachine(
                    string.Format(PluginRegistryRoot, pluginToLoad),
                    @"OrderingHint");

                // Path.Combine returns binaryRelativePath unchanged when it is rooted, so an
                // absolute path in the registry takes precedence over installDir.
                string binaryPath = System.IO.Path.Combine(installDir, binaryRelativePath);

                Logger.TraceInfo(
                    "PluginDiscovery.DiscoverPlugins: Found {0} ({1})", binaryPath, binaryRelativePath);

                // Load the plugin and get the PluggableScopeNode
                try
                {
                    // Every node found in one assembly shares that plugin's hint; an assembly
                    // yielding no matching types simply contributes nothing.
                    IList<OrderedScopeNode> pluginScopeNodes =
                        assemblyHelper.GetAttributedObjectsFromAssembly<
                                PluggableScopeNodeAttribute, IPluggableScopeNode>(binaryPath, IsPluggableScopeNode)
                                      .Select(
                                          node =>
                                          new OrderedScopeNode
                                              {
                                                  Node = node,
                                                  Order = pluginOrderHint != null
                                                              ? (int)pluginOrderHint
                                                              : int.MaxValue
                                              })
                                      .ToList();

                    foreach (OrderedScopeNode spinNode in pluginScopeNodes)
                    {
                        // Overwrites any PluginName the node set itself, so each node is named
                        // after the registry key it was found under; Navigator.Register rejects an
                        // empty name.
                        spinNode.Node.PluginName = pluginToLoad;
                    }

                    allPluginScopeNodes.AddRange(pluginScopeNodes);
                }
                catch (Exception e)
                {
                    // A failure in any one plugin aborts the whole discovery: no partial list is
                    // returned, and the message carries the failing binary path.
                    throw new PluginLoadException(
                        string.Format(
                            Resources.DeliveryServicesNode_SetUp_Error_loading_plugin,
                            binaryPath),
                        e);
                }
            }

            // OrderBy is a stable sort, so equal hints keep registry enumeration order. Example:
            // A=10, B without a hint, C=5 gives C, A, B.
            plugins.AddRange(allPluginScopeNodes.OrderBy(node => node.Order).Select(node => node.Node));

            return plugins;
        }

        /// <summary>
        /// Gets the extensions registered for a service
        /// </summary>
        /// <returns>
        /// A list of AdminConsoleExtensionBase implementations
        /// </returns>
        public IList<AdminConsoleExtensionBase> DiscoverExtensions(
            string serviceName)
        {
            Logger.TraceInfo("PluginDiscovery.DiscoverExtensions: {0}", serviceName);

            return
                this.DiscoverExtensionsOfType<AdminConsoleExtensionAttribute, AdminConsoleExtensionBase>(
                    ExtensionRegistryRootFormatString,
                    serviceName);
        }

        private IList<TExtensionInterface> DiscoverExtensionsOfType
            <TAttribute, TExtensionInterface>(
            string extensionRegistryKey,
            string serviceName)
            where TAttribute : Attribute
            where TExtensionInterface : AdminConsoleServiceExtensionBase
        {
            Logger.TraceInfo(
                "PluginDiscovery.DiscoverExtensionsOfType: {0} <{1}, {2}>",
                serviceName,
                typeof(TAttribute).FullName,
                typeof(TExtensionInterface).FullName);
            var plugins = new List<TExtensionInterface>();
            var registryHelper = IoC.Resolve<IRegistryHelper>();
            var assemblyHelper = IoC.Resolve<IAssemblyHelper>();

            string installDir = GetInstallDir(registryHelper);

            // We enumerate all of them
            string pluginRegistryRoot = string.Format(extensionRegistryKey, serviceName);
            // Only subkeys not disabled through IsEnabled are returned, in registry enumeration
            // order.
            IList<string> extensionsToLoad = GetExtensionsToLoad(registryHelper, pluginRegistryRoot);

            foreach (string extensionToLoad in extensionsToLoad)
            {
                // Example: service "Mail" and extension "Audit" give
                // SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\Mail\Extensions\Audit.
                string registryPluginRoot = string.Format(pluginRegistryRoot + @"\{0}", extensionToLoad);
                var binaryRelativePath = registryHelper.GetStringFromLocalMachine(registryPluginRoot, string.Empty);
                // Load failures here propagate as thrown rather than being wrapped in
                // PluginLoadException.
                string binaryPath = System.IO.Path.Combine(installDir, binaryRelativePath);

                Logger.TraceInfo("PluginDiscovery.DiscoverExtensionsOfType: Found {0} at {1}",
                    extensionToLoad,
                    binaryPath);

                // Load the extension assembly and get its implementations
                IList<TExtensionInterface> extensionImplementers =
                    assemblyHelper.GetAttributedObjectsFromAssembly<TAttribute, TExtensionInterface>(
                        binaryPath,
                        IsConcreteImplementationOf<TExtensionInterface>);

                // One extension assembly may hold implementations for several services; only those
                // whose ServiceName equals serviceName exactly, by ordinal comparison, are kept.
                plugins.AddRange(
                    extensionImplementers.Where(extension => extension.ServiceName == serviceName));
            }

            return plugins;
        }

        private static bool IsConcreteImplementationOf<TInterface>(Type type)
        {
            Logger.TraceInfo(
                string.Format(
                    "PluginDiscovery.IsConcreteImplementationOf<{0}>: Checking '{1}'...",
                    typeof(TInterface).Name,
                    type.FullName));
            // Used as the type filter for the assembly helper; interfaces and abstract classes
            // report IsAbstract and are rejected, as is any type not assignable to TInterface.
            return !type.IsAbstract && typeof(TInterface).IsAssignableFrom(type);
        }

        private static List<string> GetPluginsToLoad(
            IRegistryHelper registryHelper,
            OperationMode mode,
            string parentName)
        {
            IList<string> keyNames = registryHelper.GetSubKeyNamesFromLocalMachine(PluginRegistryKey);

            var firstUsePlugins = new List<string>();
            var legacyPlugins = new List<string>();

            foreach (string keyName in keyNames)
            {
                // IsEnabled is read with true as its default, so a key without the value is
                // treated as enabled; the key named parentName itself is always excluded.
                bool enabled = registryHelper.GetBoolFromLocalMachine(
                    string.Format(PluginRegistryRoot, keyName), "IsEnabled", true);
                if (enabled && !parentName.Equals(keyName))
                {
                    bool isFirstUsePlugin = registryHelper.GetBoolFromLocalMachine(
                        string.Format(PluginRegistryRoot, keyName), "IsFirstUsePlugin", false);
                    switch (mode)
                    {
                        case OperationMode.FirstUse:
                            {
                                // First-use mode ignores Parent: any enabled plugin flagged
                                // IsFirstUsePlugin is taken, wherever it sits in the hierarchy.
                                if (isFirstUsePlugin)
                                {
                                    firstUsePlugins.Add(keyName);
                                }
                            }

                            break;

                        default:

                            // Other modes keep only direct children of parentName, meaning plugins
                            // whose Parent value equals it exactly; a missing Parent never
                            // matches, since Equals(null) is false.
                            string parent = registryHelper.GetStringFromLocalMachine(
                                string.Format(PluginRegistryRoot, keyName), "Parent");
                            if (parentName.Equals(parent))
                            {
                                legacyPlugins.Add(keyName);
                            }

                            break;
                    }
                }
            }

            var toLoad = new List<string>();
            // For a given mode only one of the two lists can have been filled, so this returns
            // that list in registry enumeration order.
            if (mode == OperationMode.FirstUse)
            {
                toLoad.AddRange(firstUsePlugins);
            }
            else
            {
                toLoad.AddRange(legacyPlugins);
            }

            return toLoad;
        }

        private static List<string> GetExtensionsToLoad(
            IRegistryHelper registryHelper,
            string registryPluginRoot)
        {
            IList<string> keyNames = registryHelper.GetSubKeyNamesFromLocalMachine(registryPluginRoot);

            var extensions = new List<string>();
            foreach (string keyName in keyNames)
            {
                string registryExtensionKey = string.Format(
                    registryPluginRoot + @"\{0}", keyName);

                // Same default as for plugins: true is passed as the fallback, so only an explicit
                // false hides an extension.
                bool enabled = registryHelper.GetBoolFromLocalMachine(registryExtensionKey, "IsEnabled", true);
                if (enabled)
                {
                    extensions.Add(keyName);
                }
            }

            return extensions;
        }

        private static bool IsPluggableScopeNode(Type type)
        {
            Logger.TraceInfo(string.Format("Checking '{0}' against PluggableScopeNodeBase", type.FullName));
            // Filter for DiscoverPlugins: it tests against the PluggableScopeNodeBase class, not
            // the IPluggableScopeNode interface requested from the helper, and rejects abstract
            // types.
            return !type.IsAbstract && typeof(PluggableScopeNodeBase).IsAssignableFrom(type);
        }

        /// <summary>
        /// Pairs a node with its plugin's sort key so nodes gathered from all assemblies can be
        /// sorted once at the end.
        /// </summary>
        private class OrderedScopeNode
        {
            internal IPluggableScopeNodeFramework Node { get; set; }

            internal int Order { get; set; }
        }

        private static string GetInstallDir(IRegistryHelper registryHelper)
        {
            string installDir = registryHelper.GetStringFromLocalMachine(
                ManagementRegistryKeyRoot,
                InstallDir);
            // Shared by both discovery paths; a missing or empty value stops discovery with
            // DeliveryServicesAdminException before any assembly is loaded.
            if (string.IsNullOrEmpty(installDir))
            {
                throw new DeliveryServicesAdminException(Resources.DeliveryServicesNode_No_install_dir);
            }

            return installDir;
        }
    }
}
