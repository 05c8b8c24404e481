namespace Obrotro.DeliveryServices.Framework.Administration.Commands.LocalGroup
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Deletes an existing local group.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveDSLocalGroup : DSCmdletBase
    {
        /// <summary>
        /// The noun
        /// </summary>
        public const string Noun = "DSLocalGroup";

        /// <summary>
        /// Gets or sets the group name that will be deleted.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string GroupName { get; set; }

        /// <summary>
        /// Delete the local group
        /// </summary>
        protected override void ProcessRecord()
        {
            // This gives the action name "Remove_DSLocalGroup" for the tracer.
            const string action = VerbsCommon.Remove + "_" + Noun;
            using (this.CreateCmdletTracer(action))
            {
                try
                {
                    // The group is named only by GroupName. Any failure is caught below and
                    // reported without stopping the pipeline.
                    LocalGroupManager.DeleteGroup(this.GroupName, true);
                }
                catch (Exception ex)
                {
                    // The exception is traced, then surfaced as a non-terminating error so later
                    // pipeline input still runs.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Remove, Noun, ex);

                    // error output
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(err);
                }
            }
        }
    }
}
