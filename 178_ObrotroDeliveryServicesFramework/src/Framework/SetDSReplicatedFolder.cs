/*
 * Sets the replicated folder on the registry's framework controller to Value and then saves the
 * controller. Failures are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Set, "DSReplicatedFolder")]
    public class SetDSReplicatedFolder : DSReplicatedFolderBase
    {
        /// <summary>
        /// Null and empty strings are accepted and passed to SetReplicatedFolder unchanged.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        [AllowEmptyString]
        [AllowNull()]
        public string Value { get; set; }
        
        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    controller.SetReplicatedFolder(this.Value);
                    // Save follows the set, so a SetReplicatedFolder exception skips it.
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
