namespace Obrotro.DeliveryServices.Framework.Administration.Commands.LocalGroup
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Settings;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Removes existing member from the given local group.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveDSLocalGroupMember : DSCmdletBase
    {
        /// <summary>
        /// The noun
        /// </summary>
        public const string Noun = "DSLocalGroupMember";

        /// <summary>
        /// Gets or sets the group name that the account will be removed from.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the account name that will not be part of the group.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string AccountName { get; set; }

        /// <summary>
        /// Removes the specified account from the group.
        /// </summary>
        protected override void ProcessRecord()
        {
            // This gives the action name "Remove_DSLocalGroupMember" for the tracer.
            const string action = VerbsCommon.Remove + "_" + Noun;
            using (this.CreateCmdletTracer(action))
            {
                try
                {
                    // The account comes before the group here, which is the reverse of the
                    // parameter positions. SetModified below runs only if this call succeeds.
                    LocalGroupManager.RemoveMember(this.AccountName, this.GroupName, true);

                    // Record that a modification has been made, so settings prior to now can be preserved.
                    ConfigurationLevel.SetModified();
                }
                catch (Exception ex)
                {
                    // The exception is traced, then surfaced as a non-terminating error. The
                    // configuration level is not marked modified in this case.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Remove, Noun, ex);

                    // error output
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(err);
                }
            }
        }
    }
}
