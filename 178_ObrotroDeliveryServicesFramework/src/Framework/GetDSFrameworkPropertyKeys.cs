/*
 * Lists the names of the framework properties from the registry's framework controller, writing
 * each name as its own pipeline object. Unlike the other property cmdlets, it derives directly
 * from DSCmdletBase. Failures are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Get, "DSFrameworkPropertyKeys")]
    public class GetDSFrameworkPropertyKeys : DSCmdletBase
    {
        private const string FrameworkPropertyKeysNoun = "DSFrameworkPropertyKeys";

        protected override void ProcessRecord()
        {
            try
            {
                var instance = DSRegistry.GetRegistry().FrameworkController;
                // The true flag unrolls FrameworkPropertyNames, so each name is a separate output,
                // and an empty set writes nothing.
                WriteObject(instance.FrameworkPropertyNames, true);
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
