namespace Obrotro.DeliveryServices.Framework.Administration.Commands.LocalGroup
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Adds a new local group.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class AddDSLocalGroup : DSCmdletBase
    {
        /// <summary>
        /// The noun
        /// </summary>
        public const string Noun = "DSLocalGroup";

        /// <summary>
        /// Gets or sets the group name that will be added.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public string Description { get; set; }

        /// <summary>
        /// Create the local group
        /// </summary>
        protected override void ProcessRecord()
        {
            // This gives the action name "Add_DSLocalGroup" for the tracer.
            const string action = VerbsCommon.Add + "_" + Noun;
            using (this.CreateCmdletTracer(action))
            {
                try
                {
                    // Description is only checked for null at binding, so an empty description is
                    // passed through.
                    LocalGroupManager.CreateGroup(this.GroupName, this.Description, true);
                }
                catch (Exception ex)
                {
                    // The exception is traced, then surfaced as a non-terminating error so later
                    // pipeline input still runs.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Add, Noun, ex);

                    // error output
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(err);
                }
            }
        }
    }
}
