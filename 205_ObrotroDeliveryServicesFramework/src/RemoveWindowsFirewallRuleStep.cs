namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
    using NetFwTypeLib;

    /// <summary>
    /// Removes a firewall rule by name, keeping enough of it to re-add it on rollback.
    /// </summary>
    public class RemoveWindowsFirewallRuleStep : DeploymentStep
    {
        /// <summary>
        /// Name of the rule to remove.
        /// </summary>
        private readonly string ruleName;

        /// <summary>
        /// The rule information for the rule removed
        /// </summary>
        private INetFwRule savedRule;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveWindowsFirewallRuleStep"/> class.
        /// </summary>
        /// <param name="name">Name of the rule to remove.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para> -OR- name is null or zero length. </para>
        /// </exception>
        public RemoveWindowsFirewallRuleStep(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }

            this.ruleName = name;
        }

        /// <summary>
        /// Checks for prerequisites that the step will need in order to succeed.
        /// </summary>
        public override void CheckPrerequisites()
        {
            // A missing rule is only logged. savedRule then stays null and rollback does nothing.
            if (!WindowsFirewall.NamedRuleExists(this.ruleName))
            {
                Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: a rule named {0} could not be found", this.ruleName));
            }
            else
            {
                // The rule is captured before Execute removes it, because afterwards it can no
                // longer be read.
                this.savedRule = WindowsFirewall.GetRuleByName(this.ruleName);
                Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: a rule named {0} was found", this.ruleName));
            }
        }

        /// <summary>
        /// Executes the work of this step with access to a heterogenous collection of data.
        /// </summary>
        /// <param name="notUsed">The property bag.  Not Used in this step</param>
        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("RemoveWindowsFirewallRuleStep:Execute starts");

            // Removal runs even when the rule was not found, and the behavior in that case depends
            // on RemoveRuleByName.
            WindowsFirewall.RemoveRuleByName(this.ruleName);

            Trace.WriteLine("RemoveWindowsFirewallRuleStep:Execute ends");
        }

        /// <summary>
        /// Try to rollback the work of the step.  Useful if an error occurs after it has been carried out.
        /// </summary>
        public override void RollBack()
        {
            Trace.WriteLine("RemoveWindowsFirewallRuleStep:Rollback starts");
            // Rollback acts only when a rule was captured during the prerequisite check.
            if (null != this.savedRule)
            {
                try
                {
                    // re-add the rule
                    if (WindowsFirewall.NamedRuleExists(this.ruleName))
                    {
                        Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: a rule named {0} could not be found", this.ruleName));
                    }
                    else
                    {
                        // The rule is re-added as an allow-program rule with no port. Any other
                        // settings of the removed rule are not carried over.
                        WindowsFirewall.AddAllowProgramRule(this.savedRule.Name, this.savedRule.Description, this.savedRule.ApplicationName, null);
                        Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: re-added rule named {0}", this.ruleName));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep:Rollback exception {0}", ex));
                    // Failures are wrapped with the rule name, and the original exception is kept
                    // as the inner exception.
                    throw new FirewallRuleException(string.Format(FrameworkStepsResources.FirewallRuleRemoveRollbackFailed, this.ruleName), ex);
                }
            }

            Trace.WriteLine("RemoveWindowsFirewallRuleStep:Rollback ends");
        }
    }
}
