/*
 * Deletes a firewall rule by name through WindowsFirewall.RemoveRuleByName. It traces and reports
 * errors the same way the add cmdlet does, and writes nothing on success.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Firewall
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Http;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;

    [Cmdlet(VerbsCommon.Remove, "DSFirewallRule", ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSFirewallRule : DSCmdletBase
    {
        public const string Noun = "DSFirewallRule";

        /// <summary>
        /// Bound from the pipeline, so each piped rule name runs ProcessRecord and removes one
        /// rule.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string RuleName { get; set; }
        
        protected override void ProcessRecord()
        {
            // Gives the tracer label "Remove_DSFirewallRule".
            string message = string.Format("{0}_{1}", VerbsCommon.Remove, Noun);
            using (this.CreateCmdletTracer(message))
            {
                try
                {
                    WindowsFirewall.RemoveRuleByName(this.RuleName);
                }
                catch (Exception e)
                {
                    // The error is non-terminating, so a failure for one name does not stop the
                    // removal of later piped names.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Remove, Noun, e);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
