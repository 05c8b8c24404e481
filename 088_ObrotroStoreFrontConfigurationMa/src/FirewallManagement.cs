namespace Obrotro.StoreFront.ConfigurationManager
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Management;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;

    /// <summary>
    /// A wrapper to manage the Windows firewall
    /// </summary>
    public class FirewallManagement : IFirewallManagement
    {
        /// <summary>
        /// Add Allow program rule
        /// </summary>
        /// <param name="ruleName">
        /// The rule name.
        /// </param>
        /// <param name="ruleDescription">
        /// The rule description.
        /// </param>
        /// <param name="appName">
        /// The program name.
        /// </param>
        public void AddAllowProgramRule(string ruleName, string ruleDescription, string appName)
        {
            // The trace line is written before the rule is added, so it appears even when adding
            // the rule fails.
            Trace.WriteLine($"FirewallManagement::AddAllowProgramRule: Adding {ruleName}, {ruleDescription}, {appName}");
            WindowsFirewall.AddAllowProgramRule(ruleName, ruleDescription, appName);
        }

        /// <summary>
        /// Add an allow rule for the service
        /// </summary>
        /// <param name="ruleName">
        /// The rule name.
        /// </param>
        /// <param name="ruleDescription">
        /// The rule description.
        /// </param>
        /// <param name="serviceName">
        /// The service name.
        /// </param>
        /// <exception cref="InvalidOperationException">
        /// Service with the specified name was not found
        /// </exception>
        public void AddAllowServiceRule(string ruleName, string ruleDescription, string serviceName)
        {
            Trace.WriteLine($"FirewallManagement::AddAllowServiceRule: Adding {ruleName}, {ruleDescription}, {serviceName}");
            // This enumerates every Win32_Service instance and filters on the client side. The
            // service name comparison ignores case.
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Service");
            var services = searcher.Get();
            // A service whose Name property is null would throw a NullReferenceException here
            // instead of reaching the not-found path.
            var serviceObject = services.Cast<ManagementObject>().FirstOrDefault(x => x.Properties["Name"].Value.ToString().Equals(serviceName, StringComparison.OrdinalIgnoreCase));
            if (serviceObject == null)
            {
                Trace.WriteLine($"FirewallManagement::AddAllowServiceRule: Service {serviceName} not found");
                // Trace is written first so the missing service is recorded even if the caller
                // handles the exception quietly.
                throw new InvalidOperationException($"Service {serviceName} not found");
            }

            // The rule is a program rule on the service's PathName value, so it covers whatever
            // executable that path resolves to and not the service identity.
            WindowsFirewall.AddAllowProgramRule(ruleName, ruleDescription, serviceObject["PathName"].ToString());
        }

        /// <summary>
        /// Remove a rule by name
        /// </summary>
        /// <param name="ruleName">
        /// The rule name.
        /// </param>
        public void RemoveRuleByName(string ruleName)
        {
            // The trace prefix says AddAllowProgramRule although this removes a rule, so search
            // logs by the rule name and not by the method name.
            Trace.WriteLine($"FirewallManagement::AddAllowProgramRule: Removing {ruleName}");
            WindowsFirewall.RemoveRuleByName(ruleName);
        }
    }
}
