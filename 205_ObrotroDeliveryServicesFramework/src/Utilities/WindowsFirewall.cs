namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.ServiceProcess;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using NetFwTypeLib;

    /// <summary>
    /// Reads and changes the rules of the Windows Firewall through its COM policy.
    /// </summary>
    public static class WindowsFirewall
    {
        /// <summary>
        /// The Windows Firewall service.
        /// </summary>
        private const string FirewallServiceName = "MpsSvc";

        /// <summary>
        /// True when the Windows Firewall service is installed and running.
        /// </summary>
        public static bool IsFirewallServiceEnabled()
        {
            using (var controller = ServiceUtilities.GetService(FirewallServiceName))
            {
                return controller != null && controller.Status == ServiceControllerStatus.Running;
            }
        }

        public static bool NamedRuleExists(string name)
        {
            return FindRule(name) != null;
        }

        /// <summary>
        /// The rule of that name, or null when there is none.
        /// </summary>
        public static INetFwRule GetRuleByName(string name)
        {
            return FindRule(name);
        }

        /// <summary>
        /// Adds an enabled inbound rule that allows the application, on all profiles; with a port,
        /// the rule is for TCP on that local port only.
        /// </summary>
        public static void AddAllowProgramRule(string name, string description, string application, int? port = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            INetFwRule rule = new NetFwRuleClass();
            rule.Name = name;
            rule.Description = description;
            rule.ApplicationName = application;
            rule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            rule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL;
            if (port.HasValue)
            {
                // The protocol has to be set before the port.
                rule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                rule.LocalPorts = port.Value.ToString(CultureInfo.InvariantCulture);
            }

            rule.Enabled = true;

            Trace.WriteLine(string.Format("WindowsFirewall: Adding rule {0} for {1}, port {2}", name, application, port));
            GetPolicy().Rules.Add(rule);
        }

        /// <summary>
        /// Removes every rule of that name; none is not an error.
        /// </summary>
        public static void RemoveRuleByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            var rules = GetPolicy().Rules;
            while (FindRule(rules, name) != null)
            {
                Trace.WriteLine(string.Format("WindowsFirewall: Removing rule {0}", name));
                rules.Remove(name);
            }
        }

        private static INetFwRule FindRule(string name)
        {
            return FindRule(GetPolicy().Rules, name);
        }

        private static INetFwRule FindRule(INetFwRules rules, string name)
        {
            return rules.Cast<INetFwRule>().FirstOrDefault(rule => string.Equals(rule.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static INetFwPolicy2 GetPolicy()
        {
            return new NetFwPolicy2Class();
        }
    }
}
