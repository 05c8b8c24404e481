/*
 * Builds the Remove-DSFeatureInstances command, passing the ids of the instances to delete as its
 * featureInstances parameter; whatever the cmdlet returns is dropped.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class RemoveFeatureInstances : PowerShellCommandBase,IPowerShellCommand
    {
       
        public RemoveFeatureInstances(Guid [] instances)
        {
            BuildParameters(instances);
        }
        private void BuildParameters(Guid[] instances)
        {
            // The whole Guid array is passed as one value, so a single run covers every id given.
            Parameters.Add("featureInstances", instances);
        }

        public string CommandText
        {
            get { return "Remove-DSFeatureInstances"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            
        }
    }
}
