namespace Obrotro.StoreFront.ConfigurationManager.Interfaces
{
    /// <summary>
    /// interface for Firewall Management
    /// </summary>
    public interface IFirewallManagement
    {
        /// <summary>
        /// Adds an allow rule for a given program
        /// </summary>
        /// <param name="ruleName">Rule Name</param>
        /// <param name="ruleDescription">Rule Description</param>
        /// <param name="appName">Application Path</param>
        void AddAllowProgramRule(string ruleName, 
            string ruleDescription, 
            string appName);

        /// <summary>
        /// Adds an allow rule for a given service.
        /// </summary>
        /// <param name="ruleName">Rule Name</param>
        /// <param name="ruleDescription">Rule Description</param>
        /// <param name="serviceName">Service Name</param>
        void AddAllowServiceRule(string ruleName, 
            string ruleDescription, 
            string serviceName);

        /// <summary>
        /// Removes a firewall rules based on rule name
        /// </summary>
        /// <param name="ruleName">Rule Name</param>
        void RemoveRuleByName(string ruleName);
    }
}
