/*
 * Builds the Install-DSFeatureClasses command, passing the given feature package names as its
 * featurePackages parameter; the command's output is ignored.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class InstallFeatureClasses : PowerShellCommandBase,IPowerShellCommand
    {
        public InstallFeatureClasses(string[] featurePackages)
        {
            BuildParameters(featurePackages);
        }
        private void BuildParameters(string[] featurePackages)
        {
            // The whole array is passed as one parameter value, under the name the cmdlet is
            // called with.
            Parameters.Add("featurePackages", featurePackages);
        }

        public string CommandText
        {
            get { return "Install-DSFeatureClasses"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            
        }
    }
}
