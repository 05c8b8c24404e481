using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Removes every feature instance, leaves first (the setup's "Remove-DSFeatureInstance -All");
    /// -Upgrade keeps what an upgrade carries over.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "DSFeatureInstance", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveDSFeatureInstance : DSCmdletBase
    {
        [Parameter(Mandatory = true)]
        public SwitchParameter All { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter Upgrade { get; set; }

        protected override void ProcessRecord()
        {
            if (!this.ShouldProcess("All"))
            {
                return;
            }

            using (this.CreateCmdletTracer("All"))
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    frameworkController.DeleteAllInstances(this.Upgrade.IsPresent);
                    frameworkController.Save();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    WriteWarning(Properties.Resources.RemoveAllFeaturesFailure);
                    WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
