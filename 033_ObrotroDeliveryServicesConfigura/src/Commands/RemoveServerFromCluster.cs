/*
 * Names the Remove-DSServersFromCluster command, which adds no parameters and ignores its output;
 * ConfigurationWriterBL runs it after registering the modules it needs.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class RemoveServerFromCluster : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get { return "Remove-DSServersFromCluster"; }
        }

        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
