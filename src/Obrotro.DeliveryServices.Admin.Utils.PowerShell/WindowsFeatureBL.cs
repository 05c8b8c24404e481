// The admin utilities' Windows feature business logic, through the server manager's feature cmdlets.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    [Localizable(false)]
    public class WindowsFeatureBL : IWindowsFeatureBL
    {
        private readonly ICommandRunnerFactory factory;

        public WindowsFeatureBL(ICommandRunnerFactory commandRunnerFactory)
        {
            factory = commandRunnerFactory;
        }

        public bool IsFeatureInstalled(string featureName)
        {
            var results = UtilsPowerShellModule.Run(factory, "Get-WindowsFeature", Feature(featureName));
            return results != null && results[0].GetBool("Installed");
        }

        public FeatureOperationResult AddFeature(string featureName)
        {
            return Result(UtilsPowerShellModule.Run(factory, "Install-WindowsFeature", Feature(featureName)));
        }

        public FeatureOperationResult RemoveFeature(string featureName)
        {
            return Result(UtilsPowerShellModule.Run(factory, "Uninstall-WindowsFeature", Feature(featureName)));
        }

        private static Dictionary<string, object> Feature(string featureName)
        {
            return new Dictionary<string, object> { { "Name", featureName } };
        }

        /// <summary>A run without a result failed; its restart state is then unknown.</summary>
        private static FeatureOperationResult Result(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> results)
        {
            if (results == null)
            {
                return new FeatureOperationResult { Success = false, Restart = RestartNeeded.Maybe };
            }

            RestartNeeded restart;
            var restartText = results[0].GetStringMemberValue("RestartNeeded");
            return new FeatureOperationResult
            {
                Success = results[0].GetBool("Success"),
                Restart = System.Enum.TryParse(restartText, true, out restart) ? restart : RestartNeeded.Maybe
            };
        }
    }
}
