/*
 * Wraps an on-disk ESENT PersistentDictionary and keeps copies on other machines in step over a
 * WCF peer mesh, with the derived class deciding what is exchanged through RequestEntryInfo. The
 * constructor sets optional file ownership, opens the store, starts replication (now or after a
 * delay) and starts a thread-pool loop that flushes the store when it has changed. Replication
 * runs as start, then online synchronisation driven by a repeating timer, then restart when the
 * node faults or cannot be created or opened. LastUpdate and FirstSynchroniseStarted share one
 * reader/writer lock, and Stop or StopReplication tear these pieces down again.
 */
using System;
using System.IO;
using System.Net;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.PeerResolvers;
using System.ServiceModel.Security;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using LockingHelpers = Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Diagnostics;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Microsoft.Isam.Esent.Collections.Generic;
using Timer = System.Timers.Timer;
using WCF = Obrotro.DeliveryServices.Wcf.Configuration.Util;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary
{
    /// <summary>
    /// The class is its own duplex callback object (see CreateChannelFactory), so derived classes
    /// that implement the TChannel callback contract receive mesh messages on this instance; values
    /// must be structs so the store can persist them.
    /// </summary>
    public abstract class ReplicatedPersistentDictionary<TChannel, TKey, TValue> : IDisposable where TChannel : class, IClientChannel where TKey : IComparable<TKey> where TValue : struct
    {
        /// <summary>
        /// Per-entry byte allowance, multiplied by ChunkSize to size the largest accepted mesh
        /// message.
        /// </summary>
        private const int MaxBytesPerMessage = 4096;
        /// <summary>
        /// A new value for each instance, made in the constructor and exposed to derived classes.
        /// </summary>
        protected readonly Guid SynchronisationId;
        private readonly string DictionaryName;
        /// <summary>
        /// Unsignalled while the flush loop runs; setting it ends the loop at its next wait.
        /// </summary>
        private readonly ManualResetEvent periodicReset = new ManualResetEvent(false);
        /// <summary>
        /// Guards lastUpdate and firstSyncStarted together: readers block, writers give up after
        /// WriteLockTimeout.
        /// </summary>
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();
        private readonly TimeSpan WriteLockTimeout = 1.Seconds();
        private DateTime lastUpdate;
        private bool firstSyncStarted;
        protected readonly NTAccount RequiredOwner;
        private FileSystemWatcher DbWatcher;
        private Timer DelayedReplicationStartTimer;
        private Timer DelayedReplicationRestartTimer;
        private Timer SynchronisationTimer;
        private InstanceContext instanceContext;
        private DuplexChannelFactory<TChannel> channelFactory;
        protected readonly Tracer Tracer = PersistentDictionaryTracer.Tracer;

        protected abstract void RequestEntryInfo();

        /// <summary>
        /// Uses "Unnamed" as the name and no required security, so no ownership is enforced.
        /// </summary>
        protected ReplicatedPersistentDictionary(PersistentDictionarySettings dictionarySettings) : this(dictionarySettings,"Unnamed") {}
        /// <summary>
        /// Order matters: ownership watching starts before the store is opened, so files the store
        /// creates get the owner, and InitialiseReplication may start replication (and call
        /// RequestEntryInfo) before a derived constructor body has run, so overrides must not rely
        /// on state set there.
        /// </summary>
        protected ReplicatedPersistentDictionary(PersistentDictionarySettings dictionarySettings,string dictionaryName,DirectorySecurity requiredSecurity = null)
        {
            if (dictionarySettings == null)
            {
                throw new ArgumentNullException("dictionarySettings");
            }

            if (string.IsNullOrEmpty(dictionarySettings.Location))
            {
                throw new ArgumentOutOfRangeException("dictionarySettings");
            }


            // Null when no security is given or its owner is not an NTAccount, which turns all
            // later ownership work into no-ops.
            RequiredOwner = requiredSecurity == null ? null : (requiredSecurity.GetOwner(typeof (NTAccount)) as NTAccount);

            SynchronisationId = Guid.NewGuid();

            Tracer.WriteInformation("Creating replicated persistent dictionary: {0} with synchronisation id: {1}, owned by {2}",dictionaryName, SynchronisationId,RequiredOwner);

            Settings = dictionarySettings;

            // The directory is created with the given access rules only when security is supplied
            // and it does not yet exist.
            if (requiredSecurity != null && !Directory.Exists(dictionarySettings.Location))
            {
                Tracer.WriteInformation("Creating replicated persistent dictionary database at: {0}", Settings.Location);
                Directory.CreateDirectory(Settings.Location,requiredSecurity);
            }

            if (requiredSecurity != null)
            {
                EnsureNewFileOwnership();
            }
            Entries = new PersistentDictionary<TKey, TValue>(dictionarySettings.Location);
            DictionaryName = dictionaryName;
            if (requiredSecurity != null)
            {
                // Catches files that existed before the watcher started or were missed by it.
                EnsureDatabaseFileOwnership();
            }
            InitialiseReplication();
            StartPeriodicWriteToDisk();
        }

        /// <summary>
        /// Time of the last change the derived class reports; the flush loop compares it with
        /// LastWriteToDisk to decide whether a flush is due.
        /// </summary>
        public DateTime LastUpdate
        {
            get
            {
                using (var readLock = new LockingHelpers.ReadLocker(readerWriterLock))
                {
                    readLock.EnterReadLock();
                    return lastUpdate;
                }
            }
            protected set
            {
                using (var writeLock = new LockingHelpers.WriteLocker(readerWriterLock))
                {
                    // The setter waits at most one second for the write lock and throws
                    // TimeoutException rather than blocking the caller.
                    if (!writeLock.TryEnterWriteLock(WriteLockTimeout))
                    {
                        throw new TimeoutException();
                    }

                    Tracer.WriteVerbose("Setting last update time to: {0} for dictionary at: {1}",value,Settings.Location);
                    lastUpdate = value;
                }
            }
        }

        /// <summary>
        /// Once true, Synchronise refuses to run while the mesh is offline and StartReplication
        /// skips its own initial synchronise.
        /// </summary>
        public bool FirstSynchroniseStarted
        {
            get
            {
                using (var readLock = new LockingHelpers.ReadLocker(readerWriterLock))
                {
                    readLock.EnterReadLock();
                    return firstSyncStarted;
                }
            }
            protected set
            {
                using (var writeLock = new LockingHelpers.WriteLocker(readerWriterLock))
                {
                    if (!writeLock.TryEnterWriteLock(WriteLockTimeout))
                    {
                        throw new TimeoutException();
                    }

                    Tracer.WriteVerbose("Setting first synchronise called to: {0} for dictionary at: {1}",value, Settings.Location);
                    firstSyncStarted = value;
                }
            }
        }


        /// <summary>
        /// Only touched by the flush code; it is not under the reader/writer lock.
        /// </summary>
        private DateTime LastWriteToDisk { get; set; }

        /// <summary>
        /// A zero or negative FlushInterval disables the loop, leaving flushing to Stop.
        /// </summary>
        private void StartPeriodicWriteToDisk()
        {
            if (Settings.FlushInterval > TimeSpan.Zero)
            {

                // Setting both times to now means nothing is flushed until LastUpdate moves past
                // this moment.
                LastWriteToDisk = LastUpdate = SystemTime.Now;
                // Clears any earlier stop signal so the first wait times out instead of returning
                // at once.
                periodicReset.Reset();
                QueueWriteToDisk();
                Tracer.WriteInformation("The replicated dictionary at: {0} will flush to disk at interval: {1}",Settings.Location, Settings.FlushInterval);
            }
            else
            {
                Tracer.WriteWarning("Flush to disk has been disabled for replicated dictionary at: {0}", Settings.Location);
            }
        }

        /// <summary>
        /// Signals the event, which wakes the pending wait with timeout false and ends the loop.
        /// </summary>
        public void StopPeriodicWriteToDisk()
        {
            if (periodicReset != null)
            {
                periodicReset.Set();
            }
        }

        /// <summary>
        /// Registers one wait only (executeOnlyOnce true); PeriodicWriteToDisk re-registers after
        /// each timeout, so the loop continues until the event is set.
        /// </summary>
        private void QueueWriteToDisk()
        {
            ThreadPool.RegisterWaitForSingleObject(periodicReset,PeriodicWriteToDisk,null,Settings.FlushInterval,true);
        }

        /// <summary>
        /// Called on a thread-pool thread: timeout true means the interval passed without a stop
        /// signal, false means StopPeriodicWriteToDisk was called.
        /// </summary>
        private void PeriodicWriteToDisk(object state, bool timeout)
        {

            if (timeout)
            {
                // Flushes only if something changed since the last flush; for example, a change
                // after the last flush makes LastUpdate the later time and this tick flushes,
                // while an idle interval skips it.
                if (Entries != null && LastUpdate > LastWriteToDisk)
                {
                    Tracer.WriteInformation("The replicated dictionary at: {0} is being flushed to disk",Settings.Location);
                    Entries.Flush();
                    LastWriteToDisk = SystemTime.Now;
                }
                else
                {
                    Tracer.WriteVerbose("Nothing to write to disk for the replicated dictionary at: {0}",Settings.Location);
                }

                // Re-arms the wait whether or not a flush happened.
                QueueWriteToDisk();
            }
            else
            {
                Tracer.WriteInformation("Stopping writing periodically to disk for replicated dictionary at: {0} ",Settings.Location);
            }

        }

        /// <summary>
        /// Flushes and closes the store before stopping the loop and replication; Entries being
        /// null afterwards makes the flush loop skip its flush.
        /// </summary>
        public void Stop()
        {
            if (Entries != null)
            {
                Tracer.WriteInformation("The replicated dictionary at: {0} is being flushed to disk", Settings.Location);
                Entries.Flush();
                LastWriteToDisk = SystemTime.Now;
                Entries.Dispose();
                Entries = null;
            }

            StopPeriodicWriteToDisk();
            StopReplication();
        }

        protected PersistentDictionary<TKey, TValue> Entries { get; private set; }
        public PersistentDictionarySettings Settings { get; private set; }

        /// <summary>
        /// Does nothing if a node already exists, so repeated calls from timers or events are
        /// harmless.
        /// </summary>
        public void StartReplication()
        {
            if (MeshExists())
            {
                return;
            }

            // On failure CreateMeshNode has already scheduled a restart.
            if (!CreateMeshNode())
            {
                return;
            }

            RegisterForMeshEvents();
            // OpenMesh catches communication failures and schedules a restart itself; Synchronise
            // below then finds the mesh not ready and returns.
            OpenMesh();

            // After the first synchronise, later starts rely on the Online event to synchronise
            // and reschedule.
            if (FirstSynchroniseStarted)
            {
                return;
            }

            Synchronise();
            ScheduleSynchronisation();
        }

        /// <summary>
        /// Stops the timer first so no synchronise fires against a closing node, then closes the
        /// node before the factory that created it.
        /// </summary>
        public void StopReplication()
        {
            StopScheduledSynchronisation();
            CloseMesh();
            CloseChannelFactory();
        }

        /// <summary>
        /// Used after faults, so the node and factory are aborted rather than closed, and the
        /// reference is dropped even if Abort throws; replication then starts again via the normal
        /// start schedule, delayed or immediate.
        /// </summary>
        public void RestartReplication()
        {
            Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Restarting Replication...");

            if (DelayedReplicationStartTimer != null)
            {
                DelayedReplicationStartTimer.Close();
            }

            if (SynchronisationTimer != null)
            {
                // The synchronisation timer is only disabled here, not disposed, so
                // ScheduleSynchronisation can re-enable the same instance.
                SynchronisationTimer.Enabled = false;
            }


            if (MeshNode != null)
            {
                try
                {
                    MeshNode.Abort();
                    Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Replication node was aborted");
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("[ReplicatedPersistentDictionary] Error aborting the Replication node: {0}",ex);
                }

                MeshNode = null;
            }

            if (channelFactory != null)
            {
                try
                {
                    channelFactory.Abort();
                    Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Channel factory was aborted");
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("[ReplicatedPersistentDictionary] Error aborting channel factory: {0}", ex);
                }

                channelFactory = null;
            }


            ScheduleReplicationStart();
        }

        /// <summary>
        /// True only when a node exists and has finished opening.
        /// </summary>
        public bool IsMeshReady
        {
            get { return MeshExists() && MeshNode.State == CommunicationState.Opened; }
        }

        /// <summary>
        /// Creates the repeating timer once and re-enables it on later calls, so Online events do
        /// not stack extra timers.
        /// </summary>
        private void ScheduleSynchronisation()
        {


            if (!Settings.ReplicationSettings.IsPeriodicallySynchronising)
            {
                Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Not periodically synchronising.");
                return;
            }

            Tracer.WriteInformation(String.Format("[ReplicatedPersistentDictionary] Scheduling Synchronisation after: {0} minutes",Settings.ReplicationSettings.SynchronisationPeriod.TotalMinutes));

            if (SynchronisationTimer == null)
            {
                SynchronisationTimer = new Timer
                                           {
                                               AutoReset = true,
                                               Enabled = false,
                                               Interval = Settings.ReplicationSettings.SynchronisationPeriod.TotalMilliseconds
                                           };
                SynchronisationTimer.Elapsed += PeriodicSynchronisation;
            }
            SynchronisationTimer.Enabled = true;
            SynchronisationTimer.Start();
        }

        /// <summary>
        /// Disposes the timer and clears it; a later ScheduleSynchronisation builds a new one.
        /// </summary>
        private void StopScheduledSynchronisation()
        {
            if (SynchronisationTimer == null)
            {
                return;
            }

            Tracer.WriteVerbose("Stopping scheduled synchronisation for replicated dictionary: {0}",DictionaryName);

            SynchronisationTimer.Close();
            SynchronisationTimer = null;
        }

        private void PeriodicSynchronisation(object sender, System.Timers.ElapsedEventArgs e)
        {
            Synchronise();
        }

        /// <summary>
        /// The first synchronise may run while the mesh is offline so that a node can start alone;
        /// later ones need the mesh online. The flag is set before the request so concurrent
        /// callers see it.
        /// </summary>
        public void Synchronise()
        {
            if (!IsMeshReady)
            {
                Tracer.WriteVerbose("[Synchronise] Mesh node is not ready");
                return;
            }

            if (!IsMeshOnline() && FirstSynchroniseStarted)
            {
                Tracer.WriteVerbose("[Synchronise] Not online, unable to synchronise");
                return;
            }

            Tracer.WriteVerbose("Starting Synchronisation. Making initial entry info request...");

            FirstSynchroniseStarted = true;

            RequestEntryInfo();
        }

        /// <summary>
        /// Only creation events are handled; the watcher subscribes to Created alone.
        /// </summary>
        private void OnDbFileCreated(object source, FileSystemEventArgs e)
        {
            if(e.ChangeType != WatcherChangeTypes.Created)
            {
                return;
            }

            EnsureOwnership(e.FullPath);
        }

        /// <summary>
        /// Watches only the top level of the store directory, as FileSystemWatcher does not include
        /// subdirectories by default.
        /// </summary>
        private void EnsureNewFileOwnership()
        {
            DbWatcher = new FileSystemWatcher(Settings.Location, "*.*");
            DbWatcher.Created += OnDbFileCreated;
            DbWatcher.EnableRaisingEvents = true;

            Tracer.WriteInformation("[ReplicatedPersistentDictionary] Watching directory: {0} for file creation events",DbWatcher.Path);
        }

        /// <summary>
        /// Sets the owner of a directory or file to RequiredOwner when it differs, and logs paths
        /// that no longer exist.
        /// </summary>
        private void EnsureOwnership(string path)
        {
            if (RequiredOwner == null)
            {
                return;
            }

            if (Directory.Exists(path))
            {
                var di = new DirectoryInfo(path);

                var ds = di.GetAccessControl(AccessControlSections.Owner);

                if (RequiredOwner != (ds.GetOwner(typeof (NTAccount))))
                {
                    Tracer.WriteInformation("[ReplicatedPersistentDictionary] Setting owner of directory: {0} to be {1}",path,RequiredOwner);
                    ds.SetOwner(RequiredOwner);
                    di.SetAccessControl(ds);
                }
            }
            else if (File.Exists(path))
            {
                var fi = new FileInfo(path);
                if (fi.Exists)
                {
                    try{
                        var fs = fi.GetAccessControl(AccessControlSections.Owner);

                        if (RequiredOwner != (fs.GetOwner(typeof (NTAccount))))
                        {
                            Tracer.WriteInformation("[ReplicatedPersistentDictionary] Setting owner of file: {0} to be {1}", path, RequiredOwner);
                            fs.SetOwner(RequiredOwner);
                            // Refreshes and rechecks because the file can be deleted between
                            // reading and writing its access rules; a FileNotFoundException from
                            // that race is logged as a warning.
                            fi.Refresh();
                            if (fi.Exists)
                            {
                                fi.SetAccessControl(fs);
                            }
                        }
                    }
                    catch(FileNotFoundException e)
                    {
                        Tracer.WriteWarning("[SubscriptionStoreServiceService] Path removed during ACL operation resulting in a safe to ignore exception: {0} cannot have its ownership updated. {1}", path, e);
                    }
                }
            }
            else if (Tracer.TraceInfo)
            {
                Tracer.WriteInformation("[SubscriptionStoreServiceService] Non-existant path: {0} cannot have its ownership updated.", path);
            }
        }
           
        /// <summary>
        /// Walks every file under the store, subdirectories included, unlike the watcher.
        /// </summary>
        private void EnsureDatabaseFileOwnership()
        {
            if(RequiredOwner == null)
            {
                return;
            }

            foreach (string fileObject in Directory.GetFiles(Settings.Location, "*.*" ,SearchOption.AllDirectories))
            {
                EnsureOwnership(fileObject);
            }
        }

        #region Security

        protected bool MeshExists()
        {
            return MeshNode != null;
        }

        /// <summary>
        /// With security off this allows everything; with security on and no authorizer it logs and
        /// throws SecurityAccessDeniedException, otherwise the authorizer decides.
        /// </summary>
        protected void Demand()
        {
            if(!ApplyReplicationSecurity)
            {
                return;
            }

            if (ReplicationRole == null)
            {
                PersistentDictionaryLogger.NoReplicationAuthorizer();
                throw new SecurityAccessDeniedException();
            }

            ReplicationRole.Demand();
        }

        #endregion

        #region timer events

        /// <summary>
        /// Runs once (AutoReset false), starts replication and then releases its timer.
        /// </summary>
        private void DelayedReplicationStart(object sender, System.Timers.ElapsedEventArgs e)
        {
            StartReplication();
            DelayedReplicationStartTimer.Close();
            DelayedReplicationStartTimer = null;
        }

        /// <summary>
        /// Runs once, restarts replication and then releases its timer.
        /// </summary>
        private void DelayedReplicationRestart(object sender,System.Timers.ElapsedEventArgs e)
        {
            RestartReplication();
            DelayedReplicationRestartTimer.Close();
            DelayedReplicationRestartTimer = null;
        }

        #endregion

        #region Mesh

        /// <summary>
        /// Number of entries per message, also used to size the binding's message limits.
        /// </summary>
        protected int ChunkSize { get; set; }

        protected TChannel MeshNode { get; set; }

        private Authorizer ReplicationRole { get; set; }
        private bool ApplyReplicationSecurity { get; set; }

        /// <summary>
        /// Does nothing when replication is off or unconfigured; both security cases schedule the
        /// start, and the unsecured case also logs that security is disabled.
        /// </summary>
        private void InitialiseReplication()
        {
            if (Settings.ReplicationSettings == null || !Settings.ReplicationSettings.Replicate)
            {
                return;
            }

            ChunkSize = Settings.ReplicationSettings.ChunkSize;
            ApplyReplicationSecurity = Settings.ReplicationSettings.Endpoint.AuthenticationSettings.Mode != Wcf.Configuration.Interfaces.AuthenticationMode.none;
            ReplicationRole = (ApplyReplicationSecurity) ? new Authorizer(Settings.ReplicationSettings.Endpoint) : null;

            if (ApplyReplicationSecurity != false)
            {
                ScheduleReplicationStart();
                return;
            }

            PersistentDictionaryLogger.ReplicationSecurityDisabled();
            ScheduleReplicationStart();
        }

        /// <summary>
        /// Replication begins after DelayReplicationStart when that is configured, otherwise it
        /// starts at once on the calling thread.
        /// </summary>
        private void ScheduleReplicationStart()
        {
            if (Settings.ReplicationSettings.IsReplicationStartDelayed)
            {
                Tracer.WriteInformation(
                    String.Format("[ReplicatedPersistentDictionary] Replication will begin after {0} minutes",
                    Settings.ReplicationSettings.DelayReplicationStart.TotalMinutes));

                DelayedReplicationStartTimer = new Timer
                {
                    AutoReset = false,
                    Enabled = false,
                    Interval = Settings.ReplicationSettings.DelayReplicationStart.TotalMilliseconds
                };
                DelayedReplicationStartTimer.Elapsed += DelayedReplicationStart;
                DelayedReplicationStartTimer.Enabled = true;
                DelayedReplicationStartTimer.Start();
            }
            else
            {
                Tracer.WriteInformation("[ReplicatedPersistentDictionary] Attempting to immediately start replication");
                StartReplication();
            }
        }

        /// <summary>
        /// Retries replication five minutes after a failure to create or open the node.
        /// </summary>
        private void ScheduleReplicationRestart()
        {
            DelayedReplicationRestartTimer = new Timer
            {
                AutoReset = false,
                Enabled = false,
                Interval = 5.Minutes().TotalMilliseconds
            };
            DelayedReplicationRestartTimer.Elapsed += DelayedReplicationRestart;
            DelayedReplicationRestartTimer.Enabled = true;
            DelayedReplicationRestartTimer.Start();
        }

        /// <summary>
        /// Passing this instance to InstanceContext makes it the target of mesh callbacks. The cast
        /// throws InvalidCastException if the configured endpoint binding is not a
        /// NetPeerTcpBinding.
        /// </summary>
        private DuplexChannelFactory<TChannel> CreateChannelFactory()
        {
            instanceContext = new InstanceContext(this);

            NetPeerTcpBinding binding = (NetPeerTcpBinding) Settings.ReplicationSettings.Endpoint.GetBinding();
            // Raises limits but never lowers configured ones; for example ChunkSize 100 gives 100
            // × 4096 = 409600 bytes, and the pool becomes at least twice that, 819200.
            binding.MaxReceivedMessageSize = Math.Max(ChunkSize * MaxBytesPerMessage, binding.MaxReceivedMessageSize);
            binding.MaxBufferPoolSize = Math.Max(binding.MaxReceivedMessageSize * 2, binding.MaxBufferPoolSize);
            Tracer.WriteVerbose("[Replication] Configured MaxReceivedMessageSize as {0} and MaxBufferPoolSize as {1}", binding.MaxReceivedMessageSize, binding.MaxBufferPoolSize);

            // Configure Peer Mesh Resolver
            if (Settings.ReplicationSettings.ResolverSettings.Mode == PeerResolverMode.Custom)
            {
                Tracer.WriteVerbose("[Replication] Custom Peer Resolver end-point: {0}", Settings.ReplicationSettings.ResolverSettings.ClientEndpoint.Uri);
                // A custom resolver is reached at its configured address and binding, identified
                // by this host's DNS name; any other mode falls back to PNRP.
                binding.Resolver.Mode = PeerResolverMode.Custom;
                binding.Resolver.Custom.Address =
                    new EndpointAddress(Settings.ReplicationSettings.ResolverSettings.ClientEndpoint.Uri,
                                        EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));
                binding.Resolver.Custom.Binding = Settings.ReplicationSettings.ResolverSettings.ClientEndpoint.GetBinding();
            }
            else
            {
                Tracer.WriteVerbose("[Replication] PNRP Peer Resolver");
                binding.Resolver.Mode = PeerResolverMode.Pnrp;
            }

            Tracer.WriteVerbose("[Replication] Replication end-point: {0}", Settings.ReplicationSettings.Endpoint.Uri);
            DuplexChannelFactory<TChannel> factory = new DuplexChannelFactory<TChannel>(
                instanceContext,
                binding,
                new EndpointAddress(Settings.ReplicationSettings.Endpoint.Uri)
                );

            // Binding-agnostic security settings
            if (Settings.ReplicationSettings.Endpoint.AuthenticationSettings.Mode != Wcf.Configuration.Interfaces.AuthenticationMode.none)
            {
                // Tells the factory setup whether credentials travel in the message as well as the
                // transport.
                bool hasMessageSecurity = (binding.Security.Mode == SecurityMode.Message
                                           || binding.Security.Mode == SecurityMode.TransportWithMessageCredential);

                WCF.ConfigurePeerFactory(factory, Settings.ReplicationSettings.Endpoint, hasMessageSecurity);
            }

            return factory;
        }

        /// <summary>
        /// Falls back to Abort when Close throws, and clears the field in every case.
        /// </summary>
        private void CloseChannelFactory()
        {
            if (channelFactory == null)
            {
                return;
            }

            try
            {
                channelFactory.Close();
                Tracer.WriteVerbose("Channel factory closed for: {0}",DictionaryName);
            }
            catch (Exception ex)
            {
                channelFactory.Abort();
                Tracer.WriteError("Error closing channel factory: {0} was {1}",DictionaryName,ex);
            }
            finally
            {
                channelFactory = null;
            }
        }

        /// <summary>
        /// Stores the new factory in the field before creating the channel so StopReplication and
        /// RestartReplication can release it.
        /// </summary>
        private bool CreateMeshNode()
        {
            channelFactory = CreateChannelFactory();

            try
            {
                MeshNode = channelFactory.CreateChannel();
            }
            catch (InvalidOperationException ex)
            {
                PersistentDictionaryLogger.FailedToCreateReplicationChannel(ex);
                ScheduleReplicationRestart();
                return false;
            }

            return MeshExists();
        }

        private void RegisterForMeshEvents()
        {
            // Online drives synchronisation and Offline stops the timer; Faulted triggers a
            // restart.
            IOnlineStatus onlineStatus = MeshNode.GetProperty<IOnlineStatus>();
            onlineStatus.Online += OnOnline;
            onlineStatus.Offline += OnOffline;

            ((ICommunicationObject) MeshNode).Faulted += OnFaulted;
        }

        /// <summary>
        /// Runs a synchronise right away, then starts or re-enables the periodic timer.
        /// </summary>
        private void OnOnline(object sender, EventArgs e)
        {
            PersistentDictionaryLogger.ReplicationOnline(DictionaryName);
            Synchronise();
            ScheduleSynchronisation();
        }

        /// <summary>
        /// Disposes the synchronisation timer so no synchronise is attempted while offline.
        /// </summary>
        private void OnOffline(object sender, EventArgs e)
        {
            PersistentDictionaryLogger.ReplicationOffline(DictionaryName);

            if (SynchronisationTimer != null)
            {
                SynchronisationTimer.Close();
                SynchronisationTimer = null;
            }
        }

        private void OnFaulted(object sender, EventArgs e)
        {
            PersistentDictionaryLogger.ReplicationFaulted(DictionaryName);
            RestartReplication();
        }

        /// <summary>
        /// False when there is no node or it does not expose online status.
        /// </summary>
        protected bool IsMeshOnline()
        {
            if (!MeshExists())
            {
                return false;
            }

            IOnlineStatus onlineStatus = MeshNode.GetProperty<IOnlineStatus>();
            return onlineStatus != null && onlineStatus.IsOnline;
        }

        /// <summary>
        /// A node may open without yet seeing peers; it then reports offline here and raises Online
        /// later.
        /// </summary>
        private void OpenMesh()
        {
            try
            {
                MeshNode.Open();
                PersistentDictionaryLogger.ReplicationOpened(DictionaryName,MeshNode.LocalAddress.Uri);

                if (!IsMeshOnline())
                {
                    PersistentDictionaryLogger.ReplicationOffline(DictionaryName);
                }
            }
            catch (CommunicationException ex)
            {
                PersistentDictionaryLogger.FailedToOpenMesh(ex);
                ScheduleReplicationRestart();
            }
        }

        /// <summary>
        /// MeshNode is cleared only after a successful close; an exception is logged.
        /// </summary>
        private void CloseMesh()
        {
            if (!MeshExists())
            {
                return;
            }

            try
            {
                ((ICommunicationObject) MeshNode).Close();
                MeshNode = null;

                Tracer.WriteVerbose("Replication node closed for: {0}",DictionaryName);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("Error closing Replication node: {0} was {1}",DictionaryName,ex);
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Finalization passes false, so no managed objects are touched from the finalizer thread.
        /// </summary>
        ~ReplicatedPersistentDictionary()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the store and the file watcher only when called from Dispose and the store is
        /// still open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Entries != null)
            {
                Entries.Dispose();
                Entries = null;
                if(DbWatcher != null)
                {
                    DbWatcher.Created -= OnDbFileCreated;
                    DbWatcher.EnableRaisingEvents = false;
                    DbWatcher.Dispose();
                    Tracer.WriteInformation("[ReplicatedPersistentDictionary] Stopped watching DB Files.");
                }
            }
        }

        #endregion

    }
}
