using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication
{
    /// <summary>
    /// Holds the registrations in memory; changes made here are sent to the partners when replication
    /// is on, and changes received from the partners (<see cref="IRegistrationReplication"/>) are applied only here.
    /// </summary>
    public class ReplicatedRegistrationStore : IRegistrationStore, IRegistrationReplication
    {
        private static readonly TimeSpan WriteLockTimeout = TimeSpan.FromSeconds(30);

        private readonly Dictionary<KeyValuePair<string, Guid>, RegistrationEntry> entries =
            new Dictionary<KeyValuePair<string, Guid>, RegistrationEntry>();

        private readonly ReaderWriterLockSlim storeLock = new ReaderWriterLockSlim();

        private readonly IPeerResolverSettings settings;

        public ReplicatedRegistrationStore(IPeerResolverSettings settings)
        {
            this.settings = settings;
        }

        public void Add(RegistrationEntry entry)
        {
            Store(entry);
            Broadcast(r => r.Store(entry));
        }

        public bool Update(RegistrationEntry entry)
        {
            var held = Write(() => Contains(entry.MeshId, entry.RegistrationId) && Put(entry));
            if (held) Broadcast(r => r.Update(entry));
            return held;
        }

        public bool Refresh(string meshId, Guid registrationId, DateTime expires)
        {
            var held = Write(() => SetExpires(meshId, registrationId, expires));
            if (held) Broadcast(r => r.Refresh(meshId, registrationId, expires));
            return held;
        }

        public void Remove(string meshId, Guid registrationId)
        {
            Delete(meshId, registrationId);
            Broadcast(r => r.Delete(meshId, registrationId));
        }

        public IList<RegistrationEntry> Resolve(string meshId, int maxAddresses)
        {
            return Read(() => entries.Values.Where(e => e.MeshId == meshId && e.Expires > DateTime.UtcNow)
                .Take(maxAddresses).ToList());
        }

        public void Store(RegistrationEntry registrationEntry)
        {
            Write(() => Put(registrationEntry));
        }

        public void Delete(string meshId, Guid registrationId)
        {
            Write(() => entries.Remove(Key(meshId, registrationId)));
        }

        void IRegistrationReplication.Refresh(string meshId, Guid registrationId, DateTime expires)
        {
            Write(() => SetExpires(meshId, registrationId, expires));
        }

        void IRegistrationReplication.Update(RegistrationEntry registrationEntry)
        {
            Store(registrationEntry);
        }

        public IList<KeyInfo> RequestKeyInfo()
        {
            return Read(() => entries.Keys.Select(k => new KeyInfo { MeshId = k.Key, RegistrationId = k.Value }).ToList());
        }

        public IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids)
        {
            return Read(() => ids.Where(entries.ContainsKey).Select(id => new ReplicationMessage { Entry = entries[id] }).ToList());
        }

        private static KeyValuePair<string, Guid> Key(string meshId, Guid registrationId)
        {
            return new KeyValuePair<string, Guid>(meshId, registrationId);
        }

        private bool Contains(string meshId, Guid registrationId)
        {
            return entries.ContainsKey(Key(meshId, registrationId));
        }

        private bool Put(RegistrationEntry entry)
        {
            entries[Key(entry.MeshId, entry.RegistrationId)] = entry;
            return true;
        }

        private bool SetExpires(string meshId, Guid registrationId, DateTime expires)
        {
            RegistrationEntry entry;
            if (!entries.TryGetValue(Key(meshId, registrationId), out entry)) return false;
            entry.Expires = expires;
            return true;
        }

        private T Read<T>(Func<T> read)
        {
            storeLock.EnterReadLock();
            try { return read(); }
            finally { storeLock.ExitReadLock(); }
        }

        private T Write<T>(Func<T> write)
        {
            if (!storeLock.TryEnterWriteLock(WriteLockTimeout))
            {
                var timeout = new TimeoutException();
                PRSLogger.TimeoutAquiringWriteLock(timeout);
                throw timeout;
            }

            try { return write(); }
            finally { storeLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Sends a change to every partner in the background; a partner that fails is logged and skipped.
        /// </summary>
        private void Broadcast(Action<IRegistrationReplication> change)
        {
            if (settings == null || !settings.ReplicationSettings.Replicate) return;

            var factory = ServiceLocation.GetInstanceOrDefault<IReplicationEndpointFactory>();
            if (factory == null)
            {
                PRSLogger.NoReplicationEndpointFactory();
                return;
            }

            Task.Run(() =>
            {
                foreach (var partner in factory.CreateEndpoints())
                {
                    var channel = (ICommunicationObject)partner;
                    try
                    {
                        change(partner);
                        channel.Close();
                    }
                    catch (Exception ex)
                    {
                        PRSLogger.SynchroniseFailed(ex);
                        channel.Abort();
                    }
                }
            });
        }
    }
}
