/*
 * Resolves the wallet in two service locator lookups: first the registered settings, then an
 * ICredentialWallet registered under the wallet name those settings hold.
 */
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration
{
    public static class CredentialWalletLocator
    {
        /// <summary>
        /// Gets the configured Credential Wallet
        /// </summary>
        public static ICredentialWallet Wallet
        {
            get
            {
                CredentialWalletSettings settings = ServiceLocation.GetInstanceOrDefault<CredentialWalletSettings>();
                // Without settings or a non-empty name there is no key to look up, so null is
                // returned.
                if (settings == null || string.IsNullOrEmpty(settings.WalletName))
                {
                    return null;
                }

                return ServiceLocation.GetInstanceOrDefault<ICredentialWallet>(settings.WalletName);
            }
        }
    }
}
