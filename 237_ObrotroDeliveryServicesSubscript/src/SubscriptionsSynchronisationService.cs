/*
 * Exposes a WCF endpoint through which other nodes pull changed subscription keys and
 * subscriptions from a named store, and runs a scheduled cross-cluster subscription
 * synchronisation on a timer. OnServiceHostCreated must run before any sync or state call, because
 * it builds the replicated settings and notification managers, the state, metrics, synchroniser
 * and timer. Both a timer tick and the remote NotifySynchronisationStart call reach
 * OnSubscriptionSynchroniseStart, which notifies the local cluster, runs one synchronisation at a
 * time and then reschedules the timer. A NotifyCluster notification received from the cluster
 * clears a flag, so the next timer tick is skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.AccessControl;
using System.ServiceModel;
using System.Timers;
using System.Xml;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    /// <summary>
    /// A single instance with multiple concurrency lets WCF calls and timer ticks run on this
    /// object at the same time, which is why the sync start is guarded by Locker.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [Localizable(false)]
    public class SubscriptionsSynchronisationService : ISubscriptionsSynchronise, IWcfServiceControl, IDisposable
    {
        /// <summary>
        /// This service account gets full control of the directory and is made its owner in
        /// CreateDatabaseSecurity.
        /// </summary>
        public static readonly System.Security.Principal.NTAccount RequiredAccount = new System.Security.Principal.NTAccount(String.Format("NT SERVICE\\{0}", "ObrotroSubscriptionsStore"));
        /// <summary>
        /// Header name and namespace that GetRemoteHostname looks for on incoming messages.
        /// </summary>
        private const string HostNameKey = "DeliveryServicesHostname";
        private const string HeaderNamespace = @"http://Obrotro/DeliveryServices/SubscriptionsSynchroniser/";
        /// <summary>
        /// Static, so the overlap guard in OnSubscriptionSynchroniseStart holds across all
        /// instances in the process.
        /// </summary>
        private static readonly object Locker = new object();
        /// <summary>
        /// Static and shared by every instance; Dispose on any instance disposes it and sets it to
        /// null.
        /// </summary>
        private static Timer synchronisationTimer;
        private const int clusterIndexOffset = 10;
        /// <summary>
        /// -1 means the position in the cluster member list has not been looked up yet.
        /// </summary>
        private static int clusterIndex = -1;
        private SubscriptionsSynchroniser Synchroniser { get; set; }
        private bool SynchroniseExecuted { get; set; }
        private bool SynchronisationExecuting { get; set; }
        public SynchronisationState SynchronisationState { get; private set; }
        public SubscriptionsSynchroniserSettings SubscriptionsSynchroniserSettings { get; private set; }
        public ServiceControlSettings Settings { get; private set; }
        private ISubscriptionsManagerFactory SubscriptionsManagerFactory { get; set; }
        /// <summary>
        /// Set to false when a NotifyCluster notification arrives and back to true after every
        /// tick, so a notification suppresses only the next timer-driven run.
        /// </summary>
        private bool HandleNextSynchronisationTask { get; set; }
        private SynchronisationMetrics metrics;

        public ReplicatedSettingsManager SettingsSynchronisationManager { get; private set; }
        public ReplicatedNotificationManager SynchronisationNotificationManger { get; private set; }

        private Authorizer AccessRole { get; set; }

        /// <summary>
        /// The local host's position in the cluster member list times 10, so that members get
        /// staggered start times; for example, third in the list gives index 2 and offset 20. If
        /// the host is missing from the list, FindIndex returns -1, so the lookup repeats on every
        /// read and the offset is -10.
        /// </summary>
        public int SynchronisationOffset
        {
            get
            {
                if (clusterIndex == -1)
                {
                    clusterIndex = ClusterHelper.GetClusterMembers().FindIndex(0, s => ServerInfo.LocalServer.Hostname.Equals(s, StringComparison.OrdinalIgnoreCase));
                }

                return clusterIndex * clusterIndexOffset;
            }
        }

        /// <summary>
        /// Only stores the settings; the managers, synchroniser and timer are created later in
        /// OnServiceHostCreated.
        /// </summary>
        public SubscriptionsSynchronisationService(ServiceControlSettings serviceControlSettings, SubscriptionsSynchroniserSettings synchronisationSettings)
        {
            Settings = serviceControlSettings;
            SubscriptionsSynchroniserSettings = synchronisationSettings;
            SubscriptionsManagerFactory = new SubscriptionsManagerFactory();
        }

        /// <summary>
        /// Checks the caller against the role created in OnServiceHostCreated; that role exists
        /// only when the endpoint is enabled.
        /// </summary>
        private void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            AccessRole.Demand();
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {   
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnCreated");
        }

        /// <summary>
        /// Stops the replicated managers and the timer and disposes the metrics. With Synchroniser
        /// set to null, a later sync start throws "not configured" instead of running.
        /// </summary>
        public void OnStopping()
        {
            Synchroniser = null;

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnStopping");

            if (SettingsSynchronisationManager != null)
            {
                SettingsSynchronisationManager.Stop();
            }
            if (SynchronisationNotificationManger != null)
            {
                SynchronisationNotificationManger.Stop();
            }

            if (synchronisationTimer != null)
            {
                synchronisationTimer.Stop();
            }

            if (metrics != null)
            {
                metrics.Dispose();
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnStopping");
        }

        public void OnServiceHostCreated(ServiceHost host)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? "" : " not");

            host.AddServiceEndpoint(typeof(ISubscriptionsSynchronise),
                                    Settings.Endpoint.GetBinding(),
                                    Settings.Endpoint.Uri);

            // Keeps server exception details out of the faults returned to callers.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            // The replicated settings store is created with the access rules built by
            // CreateDatabaseSecurity.
            SettingsSynchronisationManager = new ReplicatedSettingsManager(SubscriptionsSynchroniserSettings.DictionarySettings, CreateDatabaseSecurity());
            SynchronisationNotificationManger = new ReplicatedNotificationManager(SubscriptionsSynchroniserSettings.LocalClusterNotificationSettings);
            // The handler is attached before the first sync, so notifications from other nodes can
            // suppress a tick from the start.
            SynchronisationNotificationManger.NotificationReceived += SynchronisationNotificationManger_NotificationReceived;

            // ReadStateData and WriteStateData go through this state, which is backed by the
            // replicated settings manager.
            SynchronisationState = new SynchronisationState(SettingsSynchronisationManager);

            metrics = new SynchronisationMetrics();

            // The synchroniser shares the metrics object that OnStopping disposes.
            Synchroniser = new SubscriptionsSynchroniser(SubscriptionsSynchroniserSettings.Clusters, SynchronisationState){ Metrics= metrics };

            if (Settings.Enabled)
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnServiceHostCreated: Creating Access Role");
                AccessRole = new Authorizer(Settings.Endpoint, "accessSubscriptionSynchroniser");
            }

            SynchroniseExecuted = false;
            // The timer stays disabled until ConfigureNextRunTimer sets an interval; with an empty
            // RunSchedule it never starts.
            synchronisationTimer = new Timer { Enabled = false };
            synchronisationTimer.Elapsed += SynchronisationTimer_Elapsed;
            ConfigureNextRunTimer();

            // True, so the first scheduled tick runs a sync.
            HandleNextSynchronisationTask = true;
        }

        ~SubscriptionsSynchronisationService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path returns at once, because only managed objects are released here. The
        /// notification manager is stopped in OnStopping but not disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            Synchroniser = null;

            if (SettingsSynchronisationManager != null)
            {
                SettingsSynchronisationManager.Dispose();
                SettingsSynchronisationManager = null;
            }

            if (synchronisationTimer != null)
            {
                synchronisationTimer.Dispose();
                synchronisationTimer = null;
            }
        }

        /// <summary>
        /// The hostname comes from an optional message header and is null when the caller did not
        /// send one.
        /// </summary>
        public Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName)
        {
            Authorize();
            var hostname = GetRemoteHostname();

            var subscriptionsManager = GetSubscriptionsManager(storeName);
            return subscriptionsManager.GetAllSubscriptionsKeysUpdatedSince(updatedSince, hostname);
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName)
        {
            Authorize();
            var subscriptionsManager = GetSubscriptionsManager(storeName);
            return subscriptionsManager.GetSubscriptionsByKeys(subscriptionKeys);
        }

        /// <summary>
        /// Runs the sync on the caller's thread, so the call returns only after the run, or the
        /// skip, and the rescheduling have finished.
        /// </summary>
        public void NotifySynchronisationStart()
        {
            Authorize();
            OnSubscriptionSynchroniseStart();

        }

        /// <summary>
        /// Unlike the remote operations, the state accessors do not call Authorize.
        /// </summary>
        public object ReadStateData(string key)
        {
            return SynchronisationState.ReadData(key);
        }

        /// <summary>
        /// Works only inside a WCF operation, because it reads OperationContext.Current; returns
        /// null when FindHeader reports -1 (header absent).
        /// </summary>
        private static string GetRemoteHostname()
        {
            string hostname = null;
            var headerPosition = OperationContext.Current.IncomingMessageHeaders.FindHeader(HostNameKey, HeaderNamespace);
            if (headerPosition != -1)
            {
                XmlReader reader = OperationContext.Current.IncomingMessageHeaders.GetReaderAtHeader(headerPosition);
                hostname = reader.ReadElementContentAsString();
            }
            return hostname;
        }

        public void WriteStateData(string key, object data)
        {
            SynchronisationState.WriteData(key, data);
        }

        /// <summary>
        /// The flag is read and then reset for every tick, so whether or not this tick ran a sync,
        /// the next one will unless another notification arrives first.
        /// </summary>
        private void SynchronisationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (HandleNextSynchronisationTask)
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::SynchronisationTimer_Elapsed: HandleNextSynchronisationTask true syncing");
                OnSubscriptionSynchroniseStart();
            }
            else
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::SynchronisationTimer_Elapsed: HandleNextSynchronisationTask false skipping sync");
            }
            HandleNextSynchronisationTask = true;
        }

        /// <summary>
        /// The outer finally reschedules the timer in every case: after a run, after a skipped
        /// overlapping call, and after an exception. The cluster is notified before the overlap
        /// check, so even a skipped call notifies the other nodes. The lock covers only the
        /// check-and-set of SynchronisationExecuting, so StartSynchronise runs outside it. The
        /// inner finally clears the flag even when StartSynchronise throws.
        /// </summary>
        private void OnSubscriptionSynchroniseStart()
        {
            try
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::OnSubscriptionSynchroniseStart: Starting at {0}", DateTime.Now.ToString());
                if (Synchroniser == null)
                {
                    throw new Exception("SubscriptionSynchroniserService not configured ");
                }

                NotifyClusterUpdate();
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::OnSubscriptionSynchroniseStart: Notified cluster of update");

                lock (Locker)
                {
                    if (SynchronisationExecuting)
                    {
                        SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::OnSubscriptionSynchroniseStart: Already syncing, skipping sync");
                        return;
                    }
                    SynchronisationExecuting = true;
                }
                // Once true, it stays true and is passed to the schedule calculation for all later
                // runs.
                SynchroniseExecuted = true;

                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::OnSubscriptionSynchroniseStart: Starting sync");
                try
                {
                    Synchroniser.StartSynchronise();
                    
                }
                finally
                {
                    lock (Locker)
                    {
                        SynchronisationExecuting = false;
                    }
                    
                }
            }
            finally
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::OnSubscriptionSynchroniseStart: Configuring next run timer");
                ConfigureNextRunTimer();
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService::OnSubscriptionSynchroniseStart: Completed at {0}", DateTime.Now.ToString());
            }


        }

        /// <summary>
        /// Broadcasts this host's name with a NotifyCluster notification; receivers then skip their
        /// next timer tick.
        /// </summary>
        private void NotifyClusterUpdate()
        {
            var notification = new SynchronisationNotificationEventArgs(SynchronisationNotificationEventArgs.NotificationType.NotifyCluster, ServerInfo.LocalServer.Hostname);
            SynchronisationNotificationManger.RaiseNotification(notification);
        }

        /// <summary>
        /// Only NotifyCluster is acted on; other notification types are ignored.
        /// </summary>
        private void SynchronisationNotificationManger_NotificationReceived(object sender, SynchronisationNotificationEventArgs e)
        {
            switch (e.Notification)
            {
                case SynchronisationNotificationEventArgs.NotificationType.NotifyCluster:
                    HandleNextSynchronisationTask = false;
                    break;
                
            }
        }

        /// <summary>
        /// Sets the interval in milliseconds from the run schedule, whether a sync has already
        /// executed, and this host's cluster offset, then starts the timer. With an empty schedule
        /// the timer is left as it is.
        /// </summary>
        private void ConfigureNextRunTimer()
        {
            if (SubscriptionsSynchroniserSettings.RunSchedule.Count > 0)
            {
                synchronisationTimer.Interval = Scheduling.CalculateTimeUntilNextRun(SubscriptionsSynchroniserSettings.RunSchedule, SynchroniseExecuted, SynchronisationOffset).TotalMilliseconds;

                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(string.Format("SubscriptionSynchroniserService::ConfigureNextRunTimer: Setting next run to: {0} minutes / {1} seconds", synchronisationTimer.Interval.Minutes(), synchronisationTimer.Interval.Seconds()));
                synchronisationTimer.Enabled = true;
                synchronisationTimer.Start();
            }
        }

        /// <summary>
        /// Grants the service account and the local Administrators group full control, inherited by
        /// subfolders and files, and makes the service account the owner.
        /// </summary>
        private static DirectorySecurity CreateDatabaseSecurity()
        {
            var ds = new DirectorySecurity();

            ds.AddAccessRule(new FileSystemAccessRule(RequiredAccount,
                                                      FileSystemRights.FullControl,
                                                      InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                      PropagationFlags.None,
                                                      AccessControlType.Allow));
            
            ds.AddAccessRule(new FileSystemAccessRule(NTAccountExtensions.LocalAdministratorsGroup, 
                                                      FileSystemRights.FullControl, 
                                                      InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                      PropagationFlags.None,
                                                      AccessControlType.Allow));
            
            ds.SetOwner(RequiredAccount);

            return ds;
        }

        /// <summary>
        /// Each call asks the factory for the manager of the named store.
        /// </summary>
        private IReplicatedSubscriptionManager GetSubscriptionsManager(string storeName)
        {
            return SubscriptionsManagerFactory.GetSubscriptionsManager(storeName);
        }
    }
}
