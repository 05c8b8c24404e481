/*
 * Lists the replicated folder names known to the registry's framework controller, writing each
 * name as its own pipeline object. Failures are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Get, "DSReplicatedFolderNames")]
    public class GetDSReplicatedFolderNames : DSCmdletBase
    {
        private const string ReplicatedFolderNamesNoun = "DSReplicatedFolderNames";

        protected override void ProcessRecord()
        {
            try
            {
                var instance = DSRegistry.GetRegistry().FrameworkController;
                // The true flag unrolls ReplicatedFolderNames, so each name is a separate output,
                // and an empty set writes nothing.
                WriteObject(instance.ReplicatedFolderNames, true);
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
