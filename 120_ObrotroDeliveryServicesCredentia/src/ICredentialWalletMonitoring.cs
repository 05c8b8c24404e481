namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    /// <summary>Interface of a CredentialWallet for monitoring purpose</summary>
    public interface ICredentialWalletMonitoring
    {
        /// <summary>Gets InMemory entries number</summary>
        /// <value>An Int64 value</value>
        long NumberOfEntries { get; }
    }
}
