/*
 * Resolves the in-memory credential wallet settings by looking up a configuration section at a
 * stored path. A null or empty path falls back to the default path. When the lookup result is not
 * an InMemoryWalletConfigSection, a settings object with default property values is returned
 * instead.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration
{
    using Obrotro.DeliveryServices.Configuration.Helpers;
    
    public class InMemoryConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/inMemoryCredentialWallet";
        private readonly string sectionPath;

        public InMemoryConfigurationParser(string sectionPath)
        {
            // Both the parameterless constructor and callers passing null or "" end up reading the
            // default section.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        public InMemoryConfigurationParser() : this(DefaultSectionPath)
        { }

        public InMemoryCredentialWalletSettings CreateInMemoryCredentialWalletSettings()
        {
            var inMemoryWalletConfigSection = ConfigurationUtil.GetSection(this.sectionPath) as InMemoryWalletConfigSection;
            // The "as" cast yields null for a missing section or one of another type, so both
            // cases take the fallback below.
            if (inMemoryWalletConfigSection != null)
            {
                return inMemoryWalletConfigSection.InMemoryCredentialWalletSettings;
            }
            return new InMemoryCredentialWalletSettings();
        }
    }
}
