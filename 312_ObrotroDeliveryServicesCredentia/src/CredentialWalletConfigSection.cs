/*
 * Maps a configuration section with a required "wallet" attribute onto config objects: Get copies
 * the name into a new CredentialWallet, Set copies one back in, and CredentialWalletSettings
 * exposes the name as a settings object.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration
{
    using StoreFrontConfiguration.Interfaces;
    using StoreFront.Model.WebServices;

    public class CredentialWalletConfigSection : ConfigurationSection, IConfigManagementSection
    {
        private const string WalletPropertyName = "wallet";

        [ConfigurationProperty( WalletPropertyName, IsRequired = true )]
        public virtual string WalletName
        {
            get { return ( string )( base[WalletPropertyName] ); }
            set { base[WalletPropertyName] = value; }
        }

        /// <summary>
        /// Returning false keeps the section writable, so the WalletName setter that Set uses does
        /// not throw on a section loaded from the config file.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        private CredentialWalletSettings credentialWalletSettings;
        public CredentialWalletSettings CredentialWalletSettings
        {
            get {
                // Built once from the current name and then cached, so a later Set does not change
                // a settings object already handed out.
                return credentialWalletSettings ?? ( credentialWalletSettings = new CredentialWalletSettings() { WalletName = this.WalletName } );
            }
        }

        public static CredentialWalletConfigSection GetSection(string sectionName)
        {
            // Yields null when the section is absent or is of another type.
            return ConfigurationManager.GetSection(sectionName) as CredentialWalletConfigSection;
        }

        public void Set( IConfigObject configurationObject )
        {
            if ( ( object )configurationObject == null )
            {
                throw new System.ArgumentNullException( "configurationObject" );
            }

            CredentialWallet credentialWallet = ( object )configurationObject as CredentialWallet;
            if ( ( object )credentialWallet == null )
            {
                throw new System.NullReferenceException( "Routing" );
            }
            this.WalletName = credentialWallet.WalletName;
        }

        public IConfigObject Get()
        {
            return new CredentialWallet()
            {
                WalletName = this.WalletName,
            };
        }

        public string SectionName
        {
            get { return this.SectionInformation.Name; }
        }
    }
}
