/*
 * Removes the replicated folder given by Value from the registry's framework controller and then
 * persists the change with Save. Errors are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Remove, "DSReplicatedFolder")]
    public class RemoveDSReplicatedFolder : DSReplicatedFolderBase
    {
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Value { get; set; }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    // Save runs only after the removal returns; if RemoveReplicatedFolder throws,
                    // nothing is saved.
                    controller.RemoveReplicatedFolder(Value);
                    controller.Save();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
