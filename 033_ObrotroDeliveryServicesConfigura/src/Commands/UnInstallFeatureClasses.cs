/*
 * Builds the UnInstall-DSFeatureClasses command, passing feature type ids as its featureTypes
 * parameter; any results are discarded.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class UnInstallFeatureClasses : PowerShellCommandBase, IPowerShellCommand
    {
        public UnInstallFeatureClasses(Guid[] featureTypes)
        {
            BuildParameters(featureTypes);
        }

        private void BuildParameters(Guid[] featurePackages)
        {
            // The argument called featurePackages holds the feature type ids from the constructor,
            // and the cmdlet receives them under featureTypes.
            Parameters.Add("featureTypes", featurePackages);
        }


        public string CommandText
        {
            get { return "UnInstall-DSFeatureClasses"; }
        }

        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
