// The admin utilities' business logic: the site's delivery-services applications, its base host address and
// whether it is configured, through the utilities script module; plugins are switched in the console's registry.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    [Localizable(false)]
    public class UtilitiesBL : IUtilitiesBL
    {
        private const string PluginKeyFormat = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\{0}";

        private readonly ICommandRunnerFactory factory;

        public UtilitiesBL(ICommandRunnerFactory commandRunnerFactory)
        {
            factory = commandRunnerFactory;
        }

        public ServerInfo LocalServer
        {
            get { return ServerInfo.LocalServer; }
        }

        public IList<IISSiteDetails> GetDeliveryServicesWebApplications()
        {
            var results = UtilsPowerShellModule.Run(factory, "Get-DSWebApplications");
            return results == null ? new List<IISSiteDetails>() : results.Where(r => r != null).Select(IISUtils.GetIISSiteDetails).ToList();
        }

        public bool IsSiteConfigured()
        {
            var results = UtilsPowerShellModule.Run(factory, "Get-DSIsSiteConfigured");
            return results != null && results[0].GetBool("IsSiteConfigured");
        }

        public void GetBaseHostUri(out string hostBaseUri, out long siteId)
        {
            var results = UtilsPowerShellModule.Run(factory, "Get-DSHostBaseUrl");
            hostBaseUri = results == null ? null : results[0].GetStringMemberValue("HostBaseUrl");
            siteId = results == null ? 0 : results[0].GetLong("SiteId", 0);
        }

        public void SetBaseHostUri(string uri, long siteId)
        {
            UtilsPowerShellModule.Run(factory, "Set-DSHostBaseUrl", new Dictionary<string, object> { { "HostBaseUrl", uri }, { "SiteId", siteId } });
        }

        public string GetSuggestedBaseHostUri(long siteId)
        {
            var results = UtilsPowerShellModule.Run(factory, "Get-DSSuggestedHostBaseUrl", new Dictionary<string, object> { { "SiteId", siteId } });
            return results == null ? null : results[0].GetStringMemberValue("HostBaseUrl");
        }

        public void RemoveBaseHostUri()
        {
            UtilsPowerShellModule.Run(factory, "Remove-DSHostBaseUrl");
        }

        /// <summary>A plugin is enabled unless its key sets IsEnabled false, as the console's plugin discovery reads it.</summary>
        public bool GetPluginEnabledStatus(string pluginName)
        {
            return IoC.Resolve<IRegistryHelper>().GetBoolFromLocalMachine(string.Format(PluginKeyFormat, pluginName), "IsEnabled", true);
        }

        public void SetPluginEnabledStatus(string pluginName, bool isEnabled)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(string.Format(PluginKeyFormat, pluginName)))
            {
                key.SetValue("IsEnabled", isEnabled ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
