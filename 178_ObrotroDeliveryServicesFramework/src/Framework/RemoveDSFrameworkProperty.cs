/*
 * Deletes a framework property by Key on the registry's framework controller and then persists the
 * change with Save. Errors are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Remove, "DSFrameworkProperty")]
    public class RemoveDSFrameworkProperty : DSFrameworkPropertyBase
    {
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    // Save runs only after the removal returns; if RemoveFrameworkProperty throws,
                    // the catch is reached and nothing is saved.
                    controller.RemoveFrameworkProperty(this.Key);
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
