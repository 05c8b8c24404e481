// The delegated forms authentication server's configuration section (obrotro.deliveryservices/delegatedFormsServer),
// which the startup module's settings parser reads; no part holds it.
using System.Configuration;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration
{
    public class DFAConfigurationSection : ConfigurationSection
    {
        private const string IncludeGroupsAttribute = "includeGroups";

        /// <summary>Whether a delegated forms result carries the user's group SIDs.</summary>
        [ConfigurationProperty(IncludeGroupsAttribute, DefaultValue = false)]
        public bool IncludeGroups
        {
            get { return (bool)this[IncludeGroupsAttribute]; }
            set { this[IncludeGroupsAttribute] = value; }
        }

        public DFASettings DelegatedFormsServerSettings
        {
            get { return new DFASettings { IncludeGroups = IncludeGroups }; }
        }
    }
}
