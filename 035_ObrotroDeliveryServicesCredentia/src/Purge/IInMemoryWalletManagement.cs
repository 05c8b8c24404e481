/*
 * Contract with two parameterless void maintenance operations, Purge and Clear, for the in-memory
 * wallet.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Purge
{
    public interface IInMemoryWalletManagement
    {
        void Purge();

        void Clear();
    }
}
