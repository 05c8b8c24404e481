using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Diagnostics;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Purge;
using Obrotro.DeliveryServices.CredentialWallet.Metrics;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory
{
    /// <summary>
    /// A thread safe wallet that stores <see cref="Entry">Entries</see> in a concurrent dictionary
    /// </summary>
    public class ConcurrentWallet : ICredentialWallet, IInMemoryWalletManagement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConcurrentWallet"/> class.
        /// </summary>
        /// <param name="metrics">Manager for metric information</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="metrics"/> is <see langword="null"/>
        /// </exception>
        /// <requirements>
        /// <req id="TC395" />
        /// <req id="TC325" />
        /// <req id="TC096" />
        /// <req id="TC097" />
        /// <req id="TC0106" />
        /// </requirements>
        public ConcurrentWallet(CredentialWalletMetrics metrics)
        {
            // Every Store and Purge reports to the metrics, so a null manager is refused here
            // rather than failing later.
            if (metrics == null)
            {
                throw new ArgumentNullException("metrics");
            }

            Entries = new ConcurrentDictionary<Index, Entry>();
            Metrics = metrics;
        }

        /// <summary>
        /// Gets the dictionary of stored entries
        /// </summary>
        protected ConcurrentDictionary<Index, Entry> Entries { get; private set; }

        /// <summary>
        /// Gets the metrics for the wallet.
        /// </summary>
        public CredentialWalletMetrics Metrics { get; private set; }

        /// <summary>
        /// Stores the specified <see cref="Entry"/> in the wallet.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <returns>A <see cref="Index"/> to be used later when the object should be retrieved.</returns>
        /// <requirements>
        /// <req id="TC0107" />
        /// <req id="TC398" />
        /// <req id="TC326" />
        /// </requirements>
        public Index Store(Entry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            // Each stored entry gets a fresh Index as its key, so the caller can only reach an
            // entry through the Index returned here.
            var index = new Index();
            Entries.TryAdd(index, entry);
            // Count is read once so that the trace and the reported metric show the same figure.
            int count = Count;
            if (TraceHelper.Tracer.TraceVerbose)
            {
                TraceHelper.Tracer.WriteVerbose("[ConcurrentWallet] Added entry at: {0} to wallet. Count now: {1}",
                    index, count);
            }

            Metrics.ReportEntryCount(count);

            return index;
        }

        /// <summary>
        /// Stores the specified credential data in the wallet.
        /// </summary>
        /// <param name="encryptedPassword">The protected version of the data.</param>
        /// <param name="lifetime">The lifetime for this entry.</param>
        /// <returns>
        /// The <see cref="WalletRecord" /> containing the undecoded index and expiration timestamp of the stored entry.
        /// </returns>
        /// <requirements>
        /// <req id="TC0107" />
        /// <req id="TC398" />
        /// <req id="TC326" />
        /// </requirements>
        public virtual WalletRecord Store(byte[] encryptedPassword, TimeSpan lifetime)
        {
            // A null or empty password stores nothing, reports no metric and returns null instead
            // of throwing.
            if (encryptedPassword == null || encryptedPassword.Length == 0)
            {
                return null;
            }

            var entry = new Entry(lifetime, encryptedPassword);
            var index = new Index();
            // The record is built only when the entry was actually added, so a null result tells
            // the caller that nothing is held under this index.
            var walletRecord = Entries.TryAdd(index, entry)
                ? new WalletRecord(entry, index)
                : null;

            if (walletRecord == null)
            {
                TraceHelper.Tracer.WriteError("[ConcurrentWallet.Store] New entry NOT added");
            }
            else if (TraceHelper.Tracer.TraceVerbose)
            {
                TraceHelper.Tracer.WriteVerbose("[ConcurrentWallet.Store] New entry added at: {0} expires at: {1}",
                    walletRecord.Index, walletRecord.Expires);
            }

            // The count is reported on both paths, including when the add failed.
            Metrics.ReportEntryCount(Count);

            return walletRecord;
        }

        /// <summary>
        /// Gets the entry specified by the <paramref name="index"/>
        /// </summary>
        /// <param name="index">The index for the entry</param>
        /// <returns>The <see cref="Entry"/> requested</returns>
        /// <requirements>
        /// <req id="TC399"/>
        /// <req id="TC179"/>
        /// <req id="TC327"/>
        /// </requirements>
        public Entry this[Index index]
        {
            get
            {
                // This throws KeyNotFoundException for an unknown index. It also returns entries
                // that are deleted or expired; InMemoryWallet filters those out.
                return Entries[index];
            }
        }

        /// <summary>
        /// Deletes the entry specified by the <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The index for the entry to delete</param>
        /// <requirements>
        /// <req id="TC400"/>
        /// <req id="TC180"/>
        /// </requirements>
        public virtual void Delete(Index index)
        {
            Entry entry;
            // Deleting a missing index is not an error, so repeated deletes of the same index are
            // harmless.
            if (!Entries.TryGetValue(index, out entry))
            {
                TraceHelper.Tracer.WriteVerbose("[ConcurrentWallet.Delete] Ignoring delete of missing item: {0}", index);
                return;
            }

            TraceHelper.Tracer.WriteVerbose("[ConcurrentWallet.Delete] Attempting to remove entry at: {0}", index);

            // This only marks the entry. It stays in the dictionary until Purge removes it because
            // its Expired flag is true.
            entry.Delete();

            TraceHelper.Tracer.WriteVerbose("[ConcurrentWallet.Delete] Marked entry as deleted: {0}", index);
        }

        /// <summary>
        /// Purge any expired item from the wallet
        /// </summary>
        /// <requirements>
        /// <req id="TC089" />
        /// </requirements>
        public virtual void Purge()
        {
            try
            {
                using (new WalletTimer(Metrics.ReportPurgeOperationTime))
                {
                    // The expired keys are copied into a list first. The removals below then work
                    // on a fixed set, and the count stays stable while they run.
                    var indexList = Entries
                        .Where(keyValuePair => keyValuePair.Value.Expired)
                        .Select(keyValuePair => keyValuePair.Key)
                        .ToList();

                    int count = indexList.Count;
                    int oldCount = Entries.Count;

                    if (count > 0)
                    {
                        foreach (Index index in indexList)
                        {
                            Entry item;
                            // Another thread may already have removed this index. Only the thread
                            // whose TryRemove succeeds disposes the entry, so each entry is
                            // disposed at most once.
                            if (Entries.TryRemove(index, out item))
                            {
                                item.Dispose();
                            }
                        }
                    }

                    // The figure reported is the number found expired. Concurrent removals can
                    // make it larger than the number this call actually removed.
                    Metrics.ReportPurgeInfo(count, Entries.Count);

                    TraceHelper.Tracer.WriteInformation("Purging {0} from {1} items.", count, oldCount);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failing purge never reaches the
                // caller, such as the periodic purge.
                TraceHelper.Tracer.WriteWarning("[ConcurrentWallet.Purge] Ignored exception: {0}", ex);
            }
        }

        /// <summary>
        /// Immediately purges all entries from the wallet.
        /// </summary>
        public virtual void Clear()
        {
            Entries.Clear();
            TraceHelper.Tracer.WriteVerbose("[ConcurrentWallet] All entries removed.");
        }

        /// <summary>
        /// Gets the number of entries in the wallet.
        /// </summary>
        /// <value>The current count of entries in the wallet.</value>
        public int Count
        {
            get
            {
                return Entries.Count;
            }
        }
    }
}
