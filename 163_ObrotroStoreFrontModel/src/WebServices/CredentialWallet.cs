/*
 * Wraps a single wallet name. Clone makes a new object with the same name, and ToString returns
 * that name, which is null until it is set.
 */
using Obrotro.StoreFront.Model.WindowsServices.CredentialWallet;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WebServices
{
    public class CredentialWallet : IConfigObject
    {
        public string WalletName { get; set; }

        public CredentialWallet Clone()
        {
            return new CredentialWallet { WalletName = WalletName };
        }

        public override string ToString()
        {
            return WalletName;
        }
    }
}
