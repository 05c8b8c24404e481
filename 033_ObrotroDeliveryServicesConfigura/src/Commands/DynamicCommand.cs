/*
 * Wraps command text supplied by the caller as a PowerShell command, so any script line can go
 * through the same runner as the fixed commands; its output is discarded.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class DynamicCommand : PowerShellCommandBase, IPowerShellCommand 
    {
        private string commandText; 

        public DynamicCommand(string command)
        {
            commandText = command;
        }
        public string CommandText
        {
            get { return commandText; }
        }

        /// <summary>
        /// Left empty, so nothing the runner returns is kept.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
            
        }
    }
}
