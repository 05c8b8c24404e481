using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Diagnostics;
using Obrotro.DeliveryServices.CredentialWallet.Metrics;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Replication
{
    /// <summary>
    /// A <see cref="ConcurrentWallet"/> that is a node of the replication mesh: the channel comes from the
    /// <see cref="IReplicationChannelFactory"/> named by the settings. Writes are sent to the peers when
    /// replicateOnWrite is set; with a synchronisation period the wallets exchange their keys and fetch the
    /// entries they lack (on start, when the mesh comes online and at each period).
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ReplicatedWallet : ConcurrentWallet, IReplicationNode
    {
        private static readonly TimeSpan RetryDelay = 5.Minutes();
        private readonly object sync = new object();
        private Timer startTimer;
        private Timer synchronisationTimer;

        public ReplicatedWallet(CredentialWalletMetrics metrics, InMemoryCredentialWalletSettings walletSettings)
            : base(metrics)
        {
            if (walletSettings == null)
            {
                throw new ArgumentNullException("walletSettings");
            }

            Settings = walletSettings;
            SynchronisationId = Guid.NewGuid();

            ApplyReplicationSecurity = Settings.Endpoint.AuthenticationSettings.Mode != AuthenticationMode.none;
            ReplicationRole = ApplyReplicationSecurity ? new Authorizer(Settings.Endpoint) : null;
            if (!ApplyReplicationSecurity)
            {
                InMemoryWalletLogger.ReplicationSecurityDisabled();
            }

            if (Settings.IsReplicationStartDelayed)
            {
                ScheduleStart(Settings.DelayReplicationStart);
            }
            else
            {
                TryStartReplication();
            }
        }

        public InMemoryCredentialWalletSettings Settings { get; private set; }

        /// <summary>
        /// Identifies this wallet's messages on the mesh; messages carrying it are its own and are ignored.
        /// </summary>
        public Guid SynchronisationId { get; private set; }

        public IReplicationChannel Channel { get; private set; }

        private bool ApplyReplicationSecurity { get; set; }

        private Authorizer ReplicationRole { get; set; }

        #region Replication start

        /// <summary>
        /// Opens the mesh node through the named replication factory, then synchronises. Without a factory or
        /// a channel, a new start is scheduled.
        /// </summary>
        public void StartReplication()
        {
            lock (sync)
            {
                if (Channel != null)
                {
                    return;
                }

                var factory = ServiceLocation.GetInstanceOrDefault<IReplicationChannelFactory>(Settings.ReplicationFactoryName);
                if (factory == null)
                {
                    InMemoryWalletLogger.FailedToFindReplicationFactoryName(Settings.ReplicationFactoryName);
                    ScheduleStart(RetryDelay);
                    return;
                }

                Channel = factory.Create(this);
                if (Channel == null)
                {
                    InMemoryWalletLogger.FailedOpenReplicationChannel();
                    ScheduleStart(RetryDelay);
                    return;
                }

                if (Settings.IsPeriodicallySynchronising && synchronisationTimer == null)
                {
                    synchronisationTimer = new Timer(state => Synchronise(), null,
                        Settings.SynchronisationPeriod, Settings.SynchronisationPeriod);
                }
            }

            Synchronise();
        }

        /// <summary>
        /// Asks the peers for their keys; their answers arrive through <see cref="KeyInfoResponse"/>.
        /// </summary>
        public void Synchronise()
        {
            if (Send(channel => channel.RequestKeyInfo(SynchronisationId)))
            {
                Metrics.ReportSynchronizationAttempt();
            }
        }

        private void ScheduleStart(TimeSpan delay)
        {
            TraceHelper.Tracer.WriteInformation("[ReplicatedWallet] Replication will start after {0}", delay);
            var timer = new Timer(state => TryStartReplication());
            var previous = Interlocked.Exchange(ref startTimer, timer);
            if (previous != null)
            {
                previous.Dispose();
            }

            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// A start that fails (for example on an endpoint the peer binding refuses) is logged and tried again later.
        /// </summary>
        private void TryStartReplication()
        {
            try
            {
                StartReplication();
            }
            catch (Exception ex)
            {
                InMemoryWalletLogger.FailedToCreateReplicationChannel(ex);
                ScheduleStart(RetryDelay);
            }
        }

        /// <summary>
        /// Sends a call to the peers when the mesh node is open; a failed send is traced and dropped.
        /// </summary>
        private bool Send(Action<IReplicationChannel> call)
        {
            var channel = Channel;
            if (channel == null || channel.State != CommunicationState.Opened)
            {
                TraceHelper.Tracer.WriteVerbose("[ReplicatedWallet] Replication node not ready");
                return false;
            }

            try
            {
                call(channel);
                return true;
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                TraceHelper.Tracer.WriteWarning("[ReplicatedWallet] Failed to send to the replication mesh: {0}", ex);
                return false;
            }
        }

        #endregion

        #region Wallet writes

        public override WalletRecord Store(byte[] encryptedPassword, TimeSpan lifetime)
        {
            var walletRecord = base.Store(encryptedPassword, lifetime);
            if (walletRecord != null && Settings.ReplicateOnWrite)
            {
                Send(channel => channel.Store(SynchronisationId, walletRecord));
            }

            return walletRecord;
        }

        public override void Delete(Index index)
        {
            base.Delete(index);
            if (Settings.ReplicateOnWrite)
            {
                Send(channel => channel.Delete(SynchronisationId, index.InnerIndex));
            }
        }

        #endregion

        #region IReplicationService

        public void Store(Guid synchronizationId, WalletRecord walletRecord)
        {
            Demand();
            if (synchronizationId == SynchronisationId || walletRecord == null)
            {
                return;
            }

            if (AddReplicated(walletRecord))
            {
                Metrics.ReportEntryCount(Count);
            }
        }

        public void Delete(Guid synchronizationId, byte[] index)
        {
            Demand();
            Entry entry;
            if (synchronizationId != SynchronisationId && index != null && Entries.TryGetValue(new Index(index), out entry))
            {
                entry.Delete();
            }
        }

        public void RequestKeyInfo(Guid syncId)
        {
            Demand();
            if (syncId == SynchronisationId)
            {
                return;
            }

            using (new WalletTimer(Metrics.ReportRequestKeysOperationTime))
            {
                var keyInfo = Entries
                    .Where(pair => !pair.Value.Expired)
                    .Select(pair => new KeyInfo { Key = pair.Key.InnerIndex, Deleted = pair.Value.Deleted })
                    .ToArray();
                Send(channel => channel.KeyInfoResponse(SynchronisationId, keyInfo));
            }
        }

        /// <summary>
        /// Marks here the entries a peer has deleted, and asks for the live entries this wallet lacks.
        /// </summary>
        public void KeyInfoResponse(Guid syncId, KeyInfo[] keyInfo)
        {
            Demand();
            if (syncId == SynchronisationId || keyInfo == null)
            {
                return;
            }

            using (new WalletTimer(Metrics.ReportKeyResponseOperationTime))
            {
                int deleted = 0, existing = 0;
                var missing = new List<byte[]>();
                foreach (var info in keyInfo.Where(info => info != null && info.Key != null))
                {
                    Entry entry;
                    if (!Entries.TryGetValue(new Index(info.Key), out entry))
                    {
                        if (!info.Deleted)
                        {
                            missing.Add(info.Key);
                        }
                    }
                    else if (info.Deleted && !entry.Deleted)
                    {
                        entry.Delete();
                        deleted++;
                    }
                    else
                    {
                        existing++;
                    }
                }

                if (missing.Count == 0 && deleted == 0)
                {
                    Metrics.ReportSynchronizationWasUptoDate();
                    return;
                }

                Metrics.ReportSynchronizationResults(0, deleted, 0, existing);
                if (missing.Count > 0)
                {
                    Send(channel => channel.ContentRequest(SynchronisationId, missing.ToArray()));
                }
            }
        }

        public void ContentRequest(Guid syncId, byte[][] indices)
        {
            Demand();
            if (syncId == SynchronisationId || indices == null)
            {
                return;
            }

            using (new WalletTimer(Metrics.ReportRequestContentOperationTime))
            {
                var entries = new List<ReplicationMessage>();
                foreach (var index in indices.Where(index => index != null).Select(index => new Index(index)))
                {
                    Entry entry;
                    if (Entries.TryGetValue(index, out entry) && !entry.Expired)
                    {
                        entries.Add(new ReplicationMessage { WalletRecordEntry = new WalletRecord(entry, index), Deleted = entry.Deleted });
                    }
                }

                if (entries.Count > 0)
                {
                    Send(channel => channel.ContentResponse(SynchronisationId, entries));
                }
            }
        }

        public void ContentResponse(Guid syncId, List<ReplicationMessage> entries)
        {
            Demand();
            if (syncId == SynchronisationId || entries == null)
            {
                return;
            }

            using (new WalletTimer(Metrics.ReportContentResponseOperationTime))
            {
                int added = 0, deleted = 0, expired = 0, existing = 0;
                foreach (var message in entries.Where(message => message != null && message.WalletRecordEntry != null))
                {
                    var walletRecord = message.WalletRecordEntry;
                    Entry entry;
                    if (Entry.HasExpired(walletRecord.Expires))
                    {
                        expired++;
                    }
                    else if (message.Deleted)
                    {
                        if (Entries.TryGetValue(walletRecord.Index, out entry) && !entry.Deleted)
                        {
                            entry.Delete();
                        }

                        deleted++;
                    }
                    else if (AddReplicated(walletRecord))
                    {
                        added++;
                    }
                    else
                    {
                        existing++;
                    }
                }

                Metrics.ReportSynchronizationResults(added, deleted, expired, existing);
                Metrics.ReportEntryCount(Count);
            }
        }

        private bool AddReplicated(WalletRecord walletRecord)
        {
            var added = Entries.TryAdd(walletRecord.Index, new Entry(walletRecord.Expires, walletRecord.EncryptedPassword));
            TraceHelper.Tracer.WriteVerbose("[ReplicatedWallet] Replicated entry at: {0} {1}", walletRecord.Index,
                added ? "added" : "already held");
            return added;
        }

        /// <summary>
        /// Without replication security every peer is accepted; with it, a peer must hold the endpoint's role.
        /// </summary>
        private void Demand()
        {
            if (!ApplyReplicationSecurity)
            {
                return;
            }

            if (ReplicationRole == null)
            {
                InMemoryWalletLogger.NoReplicationAuthorizer();
                throw new SecurityAccessDeniedException();
            }

            ReplicationRole.Demand();
        }

        #endregion

        #region IReplicationNotification

        public InstanceContext InstanceContext { get; set; }

        public IChannelFactory<IReplicationChannel> ChannelFactory { get; set; }

        public void OnOnline(object sender, EventArgs e)
        {
            InMemoryWalletLogger.ReplicationOnline();
            Synchronise();
        }

        public void OnOffline(object sender, EventArgs e)
        {
            InMemoryWalletLogger.ReplicationOffline();
        }

        /// <summary>
        /// A faulted node and its factory are aborted and replication starts again.
        /// </summary>
        public void OnFaulted(object sender, EventArgs e)
        {
            InMemoryWalletLogger.ReplicationFaulted();
            lock (sync)
            {
                Abort(Channel);
                Abort(ChannelFactory);
                Channel = null;
                ChannelFactory = null;
            }

            ScheduleStart(Settings.IsReplicationStartDelayed ? Settings.DelayReplicationStart : TimeSpan.Zero);
        }

        private static void Abort(ICommunicationObject communicationObject)
        {
            try
            {
                if (communicationObject != null)
                {
                    communicationObject.Abort();
                }
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteError("[ReplicatedWallet] Error aborting the replication node: {0}", ex);
            }
        }

        #endregion
    }
}
