namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Acess Service contract.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/CredentialWallet/AccessService")]
    public interface ICredentialWalletService
    {
        /// <summary>
        /// Stores an encrypted password on the wallet.
        /// WARNING: While it's expected to have just one instance of the WalletRecord returned, this record has sensitive information
        /// and it's responsibility of the calling code to remove any unnecessary record content.
        /// </summary>
        /// <param name="encryptedPassword">The encrypted password.</param>
        /// <param name="suggestedLifetime">The suggested lifetime.</param>
        /// <returns>
        /// Index informing where the entry will be saved.
        /// </returns>
        [OperationContract]
        WalletRecord Store(byte[] encryptedPassword, TimeSpan suggestedLifetime);

        /// <summary>
        /// Gets a password from the wallet, using the chosen index.
        /// WARNING: While it's expected to have just one instance of the WalletRecord returned, this record has sensitive information
        ///  and it's responsibility of the calling code to remove any unnecessary record content.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>Wallet record</returns>
        [OperationContract]
        WalletRecord Retrieve(byte[] index);

        /// <summary>
        /// Deletes an entry from the wallet. If the entry doesn't already exist, this function returns silently. No exceptions, no errors.
        /// </summary>
        /// <param name="index">The index.</param>
        [OperationContract(IsOneWay = true)]
        void Delete(byte[] index);

        /// <summary>
        /// Retrieves the total number of entries currently present in the wallet
        /// </summary>
        /// <returns>The number of credentials in the wallet at the time of the invocation.</returns>
        [OperationContract]
        long NumberOfEntries();
    }
}
