/*
 * Changes the subscription store service's synchronization settings and the local group of remote
 * computer accounts that are allowed to pull subscriptions. The settings methods share one
 * sequence: load the service configuration through GetConfigBasedFeature, and throw if it is not a
 * SubscriptionStoreService. They then edit the remote cluster or schedule collection, call Save,
 * and restart the Windows service so it rereads the settings. The authorization methods instead
 * add or remove computer accounts in the group named by SynchronizerGroupName, through a
 * caller-supplied ISecurityGroupManagement. Failures are written to Trace and rethrown unchanged
 * for the cmdlets to report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.SubscriptionsStore
{
	public class SubscriptionStoreManagement
	{
		/// <summary>
		/// Supplies the configuration features. Every settings method loads a fresh copy of the
		/// subscription store configuration through it instead of keeping one.
		/// </summary>
		readonly IFrameworkManagement frameworkManagement;

        /// <summary>
        /// Computer accounts are added to this group to grant pull access and removed from it to
        /// revoke that access.
        /// </summary>
        public const string SynchronizerGroupName = @"ObrotroSubscriptionsSyncUsers";
        /// <summary>
        /// Name of the Windows service that is restarted after each change made here, so it reads
        /// the new settings.
        /// </summary>
        public const string SubscriptionsStoreServiceName = @"ObrotroSubscriptionsStore";

		public SubscriptionStoreManagement(IFrameworkManagement frameworkManagement)
		{
			this.frameworkManagement = frameworkManagement;
		}

        /// <summary>
        /// Appends a new remote cluster; existing clusters stay. The cluster is enabled, uses
        /// Windows authentication, and lists one enabled remote store per local store, named after
        /// that store's FriendlyName. clusterName is not checked for null. An empty stores list
        /// still adds a cluster, with no stores. The method returns the added instance.
        /// </summary>
        public RemoteCluster AddRemoteSubscriptionSynchronisationPull(string clusterName, string clusterAddress, List<StoreService> stores)
        {
            if (clusterAddress == null) throw new System.ArgumentNullException("clusterAddress");
            if (stores == null) throw new System.ArgumentNullException("stores");

            try
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::AddRemoteSubscriptionPull: Address: {0}, Stores {1}, Name {2}", clusterAddress, stores.ToArray(), clusterName));

                RemoteCluster remoteCluster = new RemoteCluster()
                {
                    Name = clusterName,
                    Address = clusterAddress,
                    Enabled = true,
                    AuthenticationMode = Obrotro.StoreFront.Model.WindowsServices.Common.AuthenticationMode.Windows
                };

                // Example: two stores with friendly names "Sales" and "HR" give two enabled remote
                // stores with those names.
                remoteCluster.RemoteStores.AddRange(stores.Select(store =>
                                new RemoteStore()
                                {
                                    Enabled = true,
                                    StoreName = store.FriendlyName
                                }));

               // The as cast yields null when the feature is missing or of another type. The next
               // check turns that into an exception before anything is changed.
               SubscriptionStoreService subscriptionStoreService = frameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory())  as SubscriptionStoreService;


                if(subscriptionStoreService == null)
                {
                    throw new Exception("Subscription Store Service not found");
                }

                // RemoteClusters is not searched for a matching name or address, so repeating the
                // call adds another entry.
                subscriptionStoreService.SubscriptionSynchronisation.RemoteClusters.Add(remoteCluster);

                // Save comes before the restart so the restarted service reads the new cluster. If
                // Save throws, the service is not restarted.
                subscriptionStoreService.Save();

                RestartSubscriptionStoreService();

                Trace.WriteLine("SubscriptionStoreManagement::AddRemoteSubscriptionPull: Completed");

                return remoteCluster;  
            }
            catch (Exception e)
            {
                // A bare throw keeps the original exception and its stack trace for the caller.
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::AddRemoteSubscriptionPull: Failed to add Subscription synchronization. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Removes every remote cluster, then saves and restarts. An already empty list is still
        /// saved and the service is still restarted.
        /// </summary>
        public void ClearRemoteSubscriptionSynchronisationPull()
        {
            try
            {
                Trace.WriteLine("SubscriptionStoreManagement::ClearRemoteSubscriptionSynchronisationPull");

                SubscriptionStoreService subscriptionStoreService = frameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;

                if (subscriptionStoreService == null)
                {
                    throw new Exception("Subscription Store Service not found");
                }

                subscriptionStoreService.SubscriptionSynchronisation.RemoteClusters.Clear();

                subscriptionStoreService.Save();

                RestartSubscriptionStoreService();

                Trace.WriteLine("SubscriptionStoreManagement::ClearRemoteSubscriptionSynchronisationPull: Completed");
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::ClearRemoteSubscriptionSynchronisationPull: Failed to clear Subscription synchronization. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Grants pull access by adding each remote server's computer account to the synchronizer
        /// group, then restarts the service once after all the additions. If one addition throws,
        /// the earlier ones stay in place and no restart happens.
        /// </summary>
        public void AuthorizeRemoteSubscriptionSynchronisationPull(List<string> remoteServers, ISecurityGroupManagement groupManagement)
        {
            if (remoteServers == null) throw new System.ArgumentNullException("remoteServers");
            if (groupManagement == null) throw new System.ArgumentNullException("groupManagement");

            try
            {
                foreach (string remoteServer in remoteServers)
                {
                    Trace.WriteLine(String.Format("SubscriptionStoreManagement::AuthorizeRemoteSubscriptionSynchronisationPull: Adding: {0}", remoteServer));

                    // Computer accounts carry a trailing $, so server SRV01 is added as "SRV01$".
                    groupManagement.AddMemberToGroup(String.Format(@"{0}$", remoteServer), SynchronizerGroupName, true);
                }

                RestartSubscriptionStoreService();

                Trace.WriteLine("SubscriptionStoreManagement::AuthorizeRemoteSubscriptionSynchronisationPull: Completed");
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::AuthorizeRemoteSubscriptionSynchronisationPull: Failed to add remote servers. {0}", e));
                throw;
            }
        }

        public List<string> GetAuthorizedRemoteSubscriptionSynchronisationPullAccounts(ISecurityGroupManagement groupManagement)
        {
            if (groupManagement == null) throw new System.ArgumentNullException("groupManagement");

            try
            {
                Trace.WriteLine("SubscriptionStoreManagement::GetAuthorizedRemoteSubscriptionSynchronisationPullAccounts: Getting list of authorized servers.");

                // Strips the $ suffix so names come back in the form the Authorize and Revoke
                // overloads take, e.g. "SRV01$" becomes "SRV01". TrimEnd strips every trailing $,
                // so "A$$" becomes "A". There is no restart here, because nothing changes.
                return groupManagement.GetMembersOfGroup(SynchronizerGroupName).Select(itm => itm.TrimEnd('$')).ToList();
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::GetAuthorizedRemoteSubscriptionSynchronisationPullAccounts: Failed to get authorized servers. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Revokes access for every current member. It reads the group's members and passes the
        /// trimmed names to the list overload, which adds the $ back and removes each one.
        /// </summary>
        public void RevokeRemoteSubscriptionSynchronisationPull(ISecurityGroupManagement groupManagement)
        {
            if (groupManagement == null) throw new System.ArgumentNullException("groupManagement");

            try
            {             
                RevokeRemoteSubscriptionSynchronisationPull(GetAuthorizedRemoteSubscriptionSynchronisationPullAccounts(groupManagement), groupManagement);

                RestartSubscriptionStoreService();

                Trace.WriteLine("SubscriptionStoreManagement::DeAuthorizeRemoteSubscriptionSynchronisationPull: Completed");
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::AuthorizeRemoteSubscriptionSynchronisationPull: Failed to remove remote servers. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Removes each server's computer account (the name plus $) from the synchronizer group,
        /// then restarts the service. An empty list removes nothing but still restarts the service.
        /// </summary>
        public void RevokeRemoteSubscriptionSynchronisationPull(List<string> remoteServers, ISecurityGroupManagement groupManagement)
        {
            if (remoteServers == null) throw new System.ArgumentNullException("remoteServers");
            if (groupManagement == null) throw new System.ArgumentNullException("groupManagement");
            try
            {
                foreach (string remoteServer in remoteServers)
                {
                    Trace.WriteLine(String.Format("SubscriptionStoreManagement::DeAuthorizeRemoteSubscriptionSynchronisationPull: Adding: {0}", remoteServer));

                    groupManagement.RemoveMemberFromGroup(String.Format(@"{0}$", remoteServer), SynchronizerGroupName, true);
                }

                RestartSubscriptionStoreService();

                Trace.WriteLine("SubscriptionStoreManagement::DeAuthorizeRemoteSubscriptionSynchronisationPull: Completed");
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::AuthorizeRemoteSubscriptionSynchronisationPull: Failed to remove remote servers. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Replaces all schedules with one fixed-time schedule per entry. Duplicate entries in the
        /// list yield duplicate schedules, and an empty list leaves none.
        /// </summary>
        public void AddSynchronizationSchedules(List<TimeSpan> schedules)
        {
           if (schedules == null) throw new System.ArgumentNullException("schedules");

            try
            {
                SubscriptionStoreService subscriptionStoreService = frameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;

                if (subscriptionStoreService == null)
                {
                    throw new Exception("Subscription Store Service not found");
                }

                // Clearing first is what keeps interval and daily-time schedules apart: each add
                // call discards whatever the other one stored.
                subscriptionStoreService.SubscriptionSynchronisation.Schedules.Clear();

                foreach (TimeSpan start in schedules)
                {
                    // Each name is built from the time with the colons replaced by dashes, e.g.
                    // 06:00:00 gives "06-00-00 schedule". A value of a day or more, such as
                    // 1.06:00:00, gives "1.06-00-00 schedule".
                    subscriptionStoreService.SubscriptionSynchronisation.Schedules.Add(new SynchronizationSchedule()
                    {
                        Start = start,
                        ScheduleName = string.Format("{0} schedule", start.ToString().Replace(":","-"))
                    });
                }

                subscriptionStoreService.Save();

                RestartSubscriptionStoreService();  
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::AddSynchronizationSchedules: Failed to add schedule. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Replaces all schedules with one repeating schedule of interval minutes, named for
        /// example "60 minute interval" when interval is 60. interval is not range-checked, so 0 or
        /// negative values are stored as given.
        /// </summary>
        public void AddSynchronizationInterval(int interval, TimeSpan start)
        {
            try
            {
                SubscriptionStoreService subscriptionStoreService = frameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;
                
                if (subscriptionStoreService == null)
                {
                    throw new Exception("Subscription Store Service not found");
                }

                subscriptionStoreService.SubscriptionSynchronisation.Schedules.Clear();

                SynchronizationSchedule schedule = new SynchronizationSchedule()
                {
                    IntervalRepeat = interval, 
                    ScheduleName = string.Format("{0} minute interval", interval)
                };

                // TimeSpan.MinValue counts as no start time. In that case Start keeps whatever
                // value SynchronizationSchedule gives it by default.
                if(start != TimeSpan.MinValue)
                {
                    schedule.Start = start;
                }                

                subscriptionStoreService.SubscriptionSynchronisation.Schedules.Add(schedule);

                subscriptionStoreService.Save();

                RestartSubscriptionStoreService();
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::AddSynchronizationInterval: Failed to add schedule. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Empties the schedule list, then saves and restarts the service, leaving neither interval
        /// nor daily-time schedules.
        /// </summary>
        public void ClearSynchronizationSchedules()
        {
            try
            {
                SubscriptionStoreService subscriptionStoreService = frameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;

                if (subscriptionStoreService == null)
                {
                    throw new Exception("Subscription Store Service not found");
                }

                subscriptionStoreService.SubscriptionSynchronisation.Schedules.Clear();

                subscriptionStoreService.Save();

                RestartSubscriptionStoreService();               
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("SubscriptionStoreManagement::ClearSynchronizationSchedules: Failed to add schedule. {0}", e));
                throw;
            }
        }

        /// <summary>
        /// Called last by each method that changes settings or group membership. In the settings
        /// methods it follows Save, so the service starts with the stored values.
        /// </summary>
        void RestartSubscriptionStoreService()
        {
            ServiceUtilities.RestartService(SubscriptionsStoreServiceName, true);
        }
    }
}
