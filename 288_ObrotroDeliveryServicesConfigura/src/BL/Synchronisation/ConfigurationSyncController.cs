namespace Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Factories;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
    using Obrotro.DeliveryServices.ConfigurationReplication.Exceptions;
    using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
    using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Security.Certificates;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// The Configuration Sync.
    /// </summary>
    public static class ConfigurationSyncController
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        /// <summary>
        /// The update server proxies.
        /// </summary>
        private static readonly IDictionary<string, ConfigurationReplicationProxyWrapper> UpdateServerProxies = new Dictionary<string, ConfigurationReplicationProxyWrapper>();

        /// <summary>
        /// The number of servers expected to return 'update complete'.
        /// </summary>
        private static int clusterUpdateMemberCount;

        /// <summary>
        /// A message detailing any errors that occured during background clustermember synchronisation
        /// </summary>
        private static string clusterMemberErrorMsg;

        /// <summary>
        /// The name of the microsoft windows process activation service. This need restarting but is on the COM business layer so no
        /// reference is available.
        /// </summary>
        private const string WindowsProcessActivationServiceName = "WAS";

        /// <summary>
        /// The update thread.
        /// </summary>
        private static Thread updateThread;

        /// <summary>
        /// The number steps that need completing in the current syncronisation.
        /// </summary>
        private static int progressStepsToComplete;

        /// <summary>
        /// The current synchronisation step. (counted from 1 as 0 = none started).
        /// </summary>
        private static int progressCurrentStep;

        /// <summary>
        /// Initializes static members of the <see cref="ConfigurationSyncController" /> class.
        /// </summary>
        static ConfigurationSyncController()
        {
            // Sets a default Status.
            CurrentUpdateStatus = UpdateStatus.Idle;

            // Gets the client settings from the application configuration file.
            var configurationReplicationClientSettingsConfigurationSection = new ConfigurationReplicationClientSettingsConfigurationParser();
            ClientSettings = configurationReplicationClientSettingsConfigurationSection.CreateConfigurationReplicationClientSettings();
            
            // State of the service being sync.
            ServiceState = new PersistServiceState();

            LocalHostname = ServerInfo.LocalServer.Hostname;
        }

        /// <summary>
        /// The default timeout for a proxy operation. Will use the local configuration if set, otherwise 20 minutes.
        /// </summary>
        private static TimeSpan proxyOperationTimeout = TimeSpan.FromMinutes(20);

        /// <summary>
        /// Gets the client settings for the WCF proxy.
        /// </summary>
        private static ConfigurationReplicationClientSettingsBase ClientSettings { get; set; }

        /// <summary>
        /// Gets the current update cluster status.
        /// </summary>
        public static UpdateStatus CurrentUpdateStatus { get; private set; }

        public static int CurrentUpdateProgress
        {
            get
            {
                if (progressStepsToComplete > 0)
                {
                    // Integer division truncates, so step 2 of 11 reports 18%, not 18.18 or 19.
                    return GetRoundedPercentage(progressCurrentStep, progressStepsToComplete);
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public static SynchronisationState State
        {
            get
            {
                // Add cluster member sync status' to the list, and calculate the total cluster sync status
                var memberStates = new List<ServerSynchronisationState>();
                var overallProgress = 0;
                var serverNames = ServiceState.GetServerNames();
                foreach (var serverName in serverNames)
                {
                    // Each member contributes 0 to 100, so the cluster total is out of 100 times
                    // the member count.
                    overallProgress += ServiceState.GetServerLastUpdateProgress(serverName);
                    
                    var lastNotificationTime = ServiceState.GetLastNotificationTime(serverName);
                    var lastUpdateStatus = ServiceState.GetServerLastUpdateStatus(serverName);

                    // If a notification has been recieved, but hasnt been followed up with 'Complete' or 'Error' within the trigger time. 
                    if (lastNotificationTime != DateTime.MinValue && lastNotificationTime.Add(proxyOperationTimeout) < SystemTime.Now && CurrentUpdateStatus == UpdateStatus.InProgress)
                    {
                        // Abort the hanging WCF proxy operation
                        var proxyThread = UpdateServerProxies.FirstOrDefault(itm => itm.Value.ClientSettings.Endpoint.Uri.Host.Equals(serverName, StringComparison.OrdinalIgnoreCase)).Value;
                        if (proxyThread != null)
                        {
                            // proxyOperationTimeout.Minutes is the minutes component only, so a 1
                            // hour 5 minute timeout is logged as 5.
                            ConfigurationReplicationLogger.SyncNotfificationTimeout(serverName, proxyOperationTimeout.Minutes);
                            ServiceState.SetServerLastSyncError(serverName, string.Format(Properties.Resources.SynchronisationTimeout, serverName, proxyOperationTimeout));
                            ServiceState.SetServerLastUpdateStatus(serverName, UpdateStatus.Errored);
                            // Overwrites the local copy so the member state built below reports
                            // Error in this same call, not on the next poll.
                            lastUpdateStatus = UpdateStatus.Errored;

                            try
                            {
                                // The timeout is raised on the proxy only after the Error state is
                                // stored, so a failure while aborting is traced and the member
                                // still shows Error.
                                proxyThread.RaiseTimeoutExceeded();
                            }
                            catch (Exception ex)
                            {
                                Tracer.WriteError("ConfigurationSyncController::State: Aborting the WCF proxy due to timeout resulted in the error. {0}", ex);
                            }
                        }
                    }

                    memberStates.Add(
                        new ServerSynchronisationState(
                            serverName,
                            ServiceState.GetServerLastUpdateProgress(serverName),
                            lastUpdateStatus,
                            ServiceState.GetLastSyncSourceServer(),
                            ServiceState.GetServerLastSyncStartTime(serverName).ToLocalTime(),
                            ServiceState.GetServerLastSyncEndTime(serverName).ToLocalTime(),
                            ServiceState.GetServerLastSyncError(serverName),
                            lastNotificationTime.ToLocalTime()));
                }

                // Take the 'total' of each cluster member progress and compare it with the 'total' of what it could be (i.e. 100% for each cluster member)
                var overallClusterProgress = 0;
                // With no members, the percentage stays 0 and there is no division by zero.
                if (serverNames.Count > 0)
                {
                    // This trace runs before the percentage is computed, so the cluster percentage
                    // it logs is always 0.
                    Tracer.WriteVerbose("ConfigurationSyncController::State: Calculating overall cluster progress '{0}' server(s), total progress '{1}', cluster percentage '{2}', ", serverNames.Count, overallProgress, overallClusterProgress);
                    overallClusterProgress = GetRoundedPercentage(overallProgress, 100 * serverNames.Count);
                }
                
                return new SynchronisationState(
                    LocalHostname,
                    CurrentUpdateStatus,
                    CurrentUpdateProgress,
                    ServiceState.GetLastUpdateStatus(),
                    ServiceState.GetLastSyncSourceServer(),
                    ServiceState.GetLastSyncStartTime().ToLocalTime(),
                    ServiceState.GetLastSyncEndTime().ToLocalTime(),
                    ServiceState.GetLastSyncError(),
                    ServiceState.GetSynchronisationLevel(),
                    memberStates,
                    overallClusterProgress,
                    ServiceState.GetLastNotificationTime(LocalHostname).ToLocalTime());
            }
        }

        /// <summary>
        /// Gets the server name of this box
        /// </summary>
        public static string LocalHostname { get; private set; }

        /// <summary>
        /// Gets the persistance store of the sync service.
        /// </summary>
        private static IPersistServiceState ServiceState { get; set; }

        /// <summary>
        /// Gets the Synchroniser being used
        /// </summary>
        private static IConfigurationSync Synchroniser { get; set; }

        /// <summary>
        /// Gets the proxy the synchroniser will be using
        /// </summary>
        private static IConfigurationReplication PrimaryServerProxy { get; set; }

        /// <summary>
        /// An update may start only from Idle, Error or Notified; any in-progress or restarting
        /// status makes Update return Error without touching state.
        /// </summary>
        private static bool ConfigurationSafe
        {
            get
            {
                return CurrentUpdateStatus == UpdateStatus.Idle
                       || CurrentUpdateStatus == UpdateStatus.Errored
                       || CurrentUpdateStatus == UpdateStatus.Notified;
            }
        }

        /// <summary>
        /// Update a cluster member of this farms configuration.
        /// </summary>
        /// <param name="callingHost">
        /// The host that initiated the change.
        /// </param>
        /// <param name="clusterMemberHostname">
        /// The cluster member hostname who requested the change.
        /// </param>
        public static void UpdateServer(string callingHost, string clusterMemberHostname)
        {
           // Unlike UpdateAllServers, a stopped thread still left in updateThread blocks this
           // call; it is only cleared by OnUpdateCompleted or by ExecuteRemoveServersFromCluster.
           if (updateThread == null)
           {
                // Clearing the proxy map here drops any proxies from an earlier run without
                // closing them, so their completion handlers no longer find their entry in the
                // map.
                UpdateServerProxies.Clear();
                updateThread = new Thread(ExecuteUpdateServer);
                updateThread.Start(new object[] { callingHost, clusterMemberHostname });
           }
           else
           {
                Tracer.WriteError("UpdateServer: tried to call ExecuteUpdateServer while not idle");
           }
        }

        /// <summary>
        /// Executes the 'remove servers from cluser' function (is asynchronous).
        /// </summary>
        private static void ExecuteRemoveServersFromCluster()
        {
            Tracer.WriteVerbose("ConfigurationSyncController::ExecuteRemoveServerFromCluster");

            try
            {
                Synchroniser = new ConfigurationSync();
                
                // Reset the 'progress steps' for the remove process.
                ProgressStepsReset(2);

                // Start from where the updates left off.
                ProgressStepComplete(1, UpdateStatus.RemoveFromCluster);

                // Remove members from SP state database.
                Synchroniser.RemoveServersFromCluster();
                
                ProgressStepComplete(2, UpdateStatus.Complete);
                
                // On success and on error the finally block resets the status to Idle and clears
                // the thread, so another run can start.
                CurrentUpdateStatus = UpdateStatus.Idle;
            }
            catch (Exception ex)
            {
                Tracer.WriteVerbose("ConfigurationSyncController::ExecuteRemoveServerFromCluster errored {0}", ex);
                ProgressStepComplete(2, UpdateStatus.Errored);
                CurrentUpdateStatus = UpdateStatus.Errored;
                ServiceState.SetLastSyncError(ex.Message);
                ServiceState.SetLastUpdateStatus(CurrentUpdateStatus);
                // The exception is rethrown on a background thread with no handler here, which
                // ends the thread unhandled after the finally block runs.
                throw;
            }
            finally
            {
                ServiceState.SetLastSyncEndTime(SystemTime.Now);
                CurrentUpdateStatus = UpdateStatus.Idle;
                updateThread = null;
            }

            Tracer.WriteVerbose("ConfigurationSyncController::ExecuteRemoveServerFromCluster: Complete");
        }

        /// <summary>
        /// Removes a server from the farm (is asynchronous).
        /// </summary>
        public static void RemoveServersFromCluster()
        {
            Tracer.WriteVerbose("ConfigurationSyncController::RemoveServerFromCluster");

            if (updateThread == null)
            {
                UpdateServerProxies.Clear();
                updateThread = new Thread(ExecuteRemoveServersFromCluster);
                updateThread.Start();
            }       
            else
            {
                Tracer.WriteError("ResetServerConfiguration: tried to call RemoveServerFromCluster while not idle");
            }
        }
        
        /// <summary>
        /// Update a cluster of this farms configuration.
        /// </summary>
        /// <param name="callingHost">
        /// The host that initiated the change.
        /// </param>
        public static void UpdateAllServers(string callingHost)
        {
            // A stopped thread is treated as idle as well, so a run whose completion callback
            // never cleared updateThread does not block later cluster updates.
            if (updateThread == null || updateThread.ThreadState == ThreadState.Stopped)
            {
                // Set before the thread starts so the State getter reports InProgress at once and
                // the timeout check in it applies from the first poll.
                CurrentUpdateStatus = UpdateStatus.InProgress;

                UpdateServerProxies.Clear();
                updateThread = new Thread(ExecuteUpdateAllServers);
                updateThread.Start(new object[] { callingHost });
            }
            else
            {
                Tracer.WriteError("UpdateAllServers: tried to call ExecuteUpdateAllServers while not idle");
            }
        }

        /// <summary>
        /// Updates this host
        /// </summary>
        /// <param name="synchronisationLevel">
        /// The synchronisation level to assign to.
        /// </param>
        /// <param name="proxyEndpoint">
        /// The proxy endpoint we are going to sync to
        /// </param>
        /// <returns>
        /// The Update has reported success or failure.
        /// </returns>
        public static UpdateStatus UpdateHostConfiguration(Guid synchronisationLevel, string proxyEndpoint)
        {
            Tracer.WriteVerbose("ConfigurationSyncController::UpdateHostConfiguration: requested. UpdateStatus = {0}. Endpoint = {1}", CurrentUpdateStatus, proxyEndpoint);
            
            if (string.IsNullOrEmpty(proxyEndpoint))
            {
                var exception = new ArgumentNullException("proxyEndpoint", Properties.Resources.ServerConfiguration_ConfigurationUpdatedNullSynchroniser);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: Exception with UpdateHostConfiguration method. {0}", exception);
                throw exception;
            }

            // A new proxy is built on each call, and Update always closes it in its finally block.
            return UpdateHostConfiguration(synchronisationLevel, new ConfigurationSync(), GetConfigurationClientProxy(proxyEndpoint), new PersistServiceState());
        }

        /// <summary>
        /// Updates this host
        /// </summary>
        /// <param name="synchronisationLevel">
        /// The synchronisation level to assign to.
        /// </param>
        /// <param name="sync"> 
        /// A configuration sync helper object.
        /// </param>
        /// <param name="proxy"> 
        /// A configuration sync helper object.
        /// </param>
        /// <param name="store"> 
        /// A configuration sync helper object.
        /// </param>
        /// <returns>
        /// The Update has reported success or failure.
        /// </returns>
        public static UpdateStatus UpdateHostConfiguration(Guid synchronisationLevel, IConfigurationSync sync, IConfigurationReplication proxy, IPersistServiceState store)
        {            
            // The argument names are traced before the null checks, so a null sync, proxy or store
            // throws NullReferenceException here when verbose tracing is on, not the
            // ArgumentNullException below.
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ConfigurationSyncController::UpdateHostConfiguration: requested with {0}, {1} and {2}.",
                    sync.GetType().Name,
                    proxy.GetType().Name,
                    store.GetType().Name);
            }

            if (sync == null)
            {
                var exception = new ArgumentNullException("sync", Properties.Resources.ServerConfiguration_ConfigurationSyncNullIConfigurationSync);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: An exception occurred. {0}", exception);
                throw exception;
            }

            if (proxy == null)
            {
                var exception = new ArgumentNullException("proxy", Properties.Resources.ServerConfiguration_ConfigurationSyncNullIConfigurationProxy);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: An exception occurred. {0}", exception);
                throw exception;
            }

            if (store == null)
            {
                var exception = new ArgumentNullException("store", Properties.Resources.ServerConfiguration_ConfigurationSyncNullIConfigurationStore);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: An exception occurred. {0}", exception);
                throw exception;
            }

            // These replace the static collaborators for every later caller, including the State
            // getter, which reads from the replaced store.
            PrimaryServerProxy = proxy;
            Synchroniser = sync;
            ServiceState = store;

            // The source server name is read from the remote service before Update runs; at that
            // point PrimaryServerProxy is already set, so progress notifications reach the source.
            return Update(synchronisationLevel, proxy.GetServiceState().ServerName);
        }

        /// <summary>
        /// Start the process of updating a server configuration within the farm.
        /// </summary>
        /// <param name="parameters"> The params of the synchronisation
        /// 0) host
        /// 1) clusterMemberHostname</param>
        private static void ExecuteUpdateServer(object parameters)
        {
            var args = (object[])parameters;
            var host = (string)args[0];
            var clusterMemberHostname = (string)args[1];

            var synchronisationLevel = ServiceState.GetSynchronisationLevel();
            if (synchronisationLevel == Guid.Empty)
            {
                synchronisationLevel = Guid.NewGuid();
                ServiceState.SetSynchronisationLevel(synchronisationLevel);
            }

            ConfigurationReplicationTracer.Tracer.WriteVerbose("ConfigurationSyncController::ExecuteUpdateServer {0} <- {1}", host, clusterMemberHostname);

            ServiceState.SetLastSyncSourceServer(clusterMemberHostname);
            var updateToServer = string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", host);
            var proxy = (ConfigurationReplicationProxyWrapper)GetConfigurationClientProxy(updateToServer);
            proxy.ExecuteConfigurationUpdateCompleted += OnUpdateCompleted;
            UpdateServerProxies[updateToServer] = proxy;
            proxy.ExecuteConfigurationUpdate(synchronisationLevel, string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", clusterMemberHostname));
        }

        private static void OnUpdateCompleted(object sender, UpdateEventArgs args)
        {
            var proxy = (ConfigurationReplicationProxyWrapper)sender;
            var memberName = proxy.ClientSettings.Endpoint.Uri.OriginalString;

            ConfigurationReplicationTracer.Tracer.WriteInformation("StartUpdateServer.OnUpdateCompleted {0} {1} {2} '{3}'", memberName, args.ResultStatus, args.ServerEndPoint, args.ErrorMessage);

            // The key is the full original URL, which matches the key used in ExecuteUpdateServer
            // only if the proxy keeps that string unchanged.
            UpdateServerProxies.Remove(memberName);
            
            proxy.Close();

            if (UpdateServerProxies.Count == 0)
            {
                // The join waits for the start thread, which ends right after sending the request.
                updateThread.Join();
                updateThread = null;
            }
        }

        /// <summary>
        /// Executes the 'update all servers'.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// 0) callingHost.
        /// </param>
        private static void ExecuteUpdateAllServers(object parameters)
        {
            var args = (object[])parameters;
            var callingHost = (string)args[0];
            
            var synchronisationLevel = ServiceState.GetSynchronisationLevel();

            if (synchronisationLevel == Guid.Empty)
            {
                synchronisationLevel = Guid.NewGuid();
                ServiceState.SetSynchronisationLevel(synchronisationLevel);
            }

            ServiceState.SetLastSyncSourceServer(callingHost);
            ServiceState.SetLastSyncStartTime(SystemTime.Now);
            ServiceState.SetLastSyncError(string.Empty);
            ServiceState.SetLastUpdateStatus(CurrentUpdateStatus);

            clusterMemberErrorMsg = string.Empty;

            ConfigurationReplicationTracer.Tracer.WriteVerbose("ConfigurationSyncController::ExecuteUpdateAllServers {0}", callingHost);

            IConfigurationReaderBL configurationReaderBL = new ConfigurationReaderBL();

            // Get the list of cluster members to update, that are not the host that sent the command (it is already updated)
            var clusterMembers = configurationReaderBL
                .GetClusterMemberNames()
                .Where(name => !name.Equals(callingHost, StringComparison.OrdinalIgnoreCase))
                .ToList();

            // If there are no cluster members, report as complete.
            clusterUpdateMemberCount = clusterMembers.Count;
            // The member count is set first, so a run with no other members completes at once with
            // Complete.
            if (!clusterMembers.Any())
            {
                UpdateThreadComplete(UpdateStatus.Complete);
                return;
            }
            
            // Reset the members current progress before we begin processing
            foreach (var memberName in clusterMembers)
            {
                ServiceState.SetServerLastSyncSourceServer(memberName, callingHost);
                ServiceState.SetServerLastSyncStartTime(memberName, SystemTime.Now);
                ServiceState.SetServerLastSyncError(memberName, string.Empty);
                ServiceState.SetServerLastUpdateStatus(memberName, CurrentUpdateStatus);
                ServiceState.SetServerLastUpdateProgress(memberName, 0);
                // The notification time is stamped at the start so the State getter's timeout
                // clock runs from dispatch even if the member never reports.
                ServiceState.SetLastNotificationTime(memberName, SystemTime.Now);
            }

            foreach (var memberName in clusterMembers)
            {
                var updateToServer = string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", memberName);
                var proxy = (ConfigurationReplicationProxyWrapper)GetConfigurationClientProxy(updateToServer);

                ConfigurationReplicationTracer.Tracer.WriteVerbose("ConfigurationSyncController::ExecuteUpdateAllServers, Adding server {0} <- {1}", memberName, callingHost);

                proxy.ExecuteConfigurationUpdateCompleted += OnServerUpdateCompleted;
                UpdateServerProxies[updateToServer] = proxy;
                // Each member pulls from the calling host, not from this server.
                proxy.ExecuteConfigurationUpdate(synchronisationLevel, string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", callingHost));
            }
        }

        /// <summary>
        /// The on server Update Complete.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The args.</param>
        private static void OnServerUpdateCompleted(object sender, UpdateEventArgs args)
        {
            var proxy = (ConfigurationReplicationProxyWrapper)sender;
            // Decremented on every callback, including error ones, so it reaches zero only once
            // every member has answered.
            clusterUpdateMemberCount--;
            
            // To find which endpoint completed by the object use the object 'full name' (url)
            var memberName = proxy.ClientSettings.Endpoint.Uri.OriginalString;

            // To set progress stats. use the 'host' name
            var memberHost = proxy.ClientSettings.Endpoint.Uri.Host;

            ConfigurationReplicationTracer.Tracer.WriteInformation("StartUpdateAllServers.OnServerUpdateCompleted {0} {1} {2} '{3}'", memberName, args.ResultStatus, args.ServerEndPoint, args.ErrorMessage);            

            // Default to successful completion
            var clusterUpdateStatus = UpdateStatus.Complete;

            // If a cluster member returns error the error should bubble up to the host computer
            if (UpdateStatus.Errored == args.ResultStatus)
            {             
                ConfigurationReplicationLogger.AllServerUpdateFailure(new ServerUpdateConfigurationException(memberName, args.ErrorMessage));

                // set to the first occuring cluster member error.
                clusterMemberErrorMsg = args.ErrorMessage;
            }

            // The error message is kept across callbacks, so once any member fails the cluster
            // result stays Error even if later members succeed.
            if (clusterMemberErrorMsg != string.Empty)
            {
                clusterUpdateStatus = UpdateStatus.Errored;
            }

            // Set last sync progress details. Every time one completes update details so user/error report has an accurate status.
            ServiceState.SetServerLastSyncError(memberHost, args.ErrorMessage);
            ServiceState.SetServerLastSyncEndTime(memberHost, SystemTime.Now);
            ServiceState.SetServerLastUpdateStatus(memberHost, args.ResultStatus);
            
            UpdateServerProxies.Remove(memberName);
            
            proxy.Close();

            // Checking both conditions here are for extra safety to ensure we only reset the thread once.
            if (UpdateServerProxies.Count == 0 && clusterUpdateMemberCount == 0)
            {
                UpdateThreadComplete(clusterUpdateStatus);
            }
        }

        private static void UpdateThreadComplete(UpdateStatus clusterStatus)
        {
            // When there are no members, this runs on the update thread itself, and joining there
            // would deadlock, so the thread reference is left in place.
            if (Thread.CurrentThread != updateThread)
            {
                updateThread.Join();
                updateThread = null;
            }
            // Empty unless a member failed, which clears the error cleared at the start of the
            // run.
            ServiceState.SetLastSyncError(clusterMemberErrorMsg); // will clear error if no update has errored, as original value is set at start of sync
            ServiceState.SetLastSyncEndTime(SystemTime.Now);
            ServiceState.SetLastUpdateStatus(clusterStatus);
            CurrentUpdateStatus = UpdateStatus.Idle;
        }
       
        /// <summary>
        /// The update.
        /// </summary>
        /// <param name="primarySynchronisationLevel">
        /// The primary synchronisation level to assign to.
        /// </param>
        /// <param name="sourceServer">
        /// The source Server.
        /// </param>
        /// <returns>
        /// The Update has reported success or failure.
        /// </returns>
        private static UpdateStatus Update(Guid primarySynchronisationLevel, string sourceServer)
        {
            // Reset the progress bar.
            ProgressStepsReset(11);
            if (ConfigurationSafe)
            {
                try
                {
                    // Update the current state of show it has actually been started (this was taken away from the notification stage)
                    ProgressStepComplete(1, UpdateStatus.InProgress);

                    ServiceState.SetLastSyncStartTime(SystemTime.Now);
                    ServiceState.SetLastSyncSourceServer(sourceServer);

                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Update configuration process started.");

                    // Get lastest configuration details
                    ProgressStepComplete(2, UpdateStatus.FrameworkProperties);
                    // The framework properties are kept for SynchroniseReplicatedFolders, so the
                    // folder list comes from the same snapshot that was just applied.
                    var frameworkLevelProperties = PrimaryServerProxy.GetFrameworkLevelProperies();
                    Synchroniser.SynchroniseFrameworkProperties(frameworkLevelProperties);

                    // Get lastest tenants
                    ProgressStepComplete(3, UpdateStatus.FrameworkTenants);

                    var frameworkTenants = PrimaryServerProxy.GetFrameworkTenants();
                    Synchroniser.SynchroniseTenants(frameworkTenants);

                    // Copy the replicated folder files; adhoc folders or folders remaining without features.
                    ProgressStepComplete(4, UpdateStatus.AdhocFolderFiles);
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Ad-hoc folder files.");
                    SynchroniseReplicatedFolders(frameworkLevelProperties);

                    // Get latest feature list
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Features.");
                    ProgressStepComplete(5, UpdateStatus.Features);
                    var remotefeatureClassesInfo = PrimaryServerProxy.GetInstalledFeatureClasses();
                    Synchroniser.SynchroniseFeatures(remotefeatureClassesInfo);

                    var modifiedServicePlugins = new List<FeatureInstanceInfo>();

                    // Get lastest instance details and reconfigure
                    if (remotefeatureClassesInfo.Count > 0)
                    {
                        Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Instances.");
                        ProgressStepComplete(6, UpdateStatus.FeatureInstances);

                        var remoteInstanceInfos = PrimaryServerProxy.GetInstantiatedFeatureClasses();
                        Synchroniser.SynchroniseInstances(remoteInstanceInfos);

                        // offload instance settings from the WCF federator as the number of instances will grow with the number of TENANTS!.
                        Synchroniser.SynchroniseGroups(remotefeatureClassesInfo);

                        // Get files relating to instances, registry entries, assemblies, generic files
                        ProgressStepComplete(7, UpdateStatus.InstanceFiles);
                        SynchroniseInstanceFiles(remoteInstanceInfos);

                        if (remoteInstanceInfos.Count > 0)
                        {
                            // Download files that specify the configuration of this instance.
                            ProgressStepComplete(8, UpdateStatus.Configuration);
                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise configuration files.");
                            // Only top-level instances whose Data names a ConfigLocation get a
                            // config file download; child instances are skipped.
                            var rootInstances = remoteInstanceInfos.FindAll(inst => inst.ParentInstance == Guid.Empty && inst.Data != null && inst.Data.ContainsKey("ConfigLocation"));
                            foreach (var rootInstance in rootInstances)
                            {
                                // This comparian of the hash codes bypasses .NET SaveChanges raising events; 
                                // irrespective of the file being changed.
                                // Add to this check that the configuration file exists - if not retrieve it regardless of hash
                                if (Synchroniser.GetLocalConfigurationFileHash(rootInstance.Id) != rootInstance.ConfigurationFileHashCode || (rootInstance.Data.ContainsKey("ConfigLocation") && !System.IO.File.Exists(rootInstance.Data["ConfigLocation"])))
                                {
                                    var remoteConfig = PrimaryServerProxy.GetFeatureConfigurationFile(rootInstance.Id);
                                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Config follows\n {0}", remoteConfig);
                                    Synchroniser.SynchroniseConfigurationFiles(rootInstance.Id, remoteConfig);

                                    if (rootInstance.IsService)
                                    {
                                        // Only root instances that are services and whose config
                                        // changed are restarted later; unchanged services keep
                                        // running.
                                        modifiedServicePlugins.Add(rootInstance);
                                    }
                                }
                            }
                        }
                    }

                    // Get certificates and private keys and hold in the certificate store
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Certificates.");
                    ProgressStepComplete(9, UpdateStatus.Certificates);
                    ICertificateStore certificateStore = new CertificateStoreBase();
                    // Only thumbprints go to the source, which returns just the certificates
                    // missing locally, so existing certificates are never sent back over the wire.
                    var localStoreThumbprints = certificateStore.Certificates.Select(cert => cert.Thumbprint).ToList();
                    var missingCertInfoList = PrimaryServerProxy.GetMissingStoreCertificates(localStoreThumbprints);
                    Synchroniser.SynchroniseCertificates(missingCertInfoList);

                    // Tell the cache the cluster configuration might have changed
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Notify the cluster cache to get updates.");

                    // Not perfect here as it will update all caches including this one as well, alternative would be
                    // sync farm cache but the problem is the timestamp updates on the file and then it would need re-syncing to this member.
                    ConfigurationReaderBL.PurgeClusterMemberCache();
                    
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Restarting modified services.");

                    // Restart any services
                    ProgressStepComplete(10, UpdateStatus.RestartServices);
                    // Services are restarted only after all files and certificates are in place.
                    // An error before this point leaves the services running on the old
                    // configuration.
                    RestartServices(modifiedServicePlugins);

                    Synchroniser.StartApplicationPools();

                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Update configuration process complete.");

                    // Update the last sync settings.
                    ServiceState.SetLastSyncError(string.Empty);
                    ServiceState.SetLastUpdateStatus(UpdateStatus.Complete);
                    // The new synchronisation level is stored only on full success, so a failed
                    // run keeps the old level.
                    ServiceState.SetSynchronisationLevel(primarySynchronisationLevel);
                    ProgressStepComplete(11, UpdateStatus.Complete);
                    CurrentUpdateStatus = UpdateStatus.Idle;
                    return UpdateStatus.Complete;
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("ConfigurationSyncController::Update: An exception occurred. {0}", ex);

                    // Update the last sync settings.
                    ProgressStepComplete(11, UpdateStatus.Errored);
                    CurrentUpdateStatus = UpdateStatus.Errored;
                    ServiceState.SetLastSyncError(ex.Message);
                    ServiceState.SetLastUpdateStatus(CurrentUpdateStatus);
                    
                    // No rollback - forward thinking - release this member; manually update the configuration and reenter the farm via add server to farm.
                    throw;
                }
                finally
                {
                    // Always clear the remote proxy
                    if (PrimaryServerProxy is ConfigurationReplicationProxyWrapper)
                    {
                        ((ConfigurationReplicationProxyWrapper)PrimaryServerProxy).Close();    
                    }

                    PrimaryServerProxy = null;
                    ServiceState.SetLastSyncEndTime(SystemTime.Now);
                    // Runs on success and failure alike, so CurrentUpdateStatus is always Idle
                    // after an update, even when the exception path set it to Error.
                    CurrentUpdateStatus = UpdateStatus.Idle;
                }
            }
            
            // The state of the server wasn't safe to start an update so return an error.
            return UpdateStatus.Errored;       
        }       

        /// <summary>
        /// Gets a client proxy for the IConfigurationReplication interface.
        /// </summary>
        /// <param name="endPointUrl"> The end point url. </param>
        /// <returns>
        /// A Client Proxy.
        /// </returns>
        private static IConfigurationReplication GetConfigurationClientProxy(string endPointUrl)
        {
            // Xml config takes precendence to the default proxy operation timeout.
            proxyOperationTimeout = ClientSettings.Endpoint.SendTimeout;
            return GetConfigurationClientProxy(endPointUrl, ClientSettings.Endpoint.WsSecurityEnabled, ClientSettings.Endpoint.SendTimeout);
        }

        /// <summary>
        /// Gets a client proxy for the IConfigurationReplication interface.
        /// </summary>
        /// <param name="endPointUrl"> The end point url. </param>
        /// <param name="wsSecurityEnabled"> Enable web services security. </param>
        /// <param name="timeout"> Sets the 'send timeout' </param>
        /// <returns>
        /// A Client Proxy.
        /// </returns>
        private static IConfigurationReplication GetConfigurationClientProxy(string endPointUrl, bool wsSecurityEnabled, TimeSpan timeout)
        {
            Tracer.WriteVerbose("ConfigurationSyncController::GetConfigurationClientProxy: Initialising new ConfigurationProxy: Url={0} WsSecurity={1} SendTimeout={2}", endPointUrl, wsSecurityEnabled, timeout);
            var settings = new ConfigurationReplicationClientSettingsConfigurationSection
            {
                ClientEndpoint =
                    new ClientEndpointElement
                    {
                        Uri = new Uri(endPointUrl),
                        WsSecurityEnabled = wsSecurityEnabled,
                        SendTimeout = timeout
                    }
            };

            IConfigurationReplication proxy = new ConfigurationReplicationProxyWrapper(settings.ConfigurationReplicationClientSettings);
            return proxy;
        }

        /// <summary>
        /// The progress steps reset.
        /// </summary>
        /// <param name="numberOfSteps">The number of steps.</param>
        private static void ProgressStepsReset(int numberOfSteps)
        {
            // Reset the 'steps to complete' for the remove process.
            progressStepsToComplete = numberOfSteps;
            progressCurrentStep = 0;
        }

        /// <summary>
        /// Callers must pass sumTotal greater than zero, because zero throws DivideByZeroException.
        /// The product currentTotal * 100 must also fit in an int.
        /// </summary>
        private static int GetRoundedPercentage(int currentTotal, int sumTotal)
        {
            return (currentTotal * 100) / (sumTotal);
        }

        /// <summary>
        /// Sets the progress to the step number provided.
        /// </summary>
        /// <param name="stepNumber">The step number.</param>
        /// <param name="newStatus">The new status.</param>
        /// <exception cref="System.ArgumentException">
        /// Exception when the stepNumber isnt within the number of steps or is less than progressCurrentstep (no going backwards)
        /// </exception>
        private static void ProgressStepComplete(int stepNumber, UpdateStatus newStatus)
        {
            // Step numbers must be greater than the current step and no more than the total; a
            // repeat or backward step throws, which inside Update leads to the error path.
            if (stepNumber <= progressCurrentStep || stepNumber > progressStepsToComplete)
            {
                var exception = new ArgumentException(Properties.Resources.ConfigurationSyncController_InvalidProgressStep, "stepNumber");
                Tracer.WriteError("ConfigurationSyncController::ProgressStepComplete: An exception occurred. {0}", exception);
                throw exception;
            }

            Tracer.WriteVerbose("ConfigurationSyncController::ProgressStepComplete: Step {0} - {1} complete, starting step {2} - {3}", progressCurrentStep, CurrentUpdateStatus, stepNumber, newStatus);
            CurrentUpdateStatus = newStatus;
            progressCurrentStep = stepNumber; //new steps current step

            Tracer.WriteVerbose("ConfigurationSyncController::ProgressStepComplete: Notfiy remote server of current update progress of '{0}%'", CurrentUpdateProgress);

            if (PrimaryServerProxy != null)
            {
                // Each step is sent to the source server as it completes. Without a proxy, as in
                // the remove process, progress is only held locally.
                PrimaryServerProxy.RemoteServerSyncNotify(newStatus, CurrentUpdateProgress);
            }
        }

        /// <summary>
        /// Updates the instance files on disk.
        /// </summary>
        /// <param name="instances">
        /// The instances.
        /// </param>
        private static void SynchroniseInstanceFiles(IEnumerable<FeatureInstanceInfo> instances)
        {
            foreach (var instanceInfo in instances)
            {
                var updateFilesCheckList = new ReplicationFileInfos();
                var deleteFilesCheckList = new ReplicationFileInfos();

                var updateInstance = Synchroniser.DetermineInstanceFilesToSynchronise(instanceInfo, updateFilesCheckList, deleteFilesCheckList);

                foreach (var file in updateFilesCheckList)
                {
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Requesting update file {0} for instance {1}.", file.Filename, instanceInfo.Id);
                    var remoteFile = PrimaryServerProxy.GetInstanceFile(instanceInfo.Id, file.Filename);
                    // A null FileData means the source could not supply the file; it is skipped
                    // with a warning and the run goes on.
                    if (remoteFile.FileData != null)
                    {
                        Synchroniser.SynchroniseUpdatedInstanceFile(updateInstance, remoteFile, instanceInfo.ClassType);
                    }
                    else
                    {
                        Tracer.WriteWarning("ConfigurationSyncController::Update: Remote server did not have or could not download the file '{0}'", file.Filename);
                    }
                }

                // Deletes run after the updated files are written for each instance.
                Synchroniser.SynchroniseDeletedInstanceFiles(updateInstance, deleteFilesCheckList, instanceInfo.ClassType);
            }
        }

        /// <summary>
        /// Updates the 'ad-hoc' folders on disk.
        /// </summary>
        /// <param name="properties">
        /// The properties.
        /// </param>
        private static void SynchroniseReplicatedFolders(FrameworkLevelProperties properties)
        {
            foreach (var folder in properties.ReplicationFolders)
            {
                var updateFilesCheckList = new ReplicationFileInfos();
                var deleteFilesCheckList = new ReplicationFileInfos();

                Synchroniser.DetermineAdhocDirectoryFilesToSynchronise(folder.Name, folder.ReplicationFiles, updateFilesCheckList, deleteFilesCheckList);

                // Deletes run before downloads in each folder, the reverse of the order in
                // SynchroniseInstanceFiles.
                Synchroniser.SynchroniseDeletedReplicatedFolderFiles(deleteFilesCheckList);

                foreach (var file in updateFilesCheckList)
                {
                    var remoteFile = PrimaryServerProxy.GetReplicationFile(file.Filename);
                    if (remoteFile.FileData != null)
                    {
                        Synchroniser.SynchroniseReplicatedFolderFile(remoteFile);
                    }
                    else
                    {
                        Tracer.WriteWarning("ConfigurationSyncController::Update: Remote server did not have or could not download the ad-hoc folder file '{0}'", file.Filename);
                    }
                }
            }
        }

        /// <summary>
        /// Restarts a services using a platform appropriate approach.
        /// If any problems were encountered when stopping the first service, subsequent services will not be restarted.
        /// The service WAS will always be restarted.
        /// </summary>
        /// <param name="modifiedServices">
        /// The modified services.
        /// </param>
        private static void RestartServices(IEnumerable<FeatureInstanceInfo> modifiedServices)
        {
            var serviceNames = modifiedServices.Select(fii => fii.ServiceName).ToList();
            // A failure to stop one service is passed to the logger callback, not thrown, so the
            // sync can still finish.
            ServiceUtilities.RestartServices(serviceNames, msg => Tracer.WriteVerbose(msg), (service, exception) => ConfigurationReplicationLogger.ServiceControlStopFailure(exception, service));
            try
            {
                Tracer.WriteVerbose("ConfigurationSyncController::Update: Restarting {0} service.", WindowsProcessActivationServiceName);
                // WAS is always restarted, even when no service changed, and its failure is only
                // logged, so the update can still complete.
                ServiceUtilities.RestartService(WindowsProcessActivationServiceName, true);
            }
            catch (Exception exception)
            {
                ConfigurationReplicationLogger.ServiceControlStartFailure(exception, WindowsProcessActivationServiceName);
            }
        }

    }
}
