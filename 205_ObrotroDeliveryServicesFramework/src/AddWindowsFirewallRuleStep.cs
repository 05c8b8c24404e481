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
    /// Deployment step to add a Windows Firewall rule.
    /// </summary>
    public class AddWindowsFirewallRuleStep : DeploymentStep
    {
        /// <summary>
        /// Name of the rule to add.
        /// </summary>
        private readonly string ruleName;

        /// <summary>
        /// Description of the rule to add.
        /// </summary>
        private readonly string ruleDescription;

        /// <summary>
        /// Path to the modules file.
        /// </summary>
        private readonly string ruleApplication;

        /// <summary>
        /// Port associated with this rule
        /// </summary>
        private readonly int? rulePort;

        /// <summary>
        /// Whether or not we added our rule
        /// </summary>
        private bool addedHere;

        /// <summary>
        /// Whether or not the rule exists
        /// </summary>
        private bool ruleExists;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddWindowsFirewallRuleStep"/> class.
        /// </summary>
        /// <param name="name">Name of the new rule.</param>
        /// <param name="description">Description to include with the new rule.</param>
        /// <param name="application">Path to the module file.</param>
        /// <param name="port">The port associated with this rule.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para> -OR- description is null or zero length. - OR - modulesFilePath is null or zero length.</para>  
        /// </exception>
        public AddWindowsFirewallRuleStep(string name, string description, string application, int? port = null)
        {
            // Each required string rejects both null and empty with ArgumentOutOfRangeException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }

            if (string.IsNullOrEmpty(description))
            {
                throw new ArgumentOutOfRangeException("description");
            }

            if (string.IsNullOrEmpty(application))
            {
                throw new ArgumentOutOfRangeException("application");
            }

            // A null port means no port is given. A supplied port must fall in 1..65535, so 0 and
            // 65536 both throw.
            if (port.HasValue)
            {
                if (port.Value <= 0 || port.Value > 65535)
                {
                    throw new ArgumentOutOfRangeException("port");
                }
            }

            this.ruleName = name;
            this.ruleDescription = description;
            this.ruleApplication = application;
            this.rulePort = port;
        }

        /// <summary>
        /// Checks for prerequisites that the step will need in order to succeed.
        /// </summary>
        public override void CheckPrerequisites()
        {
            // The existence check runs here, before Execute, and its result decides whether
            // Execute creates the rule. A rule that already had this name is then never touched by
            // this step.
            if (WindowsFirewall.NamedRuleExists(this.ruleName))
            {
                Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: A rule named {0} already exists", this.ruleName));
                // ruleExists is only ever set to true, so it reflects the last check that found
                // the rule.
                this.ruleExists = true;
            }
            else
            {
                Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: A rule named {0} was not found", this.ruleName));
            }
        }

        /// <summary>
        /// Executes the work of this step with access to a heterogenous collection of data.
        /// </summary>
        /// <param name="notUsed">The property bag.  Not used in this step</param>
        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("AddWindowsFirewallRuleStep:Execute starts");
            // Creation is skipped when a same-named rule already exists, which keeps repeated runs
            // from adding a duplicate rule.
            if (!this.ruleExists)
            {
                WindowsFirewall.AddAllowProgramRule(this.ruleName, this.ruleDescription, this.ruleApplication, this.rulePort);
                // This is set only after AddAllowProgramRule returns. If that call throws,
                // rollback will not try to remove anything.
                this.addedHere = true;
            }
            else
            {
                Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: A rule named {0} already exists. Skipping rule creation.", this.ruleName));
            }

            Trace.WriteLine("AddWindowsFirewallRuleStep:Execute ends");
        }

        /// <summary>
        /// Try to rollback the work of the step.  Useful if an error occurs after it has been carried out.
        /// </summary>
        public override void RollBack()
        {
            Trace.WriteLine("AddWindowsFirewallRuleStep:Rollback starts");

            // Only a rule this step created is removed, so a pre-existing rule with the same name
            // survives a rollback.
            if (this.addedHere)
            {
                try
                {
                    // removing rule created
                    if (WindowsFirewall.NamedRuleExists(this.ruleName))
                    {
                        WindowsFirewall.RemoveRuleByName(this.ruleName);
                        Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: Rolled back add for rule named {0}", this.ruleName));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep:Rollback exception {0}", ex));
                    // Rollback failures are wrapped with the rule name in the message, and the
                    // original exception is kept as the inner exception.
                    throw new FirewallRuleException(string.Format(FrameworkStepsResources.FirewallRuleAddRollbackFailed, this.ruleName), ex);
                }
            }

            Trace.WriteLine("AddWindowsFirewallRuleStep:Rollback ends");
        }
    }
}
