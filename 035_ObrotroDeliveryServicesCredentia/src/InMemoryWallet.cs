using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Purge;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Replication;
using Obrotro.DeliveryServices.CredentialWallet.Metrics;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory
{
    /// <summary>
    /// An implementation of a lightweight <see cref="ICredentialWallet"/> implementation that can be used to
    /// store and retrieve securely protected passwords in memory
    /// </summary>
    /// <requirements>
    /// <req id="TC021" />
    /// </requirements>
    public class InMemoryWallet : ICredentialWallet, IInMemoryWalletManagement, ICredentialWalletMonitoring
    {
        #region Public Instance Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryWallet"/> class.
        /// </summary>
        /// <param name="metrics">The metrics for the wallet</param>
        /// <param name="walletSettings">The configuration settings for this wallet</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="metrics"/> is <see langword="null"/>
        /// or
        /// <paramref name="walletSettings"/> is <see langword="null"/>
        /// </exception>
        /// <requirements>
        /// <req id="TC112" />
        /// <req id="TC115" />
        /// <req id="TC113" />
        /// <req id="TC116" />
        /// </requirements>
        public InMemoryWallet(CredentialWalletMetrics metrics, InMemoryCredentialWalletSettings walletSettings)
        {
            if (metrics == null)
            {
                throw new ArgumentNullException("metrics");
            }
            if (walletSettings == null)
            {
                throw new ArgumentNullException("walletSettings");
            }

            Metrics = metrics;
            // Replication in the settings selects the inner wallet. Every wallet operation is
            // delegated to this single instance.
            InnerWallet = walletSettings.Replicate
                ? new ReplicatedWallet(Metrics, walletSettings)
                : new ConcurrentWallet(Metrics) as ICredentialWallet;

            // This is null when the inner wallet does not implement management, so Purge and Clear
            // check it before use.
            WalletManagement = InnerWallet as IInMemoryWalletManagement;

            ExpirationTimer = new ExpirationTimer();
            // Expired entries are only swept on timer ticks. Between ticks they stay in memory,
            // but the indexer refuses them.
            ExpirationTimer.Tick += PeriodicPurge;
        }

        #endregion Public Instance Constructors

        #region Public Instance Properties

        /// <summary>
        /// Gets the <see cref="CredentialWalletMetrics">metrics</see> for the wallet.
        /// </summary>
        public CredentialWalletMetrics Metrics { get; private set; }

        /// <summary>
        /// Gets the expiration timer.
        /// </summary>
        /// <value>The timer.</value>
        public ExpirationTimer ExpirationTimer { get; private set; }

        /// <summary>
        /// Gets the inner <see cref="ICredentialWallet"/> that is actually performing the wallet work.
        /// </summary>
        /// <value>Either a <see cref="ConcurrentWallet"/>, if <see cref="InMemoryCredentialWalletSettings.Replicate">replication is disabled</see>,
        /// or a <see cref="ReplicatedWallet"/>, if replication is enabled.</value>
        public ICredentialWallet InnerWallet { get; private set; }

        /// <summary>
        /// Gets the inner <see cref="IInMemoryWalletManagement">wallet management implementation</see>.
        /// </summary>
        /// <value>The <see cref="IInMemoryWalletManagement">wallet management implementation</see>.</value>
        public IInMemoryWalletManagement WalletManagement { get; private set; }

        #endregion Public Instance Properties

        #region ICredentialWallet implementation

        /// <summary>
        /// Stores the specified credential data in the wallet.
        /// </summary>
        /// <param name="encryptedPassword">The protected form of the sensitive data being stored.</param>
        /// <param name="lifetime">The lifetime for this entry.</param>
        /// <returns>
        /// The <see cref="WalletRecord" /> containing the undecoded index and expiration timestamp of the stored entry.
        /// </returns>
        /// <requirements>
        /// <req id="TC403" />
        /// <req id="TC327" />
        /// </requirements>
        public WalletRecord Store(byte[] encryptedPassword, TimeSpan lifetime)
        {
            // Checking here keeps a null or empty password from ever reaching the inner wallet,
            // whichever kind it is.
            if (encryptedPassword == null || encryptedPassword.Length == 0)
            {
                return null;
            }

            return InnerWallet.Store(encryptedPassword, lifetime);
        }

        /// <summary>
        /// Gets the entry specified by the <paramref name="index"/>
        /// </summary>
        /// <param name="index">The index for the entry</param>
        /// <returns>The <see cref="Entry"/> requested</returns>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">
        /// The <paramref name="index"/> is not in the credential wallet.
        /// </exception>
        /// <requirements>
        /// <req id="TC403" />
        /// <req id="TC327" />
        /// </requirements>
        public Entry this[Index index]
        {
            get
            {
                // An unknown index already throws KeyNotFoundException from the inner wallet.
                var entry = InnerWallet[index];
                // Deleted and expired entries throw the same exception as missing ones, so callers
                // cannot tell them apart from an unknown index.
                if (entry.Deleted || entry.Expired)
                {
                    throw new KeyNotFoundException();
                }

                return entry;
            }
        }

        /// <summary>
        /// Deletes the entry specified by the <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The index for the entry to delete</param>
        public void Delete(Index index)
        {
            // This only marks the entry as deleted. It is removed from memory on a later purge.
            InnerWallet.Delete(index);
        }

        #endregion ICredentialWallet implementation

        #region IInMemoryWalletManagement implementation

        /// <summary>
        /// Purge any expired item from the wallet.
        /// </summary>
        /// <requirements>
        /// <req id="TC091" />
        /// </requirements>
        public void Purge()
        {
            // Without a management implementation, purging is silently skipped.
            if (WalletManagement != null)
            {
                WalletManagement.Purge();
            }
        }

        /// <summary>
        /// Immediately purges all entries from the wallet.
        /// </summary>
        /// <requirements>
        /// <req id="TC090" />
        /// </requirements>
        public void Clear()
        {
            if (WalletManagement != null)
            {
                WalletManagement.Clear();
            }
        }

        #endregion IInMemoryWalletManagement implementation

        /// <summary>
        /// Perform a periodic purge of all expired references.
        /// </summary>
        /// <param name="sender">Represents the source of the event.</param>
        /// <param name="e">A System.EventArgs that contains no event data.</param>
        private void PeriodicPurge(object sender, EventArgs e)
        {
            Purge();
        }

        #region ICredentialWalletMonitoring

        /// <summary>
        /// Gets the number of entries.
        /// </summary>
        public long NumberOfEntries
        {
            get
            {
                // Entries are only counted when the inner wallet is a ConcurrentWallet or derives
                // from one; any other wallet reports 0. The count includes deleted and expired
                // entries not yet purged.
                var cw = InnerWallet as ConcurrentWallet;
                if (cw != null)
                {
                    return cw.Count;
                }

                return 0;
            }
        }

        #endregion ICredentialWalletMonitoring
    }
}
