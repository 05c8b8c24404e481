namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using Contract;

    /// <summary>
    /// SettingEntryExtensions
    /// </summary>
    public static class SettingEntryExtensions
    {
        /// <summary>
        /// Updates the specified entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="updateData">The update data.</param>
        public static SettingEntry Update(this SettingEntry entry, SettingInfo updateData)
        {
            // SettingEntry is a struct, so this changes a copy, and callers must store the
            // returned value for the update to take effect.
            entry.PayloadData = updateData.PayloadData;
            entry.PayloadSerializer = updateData.PayloadSerializer;
            // The sequence rises by one on each update. In the default unchecked context it wraps
            // from uint.MaxValue to 0.
            entry.Sequence++;
            return entry;
        }

        /// <summary>
        /// Froms the db setting.
        /// </summary>
        /// <param name="dbSetting">The db setting.</param>
        public static SettingInfo FromDbSetting(this SettingEntry dbSetting)
        {
            // The sequence is not carried into SettingInfo.
            var setting = new SettingInfo
            {
                PayloadData = dbSetting.PayloadData,
                PayloadSerializer = dbSetting.PayloadSerializer
            };

            return setting;
        }

        /// <summary>
        /// Creates the db setting.
        /// </summary>
        /// <param name="setting">The setting.</param>
        public static SettingEntry CreateDbSetting(SettingInfo setting)
        {
            // New entries start with a sequence of 0.
            var dbSetting = new SettingEntry
            {
                PayloadData = setting.PayloadData,
                PayloadSerializer = setting.PayloadSerializer
            };

            return dbSetting;
        }
    }
}
