/*
 * Upgrades the subscriptions of each named store in turn and reports one status per store.
 * ProcessRecord drives a single SubscriptionsController through the names, passing it the cmdlet's
 * progress reporting, a ShouldContinue confirmation prompt and the chunk size. Known failures
 * become warnings and a matching UpgradeResult, while other exceptions become error records
 * without stopping the loop. LogAndTraceStatus adds warnings for some statuses, and all statuses
 * are returned together at the end.
 */
namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.SubscriptionsManagement.Commands.Properties;
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;

    /// <summary>
    /// The commandlet for upgrading the subscriptions of one or more stores.
    /// </summary>
    [Cmdlet(
        VerbsData.Update,
        DsStoreSubscriptionsCmdletBase.DsSubscriptionsNoun)]
    public class UpgradeDsStoreSubscriptions : DsStoreSubscriptionsCmdletBase
    {
        [Parameter(
            Mandatory = true)]
        public string[] StoreNames
        {
            get;
            set;
        }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                var storesCount = this.StoreNames.Length;
                var currentStore = 1;
                var results = new List<StoreUpgradeStatus>();
                var controller = new SubscriptionsController();

                // A failure on one store does not stop the loop, so later stores are still
                // attempted.
                foreach (var name in this.StoreNames)
                {
                    // Failure stays the result when an unexpected exception is caught, since
                    // that catch does not assign result.
                    var result = UpgradeResult.Failure;
                    try
                    {
                        // The post-increment gives the first store index 1; with three names the
                        // messages get 1, 2 and 3 of 3.
                        this.ClearProgress(this.GetStoreProgressUpdateMessage(currentStore++, storesCount, name));
                        // The controller calls the lambda when it needs confirmation, so the
                        // prompt text is built for this store's name.
                        result = controller.UpgradeSubscriptions(
                            name, 
                            this.ReportProgress, 
                            () => this.ShouldContinue(string.Format(Resources.ConfirmUpgradeBody, name), Resources.ConfirmUpgradeTitle),
                            this.ChunkSize);
                    }
                    catch (DatabaseConnectionException ex)
                    {
                        // Database and missing-store failures are reported as warnings with a
                        // specific result rather than as error records.
                        result = UpgradeResult.CouldNotConnectToDatabase;
                        this.WriteWarning(ex.Message, new object[0]);
                    }
                    catch (StoreNotFoundException ex)
                    {
                        result = UpgradeResult.CouldNotFindStore;
                        this.WriteWarning(ex.Message, new object[0]);
                    }
                    catch (Exception ex)
                    {
                        // Any other exception becomes a non-terminating error whose id is the
                        // Failure name and whose target is the store name, so the loop goes on to
                        // the next store.
                        this.WriteError(new ErrorRecord(ex, UpgradeResult.Failure.ToString(), ErrorCategory.NotSpecified, name));
                    }
                    finally
                    {
                        // Running in finally adds exactly one entry per store, whichever branch
                        // ran.
                        results.Add(new StoreUpgradeStatus(name, result));
                        this.LogAndTraceStatus(result, name);
                    }
                }

                // The list is written as one pipeline object, not enumerated item by item.
                this.WriteObject(results);
            }
        }

        private void LogAndTraceStatus(UpgradeResult status, string storeName)
        {
            // Only these two statuses produce extra warnings; every other status passes silently.
            switch (status)
            {
                case UpgradeResult.NoConnectionStringFound:
                    this.WriteWarning(string.Format(Resources.ConnectionStringNotFound, storeName), new object[0]);
                    break;
                case UpgradeResult.NoProviderNameFound:
                    this.WriteWarning(string.Format(Resources.ProviderNameNotFound, storeName), new object[0]);
                    break;
            }
        }

        /// <summary>
        /// Gets the progress update message for the store.
        /// Supports both single and multiple stores scenario.
        /// </summary>
        /// <param name="currentStore">index of the current store</param>
        /// <param name="storesCount">total number of stores to be upgraded</param>
        /// <param name="storeName">name of the store.</param>
        /// <returns>The progress update message.</returns>
        private string GetStoreProgressUpdateMessage(int currentStore, int storesCount, string storeName)
        {
            // A single store gets a message without the position counter.
            if (storesCount == 1)
            {
                return string.Format(Resources.UpgradingSingleStoreStatusMessage,  storeName);
            }
            return string.Format(Resources.UpgradingMultipleStoresStatusMessage, currentStore, storesCount, storeName);
        }
    }
}
