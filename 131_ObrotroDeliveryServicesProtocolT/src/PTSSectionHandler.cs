/*
 * Reads an optional domainHint attribute from a configuration section and exposes it wrapped in a
 * ProtocolTransitionSettings object. The wrapper is built on the first read of
 * ProtocolTransitionSettingsSettings and cached, so later changes to DomainHint are not seen
 * through it.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ProtocolTransition.Configuration
{
    /// <summary>
    /// Protocol Transition Settings section handler
    /// </summary>
    public class PTSSectionHandler : ConfigurationSection
    {
        public const string DomainHintAttribute = "domainHint";

        private ProtocolTransitionSettings internalPTSSettings;


        /// <summary>
        /// An absent attribute yields the default empty string, not null.
        /// </summary>
        [ConfigurationProperty(DomainHintAttribute, IsRequired = false, DefaultValue = "")]
        public string DomainHint
        {
            get { return (string)base[DomainHintAttribute]; }
            set { base[DomainHintAttribute] = value; }
        }

        #region "Protocol Transition Settings"

        /// <summary>
        /// Exposes the configuration value as a PTSSettings object
        /// </summary>
        public ProtocolTransitionSettings ProtocolTransitionSettingsSettings
        {
            get
            {
                // The null-coalescing assignment creates and stores the instance once, then
                // returns the stored one on every later read.
                return internalPTSSettings ??
                       (internalPTSSettings = new ProtocolTransitionSettings() { DomainHint = DomainHint });
            }
        }
                               
        #endregion
    }
}
