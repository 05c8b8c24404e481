/*
 * Keeps synchroniser state in the replicated settings manager, stored as XML payloads together
 * with the name of the serializer that produced them. WriteData and ReadData store any object
 * under a key with the "State:::" prefix. Cluster times are handled differently: all of them live
 * in one list under ClusterSyncData. Setting a time reads and deserialises that list, or starts an
 * empty one. It then changes or appends the cluster's entry and writes the whole list back.
 */
using System;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers.ClusterStateData;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// Stores a SynchronisationState built from the local synchorniser's Datasource
    /// </summary>
    public class SynchronisationState : ISynchronisationState
    {
        public const string ClusterSyncData = "Cluster:::SyncState";
        public const string keyFormat = "State:::{0}";
        /// <summary>
        /// Every read and write goes through this manager. No state is cached in this object.
        /// </summary>
        private readonly IReplicatedSettingsManager replicatedSettings;

        public SynchronisationState(IReplicatedSettingsManager settingsManager)
        {
            this.replicatedSettings = settingsManager;
        }

        public void WriteData(string key, object data)
        {
            // The key gets its prefix, so "orders" becomes "State:::orders". An existing setting
            // is updated; a missing one is added.
            SettingInfo localSettingInfo = this.GetSettingData(string.Format(keyFormat, key));
            if (localSettingInfo == null)
            {
                this.AddSettingData(string.Format(keyFormat, key), data);
            }
            else
            {
                this.UpdateSettingData(string.Format(keyFormat, key), data);
            }
        }

        public object ReadData(string key)
        {
            SettingInfo localSettingInfo = GetSettingData(string.Format(keyFormat, key));

            // It returns null when the setting is missing, or when its payload or serializer name
            // is null.
            if (localSettingInfo != null && (localSettingInfo.PayloadData != null && localSettingInfo.PayloadSerializer != null))
            {
                return PayloadSerialization.DeserializeFromXml(localSettingInfo.PayloadData, localSettingInfo.PayloadSerializer);
            }

            return null;
        }

        public DateTime GetLastClusterSynchronisationTime(string clusterName)
        {
            // DateTime.MinValue is the result when nothing has been recorded, either for the whole
            // store or for this cluster.
            DateTime result = DateTime.MinValue;
            SettingInfo localSettingInfo = this.GetSettingData(ClusterSyncData);
            
            if (localSettingInfo == null)
            {
                return result;
            }
            
            var runningClusterState = PayloadSerialization.DeserializeFromXml<ClusterSynchronisationStates_v1>(localSettingInfo.PayloadData, localSettingInfo.PayloadSerializer);
            // The cluster is matched by name, ignoring case.
            var runningClusterProps = runningClusterState.GetCluster(clusterName);

            if (runningClusterProps != null)
            {
                result = runningClusterProps.LastSynchronised;
            }

            return result;
        }

        public void SetLastClusterSynchronisationTime(string clusterName, DateTime lastSynchronised)
        {
            SettingInfo localSettingInfo = this.GetSettingData(ClusterSyncData);
            ClusterSynchronisationStates_v1 runningClusterState;
            // This flag records whether the list setting exists yet, so that the write below can
            // choose between Add and Update.
            bool isNew = false;

            if (localSettingInfo == null)
            {
                runningClusterState = new ClusterSynchronisationStates_v1();
                isNew = true;
            }
            else
            {
                runningClusterState = PayloadSerialization.DeserializeFromXml<ClusterSynchronisationStates_v1>(localSettingInfo.PayloadData, localSettingInfo.PayloadSerializer);
            }
            
            var runningClusterProps = runningClusterState.GetCluster(clusterName);

            // Only the matched entry changes. The entries of other clusters are written back as
            // they were read.
            if (runningClusterProps == null)
            {
                runningClusterState.Add(new ClusterSynchronisationState_v1
                {
                    ClusterName = clusterName,
                    LastSynchronised = lastSynchronised
                });
            }
            else
            {
                runningClusterProps.LastSynchronised = lastSynchronised;
            }

            // The whole list is serialised again and replaces the stored setting. A first call
            // creates the setting instead.
            if (isNew)
            {
                this.AddSettingData(ClusterSyncData, runningClusterState);
            }
            else
            {
                this.UpdateSettingData(ClusterSyncData, runningClusterState);
            }
            
            var pending = this.GetLastClusterSynchronisationTime(clusterName);

        }

        private SettingInfo GetSettingData(string key)
        {
            var localSettingInfo = replicatedSettings.GetSettingData(key);
            return localSettingInfo;
        }

        private void AddSettingData(string keyName, object objectData)
        {
            string payloadSerializer;
            // The serializer name comes back through the out parameter. It is stored next to the
            // data so that DeserializeFromXml can rebuild the object.
            string payloadData = PayloadSerialization.SerializeToXml(objectData, out payloadSerializer);

            var settingInfo = new SettingInfo()
            {
                PayloadData = payloadData,
                PayloadSerializer = payloadSerializer
            };

            this.replicatedSettings.AddSettingData(keyName, settingInfo);
        }

        /// <summary>
        /// This builds the same SettingInfo as AddSettingData. Only the manager call differs.
        /// </summary>
        private void UpdateSettingData(string keyName, object objectData)
        {
            string payloadSerializer;
            string payloadData = PayloadSerialization.SerializeToXml(objectData, out payloadSerializer);

            var settingInfo = new SettingInfo()
            {
                PayloadData = payloadData,
                PayloadSerializer = payloadSerializer
            };

            this.replicatedSettings.UpdateSettingData(keyName, settingInfo);
        }


    }
}
