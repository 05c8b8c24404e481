/*
 * Wraps the Read-STFNetScalerConfiguration PowerShell command. The constructor sends the file path
 * as the Path parameter, and CommandText names the cmdlet. SetResult stores the returned document
 * in NetScalerConfiguration. When no result is reported, the property keeps its earlier value,
 * which is null on a new instance.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    [Localizable(false)]
    internal class ReadNetScalerConfigurationCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public ReadNetScalerConfigurationCommand(string path)
        {
            Parameters.Add("Path", path);
        }

        public NetScalerConfigurationDocument NetScalerConfiguration { get; private set; }

        public string CommandText
        {
            get { return "Read-STFNetScalerConfiguration"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }
            // Only the first returned object is kept, and the cast throws if its base object is
            // not a NetScalerConfigurationDocument.
            NetScalerConfiguration = (NetScalerConfigurationDocument)(results.First().BaseObject);
        }
    }
}
