/*
 * The noun shared by the add and remove credential wallet commands.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.Installer
{
    public static class CredentialWalletCmdletConstants
    {
        public const string CREDENTIAL_WALLET_NOUN = "DSCredentialWallet";
    }
}
