namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.AccessControl;
    using CoreUtilities;
    using Contract;
    using ReplicatedPersistentDictionary.Configuration;
    using Service;

    /// <summary>
    /// The synchronisation state's settings, kept in a persistent dictionary and replicated to the server group's
    /// other synchronisers: a change is stored here and sent to the peers, which keep the entry with the higher sequence.
    /// </summary>
    public class ReplicatedSettingsManager : ReplicatedPersistentDictionary.ReplicatedPersistentDictionary<ISyncReplicationChannel, string, SettingEntry>,
        ISyncReplicationService, IReplicatedSettingsManager
    {
        private readonly object locker = new object();

        public ReplicatedSettingsManager(PersistentDictionarySettings dictionarySettings, DirectorySecurity databaseSecurity = null)
            : base(dictionarySettings, "SubscriptionsSynchronisationState", databaseSecurity)
        {
        }

        protected override void RequestEntryInfo()
        {
            MeshNode.RequestSyncSettingEntryInfo(SynchronisationId);
        }

        public SettingInfo GetSettingData(string key)
        {
            lock (locker)
            {
                SettingEntry entry;
                return Entries.TryGetValue(key, out entry) ? entry.FromDbSetting() : null;
            }
        }

        public void AddSettingData(string key, SettingInfo setting)
        {
            Replicate(key, SettingEntryExtensions.CreateDbSetting(setting));
        }

        public void UpdateSettingData(string key, SettingInfo setting)
        {
            SettingEntry entry;
            lock (locker)
            {
                entry = Entries.TryGetValue(key, out entry) ? entry.Update(setting) : SettingEntryExtensions.CreateDbSetting(setting);
            }

            Replicate(key, entry);
        }

        private void Replicate(string key, SettingEntry entry)
        {
            Store(key, entry);
            if (IsMeshReady)
            {
                MeshNode.Update(key, entry);
            }
        }

        /// <summary>
        /// Keeps the entry unless one with the same or a higher sequence is held already.
        /// </summary>
        private void Merge(string key, SettingEntry entry)
        {
            lock (locker)
            {
                SettingEntry current;
                if (Entries.TryGetValue(key, out current) && current.Sequence >= entry.Sequence)
                {
                    return;
                }

                Store(key, entry);
            }
        }

        private void Store(string key, SettingEntry entry)
        {
            lock (locker)
            {
                Entries[key] = entry;
            }

            LastUpdate = SystemTime.Now;
        }

        public void Update(string key, SettingEntry settingEntry)
        {
            Demand();
            Merge(key, settingEntry);
        }

        public void RequestSyncSettingEntryInfo(Guid syncId)
        {
            Demand();
            if (syncId == SynchronisationId || !IsMeshReady)
            {
                return;
            }

            List<SettingEntryInfo> keyInfo;
            lock (locker)
            {
                keyInfo = Entries.Select(entry => new SettingEntryInfo { Key = entry.Key, Sequence = entry.Value.Sequence }).ToList();
            }

            MeshNode.SyncSettingEntryInfoResponse(SynchronisationId, keyInfo);
        }

        public void SyncSettingEntryInfoResponse(Guid syncId, List<SettingEntryInfo> keyInfo)
        {
            Demand();
            if (syncId == SynchronisationId || keyInfo == null || !IsMeshReady)
            {
                return;
            }

            List<string> outdated;
            lock (locker)
            {
                outdated = keyInfo.Where(info =>
                {
                    SettingEntry current;
                    return !Entries.TryGetValue(info.Key, out current) || current.Sequence < info.Sequence;
                }).Select(info => info.Key).ToList();
            }

            if (outdated.Count > 0)
            {
                MeshNode.ContentRequest(SynchronisationId, outdated, true);
            }
        }

        public void ContentRequest(Guid syncId, List<string> keys, bool finalRequest)
        {
            Demand();
            if (syncId == SynchronisationId || keys == null || !IsMeshReady)
            {
                return;
            }

            List<ReplicationMessage> messages;
            lock (locker)
            {
                messages = keys.Where(Entries.ContainsKey).Select(key => new ReplicationMessage { Key = key, Entry = Entries[key] }).ToList();
            }

            if (messages.Count > 0)
            {
                MeshNode.ContentResponse(SynchronisationId, messages, finalRequest);
            }
        }

        public void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse)
        {
            Demand();
            if (syncId == SynchronisationId || entries == null)
            {
                return;
            }

            foreach (var message in entries)
            {
                Merge(message.Key, message.Entry);
            }
        }
    }
}
