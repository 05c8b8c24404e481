namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    using System;

    /// <summary>
    /// Interface defining a credential wallet
    /// </summary>
    public interface ICredentialWallet
    {
        /// <summary>
        /// Stores an encrypted password on the wallet.
        /// WARNING: While it's expected to have just one instance of the WalletRecord returned, this record has sensitive information
        /// and it's responsibility of the calling code to remove any unnecessary record content.
        /// </summary>
        /// <param name="encryptedPassword">The encrypted password.</param>
        /// <param name="lifetime">The lifetime.</param>
        /// <returns>Index informing where the entry will be saved.</returns>
        WalletRecord Store(byte[] encryptedPassword, TimeSpan lifetime);

        /// <summary>
        /// Gets a passward from the wallet, using the chosen index.
        /// Retrieval can only be performed once. After a successful retrieval attempt, the entry is deleted from the wallet.
        /// It also returns null if there's no entry matching the index or the entry is expired. Previously expired entries will be
        /// cleaned by this method as well.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The encrypted entry</returns>
        Entry this[Index index] { get; }

        /// <summary>Deletes the entry matching the given index from the wallet</summary>
        /// <param name="index">Index of the entry to delete</param>
        void Delete(Index index);
    }
}
