/*
 * Prepares the Install-DSAnonymousStoreService call from a CreateStoreInfo. It copies the site's
 * friendly name, id and virtual path, the store's HTTPS flag, and the settings of a single farm
 * into named parameters. The cmdlet's output is ignored.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class CreateAnonymousStoreServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Constructors
        public CreateAnonymousStoreServiceCommand(CreateStoreInfo createStoreInfo)
        {
            CreateStoreInfo = createStoreInfo;
            Parameters.Add("FriendlyName", createStoreInfo.IISSiteDetails.FriendlyName);
            Parameters.Add("SiteId", createStoreInfo.IISSiteDetails.Id);
            Parameters.Add("VirtualPath", createStoreInfo.IISSiteDetails.VirtualPath);
            // Only the first farm of the farmset is sent, so Farms must hold at least one entry;
            // any further farms are not passed to this cmdlet.
            var firstFarm = createStoreInfo.Farmset.Farms[0];
            Parameters.Add("FarmName", firstFarm.FarmName);
            // Servers is turned into an array before being passed as a parameter.
            Parameters.Add("Servers", firstFarm.Servers.ToArray());
            Parameters.Add("TransportType", firstFarm.TransportType);
            Parameters.Add("ServicePort", firstFarm.Port);
            Parameters.Add("SSLRelayPort", firstFarm.SSLRelayPort);
            Parameters.Add("UseHttps", createStoreInfo.UseHttps);
            Parameters.Add("FarmType", firstFarm.FarmType);
            Parameters.Add("LoadBalance", firstFarm.LoadBalance);
        }
        #endregion

        #region Properties

        protected CreateStoreInfo CreateStoreInfo { get; set; }

        #endregion

        #region IPowerShellCommand members

        public string CommandText
        {
            get { return "Install-DSAnonymousStoreService"; }
        }

        /// <summary>
        /// Nothing is read back from the cmdlet.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }

        #endregion
    }
}
