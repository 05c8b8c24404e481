/*
 * Reconciles the stores on this server with the desired stores from the multi-tenant client. Sync
 * runs DoSync under a non-blocking per-instance lock, so a call that overlaps a running sync is
 * skipped, not queued. DoSync pairs each local store with its desired store by number. Unless a
 * feature toggle skips config updates, it unassigns and assigns stores through
 * LocalStoreAssignmentUpdater and updates the local deployment of each pair whose ETags differ. It
 * then checks the W3SVC service: if it is running, stopped IIS sites are started; otherwise the
 * service is set to start automatically and started.
 */
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.PoSh;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.ServiceLocator;
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.BL
{
    /// <summary>
    /// Keeps one shard client for its lifetime; the lock belongs to each instance, while firstRun
    /// is static and shared by all instances.
    /// </summary>
    public class ConfigSyncService
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private readonly IMultiTenantShardClient client;
        /// <summary>
        /// Guards Sync; it is only taken with TryEnter, so a second caller returns at once instead
        /// of waiting.
        /// </summary>
        private readonly object timerLock = new object();
        /// <summary>
        /// Set to false only after a DoSync that throws nothing.
        /// </summary>
        private static bool firstRun = true;

        /// <summary>
        /// Create a new instance of this class.
        /// </summary>
        /// <param name="multiTenantShardClient">Client used to read the desired stores.</param>
        public ConfigSyncService(IMultiTenantShardClient multiTenantShardClient)
        {
            client = multiTenantShardClient;
        }

        /// <summary>
        /// Syncs the local stores with the desired stores from the multi-tenant.
        /// </summary>
        public void Sync()
        {
            Tracer.WriteVerbose("ConfigurationSync: Perform Sync");

            bool lockTaken = false;
            try
            {
                // TryEnter with no timeout returns immediately and leaves lockTaken false if
                // another thread holds timerLock.
                Monitor.TryEnter(timerLock, ref lockTaken);

                if (!lockTaken)
                {
                    Tracer.WriteVerbose("ConfigurationSync: skip sync event, another sync is already running");
                    return;
                }

                // Exceptions from DoSync are traced and swallowed, so a failed run leaves firstRun
                // unchanged and the next call starts from scratch.
                try
                {
                    DoSync();
                    Tracer.WriteVerbose("ConfigurationSync: sync event complete");
                    firstRun = false;
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("ConfigurationSync: sync event failed: {0}", ex);
                }
            }
            finally
            {
                // Exit only when the lock was acquired; exiting a Monitor the thread does not hold
                // throws SynchronizationLockException.
                if (lockTaken)
                {
                    Monitor.Exit(timerLock);
                }
            }
        }

        private void DoSync()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var desiredStoresByStoreNumber = GetDesiredStoresByStoreNumber();
            var currentStores = LocalStoreAssignmentUpdater.GetCurrentStores();

            // The trace text is built only when verbose tracing is on; each DDC's hosts are
            // comma-joined, then the DDCs are comma-joined again.
            if (Tracer.TraceVerbose)
            {
                StringBuilder trace = new StringBuilder();
                trace.AppendLine("Current Stores:");
                foreach (var store in currentStores)
                {
                    trace.AppendLine(string.Format("   StoreNo:{0} ServiceRef:{1} DDC:{2}", store.StoreNumber, store.ServiceRef, 
                                                     store.DDCs.Select(ddc => ddc.DdcHosts.ToArrayString(",")).ToArrayString(",")));
                }
                Tracer.WriteVerbose(trace.ToString());
            }

            var featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            // When this toggle is on, assignment and configuration updates are skipped, but the
            // IIS checks below still run.
            var skipConfigUpdates = featureToggleState.IsEnabled("StoreFrontCloudSync_SkipConfigUpdates");
            if (skipConfigUpdates)
            {
                Tracer.WriteVerbose("Sync agent skipping config updates");
            }
            else
            {
                // Pairs each local store with the desired store of the same number, or null when
                // there is none; local stores 1 and 2 with only desired store 1 give (1, d1) and
                // (2, null).
                var storesList = currentStores.Select(actual => Tuple.Create(actual, desiredStoresByStoreNumber.GetOrDefault(actual.StoreNumber))).ToArray();
                // Only pairs whose desired store exists and names a customer are candidates for
                // assignment and for the ETag-driven updates below.
                var storePairs = storesList.Where(x => RequiredStoreDefined(x.Item2)).ToArray();
                var storesToAssign = storePairs.Where(x => NeedsAssigning(x.Item1, x.Item2)).ToArray();
                // Built from the full list, not storePairs, because a missing desired store or one
                // with no customer is exactly what NeedsUnassigning looks for.
                var storesToUnassign = storesList
                                        .Where(x => NeedsUnassigning(x.Item1, x.Item2))
                                        .Select(x => x.Item1)
                                        .ToArray();
                LocalStoreAssignmentUpdater.UnassignStores(storesToUnassign);
                LocalStoreAssignmentUpdater.AssignStores(storesToAssign);

                var actualStoreNumbers = new HashSet<int>(currentStores
                                                            .Select(store => store.StoreNumber));

                // Desired stores that match no local store cannot be applied here and are only
                // reported; desired 1 and 7 against local 1 and 2 reports 7.
                var unrecognisedStoreNumbers = 
                    desiredStoresByStoreNumber.Values
                        .Where(store => !actualStoreNumbers.Contains(store.StoreNumber))
                        .Select(store => store.StoreNumber)
                        .ToArray();

                if (unrecognisedStoreNumbers.Any())
                {
                    Tracer.WriteError("The following customer store numbers are not supported on the current server: {0}", 
                        unrecognisedStoreNumbers.ToArrayString(","));
                }

                foreach (var storesPair in storePairs)
                {
                    var actualStore = storesPair.Item1;
                    var desiredStore = storesPair.Item2;

                    // The ETag is the change check: a differing ETag triggers a full local
                    // deployment update for that store, and an equal one leaves it untouched.
                    if (actualStore.ETag != desiredStore.ETag)
                    {
                        Tracer.WriteVerbose("Updating Store:{0} for customer:{1}", actualStore.StoreNumber, desiredStore.Customer);
                        // A failure is traced and the loop continues, so one store's error does
                        // not block updates to the rest.
                        try
                        {
                            var configurationUpdater = new LocalConfigurationUpdater(desiredStore, actualStore);
                            configurationUpdater.UpdateLocalDeployment();
                        }
                        catch(Exception e)
                        {
                            Tracer.WriteError("Failed to update Store:{0} for customer:{1} : {2}", actualStore.StoreNumber, desiredStore.Customer, e);
                        }
                        continue;
                    }

                    // desiredStore has not changed - dont do any update
                    Tracer.WriteVerbose("Store:{0} for customer:{1} has not changed. Cached ETag: {2}, Current ETag: {3}", actualStore.StoreNumber, 
                                                                desiredStore.Customer, actualStore.ETag, desiredStore.ETag);
                    
                }
            }

            // W3SVC is the IIS web service; when it is running, the stopped sites are handled and
            // the method returns early.
            var iisSiteStatus = ServiceUtilities.GetService("W3SVC");
            if (iisSiteStatus.Status == ServiceControllerStatus.Running)
            {
                var iisManager = new ServerManager();
                var stoppedSites = iisManager.Sites.Where(site => site.State == ObjectState.Stopped);
                foreach (var iisSite in stoppedSites)
                {
                    // Only the first binding is used for the log text; a site with no bindings
                    // logs "Not found".
                    var hostName = iisSite.Bindings != null && iisSite.Bindings.Any() ? iisSite.Bindings[0].BindingInformation : "Not found";
                    Tracer.WriteError("IIS site Name: {0} Id: {1}, Host: {2} is not running.", iisSite.Name, iisSite.Id, hostName);

                    // Each site is started in its own try, so one failure does not stop attempts
                    // on the other stopped sites.
                    try
                    {
                        iisSite.Start();
                        Tracer.WriteVerbose("IIS site Name: {0} Id: {1} Host: {2} started.", iisSite.Name, iisSite.Id, hostName);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        Tracer.WriteError("IIS site Name: {0} Id: {1} Host: {2} could not be started. {3}", iisSite.Name, iisSite.Id, hostName, ex);
                    }
                }
                return;
            }
            else
            {
                Tracer.WriteVerbose("World Wide Web Publishing Service is not started");

                // The start mode is changed only when it is not already "Automatic", and the
                // service start is requested after that.
                var serviceStartupMode = ServiceUtilities.GetServiceStartMode("W3SVC");
                if (serviceStartupMode != "Automatic")
                {
                    Tracer.WriteVerbose("Setting World Wide Web Publishing Service to automatically start");
                    ServiceUtilities.SetServiceStartMode("W3SVC",  "Automatic");
                }

                Tracer.WriteVerbose("Starting World Wide Web Publishing Service");
                ServiceUtilities.StartService(iisSiteStatus.ServiceName, false);
              
            }

            // Timing is only reported on this path, because the branch for a running W3SVC returns
            // before here.
            stopwatch.Stop();
            var totalTimeInMins = stopwatch.Elapsed.TotalMinutes;
            Tracer.WriteError("ConfigurationSync: Initial sync event completed in {0} (mins)", Math.Round(totalTimeInMins));
        }


        /// <summary>
        /// Gets stores from the multi-tenant and indexes them by their store number. 
        /// If more than one store has the same store number, a warning is traced and the last one found is kept.
        /// </summary>
        /// <returns>The desired stores indexed by store number.</returns>
        public Dictionary<int, DesiredStore> GetDesiredStoresByStoreNumber()
        {
            var stores = client.GetDesiredStores();
            var desiredStoresByStoreNumber = new Dictionary<int, DesiredStore>();
            // The indexer overwrites, so with two stores numbered 5 the later one in the array is
            // kept.
            stores.ForEach(store => desiredStoresByStoreNumber[store.StoreNumber] = store);

            // NOTE: this should not happen (assuming a reliable multi-tenant) 
            // These stores will be overwritten by the last one found
            var duplicateStoreNos = stores.Select(s => s.StoreNumber).Duplicates().ToArray();
            if (duplicateStoreNos.Any())
            {
                Tracer.WriteWarning("Desired stores contained duplicate store numbers: {0}",
                    duplicateStoreNos.ToArrayString(","));
            }

            return desiredStoresByStoreNumber;
        }


        /// <summary>
        /// Determines whether the local store needs to be assigned to the customer of the desired store.
        /// Does not perform any changes on the local server.
        /// </summary>
        private bool NeedsAssigning(ActualStore actual, DesiredStore desired)
        {
            // True only when the desired store names a customer and IsAssigned reports false for
            // the local store.
            var modifications = RequiredStoreDefined(desired) && !IsAssigned(actual);
            return modifications;
        }

        private bool NeedsUnassigning(ActualStore actual, DesiredStore desired)
        {
            // Mirrors NeedsAssigning, so the two are never both true for the same pair: IsAssigned
            // must report true and the desired store must be unusable.
            var modifications = IsAssigned(actual) && !RequiredStoreDefined(desired);
            return modifications;
        }

        private bool RequiredStoreDefined(DesiredStore desiredStore)
        {
            // A null desired store and a null or empty Customer both count as undefined.
            return desiredStore != null && 
                   !string.IsNullOrEmpty(desiredStore.Customer);
        }

        private bool IsAssigned(ActualStore actualStore)
        {
            var ddcHosts = actualStore.DDCs.Where( x => x.DdcHosts.Length > 0 ).ToList();
            return !ddcHosts.Any();
        }

    }
}
