/*
 * Publishes performance-counter metrics for credential wallet activity. Durations of store,
 * retrieve, delete, purge and synchronization request and response steps go to averaging rate
 * counters. Entry counts, purge averages and synchronization tallies go to item counters. Callers
 * report each event through a Report method that forwards to its counter. Purge and
 * synchronization attempt figures are also kept as running long totals on the instance. Every
 * counter is zeroed on construction and released by Dispose, after which no Report method may be
 * called because the counter fields are then null.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System;

namespace Obrotro.DeliveryServices.CredentialWallet.Metrics
{
	public class CredentialWalletMetrics
	{
		public const string WalletCategory = "Obrotro Credential Wallet";
		public const string DeleteCounterBaseName = "Delete Entry";
		public const string StoreCounterBaseName = "Store Entry";
		public const string RetrieveCounterBaseName = "Retrieve Entry";
		public const string EntryCountName = "Entry Count";

		/// <summary>
		/// Each averaging counter takes one recorded duration per operation, so the store, retrieve
		/// and delete methods below must be called once per operation for their counts and averages
		/// to match real activity.
		/// </summary>
		private AveragingRateTotalCounter deleteEntryCounter = new AveragingRateTotalCounter(WalletCategory, DeleteCounterBaseName);
		private AveragingRateTotalCounter storeEntryCounter = new AveragingRateTotalCounter(WalletCategory, StoreCounterBaseName);
		private AveragingRateTotalCounter retrieveEntryCounter = new AveragingRateTotalCounter(WalletCategory, RetrieveCounterBaseName);
		private Int64ItemsCounter entryCountPerfCounter = new Int64ItemsCounter(WalletCategory, EntryCountName);




		public const string PurgeCategory = "Obrotro Credential Wallet Purge";
		public const string PurgeCountName = "Purge Entries Time";
		public const string AveragePurgedPerAttemptName = "Average number of entries purged per attempt";

		/// <summary>
		/// These running totals live on the instance and start at zero for each new
		/// CredentialWalletMetrics. The purge average and the synchronization attempt count are
		/// computed from them on each report rather than read back from the counters.
		/// </summary>
		private long totalNumberPurged = 0;
		private long totalNumberOfPurgeAttempts = 0;
		private long totalNumberSyncAttempts = 0;
		private AveragingRateTotalCounter purgeTimePerfCounter = new AveragingRateTotalCounter(WalletCategory, PurgeCountName);
		private Int64ItemsCounter averagePurgePerAttemptPerfCounter = new Int64ItemsCounter(WalletCategory, AveragePurgedPerAttemptName);





		public const string SynchronisationCategory = "Obrotro Credential Wallet Synchronization";
		public const string SyncCountName = "Number of synchronization attempts";
		public const string RequestKeysBaseName = "Request Keys";
		public const string KeyResponseBaseName = "Key Response";
		public const string RequestContentBaseName = "Request Content";
		public const string ContentResponseBaseName = "Content Response";
		public const string NumberAddedDuringSyncName = "Items added during synchronization";
		public const string NumberDeletedDuringSyncName = "Items deleted during synchronization";
		public const string NumberExpiredDuringSyncName = "Expired items found during synchronization";
		public const string NumberExistingSyncName = "Existing items found, and ignored, during synchronization";
		public const string NumberSyncUptoDateName = "Synchronization not required as wallet is up to date.";

		private Int64ItemsCounter syncCountPerfCounter = new Int64ItemsCounter(SynchronisationCategory, SyncCountName);
		private AveragingRateTotalCounter syncRequestKeysCounter = new AveragingRateTotalCounter(SynchronisationCategory, RequestKeysBaseName);
		private AveragingRateTotalCounter syncKeyResponseCounter = new AveragingRateTotalCounter(SynchronisationCategory, KeyResponseBaseName);
		private AveragingRateTotalCounter syncRequestContentCounter = new AveragingRateTotalCounter(SynchronisationCategory, RequestContentBaseName);
		private AveragingRateTotalCounter syncContentResponseCounter = new AveragingRateTotalCounter(SynchronisationCategory, ContentResponseBaseName);

		/// <summary>
		/// These item counters grow by Increment across calls, so they hold cumulative totals over
		/// all synchronizations. syncCountPerfCounter is instead set outright from
		/// totalNumberSyncAttempts.
		/// </summary>
		private Int64ItemsCounter syncAddedPerfCounter = new Int64ItemsCounter(SynchronisationCategory, NumberAddedDuringSyncName);
		private Int64ItemsCounter syncDeletedPerfCounter = new Int64ItemsCounter(SynchronisationCategory, NumberDeletedDuringSyncName);
		private Int64ItemsCounter syncExpiredPerfCounter = new Int64ItemsCounter(SynchronisationCategory, NumberExpiredDuringSyncName);
		private Int64ItemsCounter syncExistingPerfCounter = new Int64ItemsCounter(SynchronisationCategory, NumberExistingSyncName);
		private Int64ItemsCounter syncUptoDateCounter = new Int64ItemsCounter(SynchronisationCategory, NumberSyncUptoDateName);

		/// <summary>
		/// Create a new credential wallet metrics instance, used to log metrics about the credential wallet usage.
		/// </summary>
		public CredentialWalletMetrics()
		{
			// Every one of the sixteen counters is given a starting value of zero here, before any
			// Report method can run.
			entryCountPerfCounter.SetValue(0);
			deleteEntryCounter.SetTotalItems(0);
			storeEntryCounter.SetTotalItems(0);
			retrieveEntryCounter.SetTotalItems(0);

			purgeTimePerfCounter.SetTotalItems(0);
			averagePurgePerAttemptPerfCounter.SetValue(0);

			syncCountPerfCounter.SetValue(0);
			syncRequestKeysCounter.SetTotalItems(0);
			syncKeyResponseCounter.SetTotalItems(0);
			syncRequestContentCounter.SetTotalItems(0);
			syncContentResponseCounter.SetTotalItems(0);
			syncAddedPerfCounter.SetValue(0);
			syncDeletedPerfCounter.SetValue(0);
			syncExpiredPerfCounter.SetValue(0);
			syncExistingPerfCounter.SetValue(0);
			syncUptoDateCounter.SetValue(0);
		}

		/// <summary>
		/// Each counter is disposed and then nulled behind a null check, so a second call to
		/// Dispose skips them all instead of disposing twice.
		/// </summary>
		public void Dispose()
		{
			if (deleteEntryCounter != null)
			{
				deleteEntryCounter.Dispose();
				deleteEntryCounter = null;
			}

			if (storeEntryCounter != null)
			{
				storeEntryCounter.Dispose();
				storeEntryCounter = null;
			}

			if (retrieveEntryCounter != null)
			{
				retrieveEntryCounter.Dispose();
				retrieveEntryCounter = null;
			}

			if (entryCountPerfCounter != null)
			{
				entryCountPerfCounter.Dispose();
				entryCountPerfCounter = null;
			}

			if (purgeTimePerfCounter != null)
			{
				purgeTimePerfCounter.Dispose();
				purgeTimePerfCounter = null;
			}

			if (averagePurgePerAttemptPerfCounter != null)
			{
				averagePurgePerAttemptPerfCounter.Dispose();
				averagePurgePerAttemptPerfCounter = null;
			}

			if (syncCountPerfCounter != null)
			{
				syncCountPerfCounter.Dispose();
				syncCountPerfCounter = null;
			}

			if (syncRequestKeysCounter != null)
			{
				syncRequestKeysCounter.Dispose();
				syncRequestKeysCounter = null;
			}

			if (syncKeyResponseCounter != null)
			{
				syncKeyResponseCounter.Dispose();
				syncKeyResponseCounter = null;
			}

			if (syncRequestContentCounter != null)
			{
				syncRequestContentCounter.Dispose();
				syncRequestContentCounter = null;
			}

			if (syncContentResponseCounter != null)
			{
				syncContentResponseCounter.Dispose();
				syncContentResponseCounter = null;
			}

			if (syncAddedPerfCounter != null)
			{
				syncAddedPerfCounter.Dispose();
				syncAddedPerfCounter = null;
			}

			if (syncDeletedPerfCounter != null)
			{
				syncDeletedPerfCounter.Dispose();
				syncDeletedPerfCounter = null;
			}

			if (syncExpiredPerfCounter != null)
			{
				syncExpiredPerfCounter.Dispose();
				syncExpiredPerfCounter = null;
			}

			if (syncExistingPerfCounter != null)
			{
				syncExistingPerfCounter.Dispose();
				syncExistingPerfCounter = null;
			}

			if (syncUptoDateCounter != null)
			{
				syncUptoDateCounter.Dispose();
				syncUptoDateCounter = null;
			}

		}

		/// <summary>
		/// Each timing method forwards one duration to a single counter. A WalletTimer given the
		/// method as its callback supplies the time measured around the operation.
		/// </summary>
		public void ReportStoreOperationTime(TimeSpan storeDuration)
		{
			storeEntryCounter.RecordDuration(storeDuration);
		}

		public void ReportRetrieveOperationTime(TimeSpan readDuration)
		{
			retrieveEntryCounter.RecordDuration(readDuration);
		}

		public void ReportDeleteOperationTime(TimeSpan deleteDuration)
		{
			deleteEntryCounter.RecordDuration(deleteDuration);
		}

		/// <summary>
		/// This overwrites rather than adds, so the counter shows only the most recent count passed
		/// in.
		/// </summary>
		public void ReportEntryCount(int entryCount)
		{
			entryCountPerfCounter.SetValue(entryCount);
		}

		public void ReportPurgeOperationTime(TimeSpan purgeDuration)
		{
			purgeTimePerfCounter.RecordDuration(purgeDuration);
		}

		public void ReportPurgeInfo(int purgedCount, int currentEntryCount)
		{
			// The entry count is refreshed here, so a caller reporting a purge does not also need
			// to call ReportEntryCount.
			this.ReportEntryCount(currentEntryCount);
			// The attempt total is incremented before the division below, so the divisor is at
			// least one and the first call cannot divide by zero.
			++totalNumberOfPurgeAttempts;
			totalNumberPurged += purgedCount;
			// This is integer division over the lifetime totals, not over the latest purge alone.
			// For example, purges of 3 and then 0 entries give 3 / 2 = 1, and a third purge of 4
			// gives 7 / 3 = 2.
			averagePurgePerAttemptPerfCounter.SetValue(totalNumberPurged / totalNumberOfPurgeAttempts);
		}

		public void ReportSynchronizationAttempt()
		{
			// The pre-increment stores the new total, so the first call sets the counter to 1 and
			// the nth call sets it to n.
			syncCountPerfCounter.SetValue(++totalNumberSyncAttempts);
		}

		public void ReportRequestKeysOperationTime(TimeSpan storeDuration)
		{
			syncRequestKeysCounter.RecordDuration(storeDuration);
		}

		public void ReportKeyResponseOperationTime(TimeSpan storeDuration)
		{
			syncKeyResponseCounter.RecordDuration(storeDuration);
		}

		public void ReportRequestContentOperationTime(TimeSpan storeDuration)
		{
			syncRequestContentCounter.RecordDuration(storeDuration);
		}

		public void ReportContentResponseOperationTime(TimeSpan storeDuration)
		{
			syncContentResponseCounter.RecordDuration(storeDuration);
		}

		/// <summary>
		/// Each argument is added to its own cumulative counter. Passing zero for a category leaves
		/// that total unchanged, so all four can be reported from one call even when only some
		/// changed.
		/// </summary>
		public void ReportSynchronizationResults(int numberAdded, int numberDeleted, int numberExpired, int ignoredUpdates)
		{
			syncAddedPerfCounter.Increment(numberAdded);
			syncDeletedPerfCounter.Increment(numberDeleted);
			syncExpiredPerfCounter.Increment(numberExpired);
			syncExistingPerfCounter.Increment(ignoredUpdates);
		}

		public void ReportSynchronizationWasUptoDate()
		{
			// This adds one per synchronization found to be up to date. It is separate from the
			// attempt count, which ReportSynchronizationAttempt advances on its own.
			syncUptoDateCounter.Increment();
		}


	}
}
