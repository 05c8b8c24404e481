/*
 * Writes the framework controller held by the registry to the pipeline as a single object, so that
 * later commands in a script can call it directly. Any failure in reaching the registry is traced
 * and written as a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Get, "DSFrameworkController", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSFrameworkController : DSCmdletBase
    {
        private const string FrameworkNoun = "DSFrameworkController";

        protected override void ProcessRecord()
        {
            try
            {
                // The controller is written as one object and is not enumerated.
                this.WriteObject(DSRegistry.GetRegistry().FrameworkController);
            }
            catch (Exception e)
            {
                TraceLine("Get-DSFrameworkController: {0}", e);
                ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                this.WriteError(errorRecord);
            }
        }
        
    }
}
