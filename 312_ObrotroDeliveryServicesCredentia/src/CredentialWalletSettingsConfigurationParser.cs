/*
 * Builds wallet settings from the configuration section at a given path, or at a default path if
 * none is given. A missing or mistyped section yields empty settings instead of null.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration
{
    public class CredentialWalletSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/credentialWallet";
        private readonly string sectionPath;

        public CredentialWalletSettingsConfigurationParser( string sectionPath )
        {
            // Both null and empty paths fall back to the default, so the stored path is never
            // empty.
            if ( string.IsNullOrEmpty( sectionPath ) )
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        public CredentialWalletSettingsConfigurationParser() : this( DefaultSectionPath ) { }

        public CredentialWalletSettings CreateCredentialWalletSettings()
        {
            CredentialWalletConfigSection section = ConfigurationUtil.GetSection( sectionPath ) as CredentialWalletConfigSection;
            if ( section == null )
            {
                // Callers always get an object; its WalletName stays null here.
                return new CredentialWalletSettings();
            }
            return section.CredentialWalletSettings;
        }
    }
}
