/*
 * Builds the parameter set for the "Install-DSStoreService2" command from one CreateStoreInfo,
 * reading site details, virtual paths, flags and the first farm's settings in its constructor.
 * Every parameter is fixed once the object exists, and SetResult discards whatever the command
 * returns.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    
    [Localizable(false)]
    public class CreateStoreServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Kept so derived types can reach the input; reassigning it after construction does not
        /// change the parameters already added.
        /// </summary>
        protected CreateStoreInfo CreateStoreInfo
        {
            get;
            set;
        }
        
        public CreateStoreServiceCommand(CreateStoreInfo createStoreInfo)
        {
            // Assigned first because each later line reads through the property; a null
            // createStoreInfo, IISSiteDetails or Farmset makes these reads throw
            // NullReferenceException.
            CreateStoreInfo = createStoreInfo;
            Parameters.Add("FriendlyName", CreateStoreInfo.IISSiteDetails.FriendlyName);
            Parameters.Add("SiteId", CreateStoreInfo.IISSiteDetails.Id);
            Parameters.Add("StoreVirtualPath", CreateStoreInfo.IISSiteDetails.VirtualPath);
            Parameters.Add("AuthVirtualPath", CreateStoreInfo.AuthVirtualPath);
            Parameters.Add("WebReceiverVirtualPath", CreateStoreInfo.WebReceiverVirtualPath);
            Parameters.Add("IsAnonymous", CreateStoreInfo.IsAnonymous);
            Parameters.Add("IsWebReceiverDefaultSite", CreateStoreInfo.IsWebReceiverDefaultSite);

            var farmset = CreateStoreInfo.Farmset;
            // Only the first farm is sent, so Farms must hold at least one entry, and any further
            // farms are not passed by this command.
            var farmSettings = farmset.Farms[0];
            Parameters.Add("FarmName", farmSettings.FarmName);
            Parameters.Add("Servers", farmSettings.Servers.ToArray());
            Parameters.Add("TransportType", farmSettings.TransportType);
            Parameters.Add("ServicePort", farmSettings.Port);
            Parameters.Add("SSLRelayPort", farmSettings.SSLRelayPort);
            // UseHttps comes from CreateStoreInfo, not from the farm settings, even though it sits
            // among the farm parameters.
            Parameters.Add("UseHttps", CreateStoreInfo.UseHttps);
            Parameters.Add("FarmType", farmSettings.FarmType);
            Parameters.Add("LoadBalance", farmSettings.LoadBalance);
            Parameters.Add("AllFailedBypassDuration", farmSettings.AllFailedBypassDuration);
            Parameters.Add("BypassDuration", farmSettings.BypassDuration);
            Parameters.Add("MaxFailedServersPerRequest", farmSettings.MaxFailedServersPerRequest);
            Parameters.Add("TicketTimeToLive", farmSettings.TicketTimeToLive);
        }


        public string CommandText
        {
            get
            {
                return "Install-DSStoreService2";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
