namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;

    /// <summary>
    /// POCO to return from UpgradeDsStoreSubscriptions in a more human-readable way.
    /// </summary>
    public class StoreUpgradeStatus
    {
        /// <summary>
        /// These are public fields so that PowerShell shows the store name and status as columns of
        /// the returned objects.
        /// </summary>
        public string StoreName;
        public UpgradeResult Status;

        public StoreUpgradeStatus(string storeName, UpgradeResult status)
        {
            StoreName = storeName;
            Status = status;
        }
    }
}
