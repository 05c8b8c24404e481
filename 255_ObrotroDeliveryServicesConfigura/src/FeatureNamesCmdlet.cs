/*
 * Implements Get-DSConfigurableFeatureNames. It loads the framework controller, then writes one
 * string for each top-level configurable feature instance with a non-empty name. These are the
 * names NewDrive looks up through its DSName parameter.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationProvider.Model;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider
{
    [Cmdlet(VerbsCommon.Get, "DSConfigurableFeatureNames", ConfirmImpact = ConfirmImpact.Low)]
    public class FeatureNamesCmdlet : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
            controller.Load();
            var names = Model.Helpers.GetConfigurableFeatureNames(controller.FeatureInstances);
            foreach (var name in names)
            {
                WriteObject(name);
            }
        }
    }
}
