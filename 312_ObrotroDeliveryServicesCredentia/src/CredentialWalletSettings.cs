/*
 * Holds the wallet name that the locator uses as lookup key.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.Configuration
{
    public class CredentialWalletSettings
    {
        public string WalletName { get; set; }
    }
}
