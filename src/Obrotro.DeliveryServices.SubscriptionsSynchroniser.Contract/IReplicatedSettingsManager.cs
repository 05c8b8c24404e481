// The suite's IReplicatedSettingsManager (Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract, held by no part):
// the settings store 237's SynchronisationState reads and writes, replicated across the server group.
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    public interface IReplicatedSettingsManager
    {
        /// <summary>
        /// The setting under the key, or null when there is none.
        /// </summary>
        SettingInfo GetSettingData(string key);

        void AddSettingData(string key, SettingInfo setting);

        void UpdateSettingData(string key, SettingInfo setting);
    }
}
