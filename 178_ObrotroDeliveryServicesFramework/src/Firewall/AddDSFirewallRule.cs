/*
 * Creates a firewall rule that allows a program. The rule name, description and program path are
 * passed straight to WindowsFirewall.AddAllowProgramRule. The tracer label and the traced
 * exception are both prefixed with the verb and noun pair. Nothing is written on success, and a
 * failure becomes a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Firewall
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;

    [Cmdlet(VerbsCommon.Add, "DSFirewallRule", ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSFirewallRule : DSCmdletBase
    {
        /// <summary>
        /// Used both in the tracer label and in the exception trace line.
        /// </summary>
        public const string Noun = "DSFirewallRule";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string RuleName { get; set; }

        /// <summary>
        /// ValidateNotNull, unlike ValidateNotNullOrEmpty, still accepts an empty description.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public string Description { get; set; }

        /// <summary>
        /// Follows Description, at position 2.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public string ApplicationPath { get; set; }

        protected override void ProcessRecord()
        {
            // With VerbsCommon.Add as "Add", the format "{0}_{1}" gives "Add_DSFirewallRule".
            string message = string.Format("{0}_{1}", VerbsCommon.Add, Noun);
            using (this.CreateCmdletTracer(message))
            {
                try
                {
                    WindowsFirewall.AddAllowProgramRule(this.RuleName, this.Description, this.ApplicationPath);
                }
                catch (Exception e)
                {
                    // A failed add is written as a non-terminating error, so later pipeline input
                    // is still processed.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Add, Noun, e);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
