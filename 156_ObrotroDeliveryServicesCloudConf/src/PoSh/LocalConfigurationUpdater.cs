using System.Linq;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.PoSh
{
    /// <summary>
    /// Writes a desired store's customer settings, feeds and preferences into the local store and
    /// saves its configuration with the desired ETag.
    /// </summary>
    public class LocalConfigurationUpdater
    {
        private readonly DesiredStore desiredStore;
        private readonly ActualStore actualStore;

        public LocalConfigurationUpdater(DesiredStore desiredStore, ActualStore actualStore)
        {
            this.desiredStore = desiredStore;
            this.actualStore = actualStore;
        }

        public void UpdateLocalDeployment()
        {
            var store = actualStore.Store;
            var customer = LocalStoreAssignmentUpdater.CloudCustomer(store);
            customer.ObrotroCloudCustomerId = desiredStore.Customer;
            customer.ServiceTemplateUri = desiredStore.ServiceTemplateUri;
            customer.AuthDomain = desiredStore.AuthDomain;
            customer.StoreNumber = desiredStore.StoreNumber.ToString();
            customer.Etag = desiredStore.ETag;

            var farms = store.FarmsConfiguration.Farms;
            farms.Clear();
            foreach (var ddc in desiredStore.DDCs ?? new DDC[0])
            {
                var farm = new Farm(string.IsNullOrEmpty(ddc.FeedId) ? "Feed" + (farms.Count + 1) : ddc.FeedId)
                {
                    Port = ddc.DdcPortNumber,
                    TransportType = ddc.TransportType,
                    LoadBalance = DDC.LoadBalanceSettingToBool(ddc.LoadBalance),
                    FarmType = ddc.FarmType,
                    Product = ddc.Product,
                    RestrictPoPs = ddc.RestrictPoPs,
                    FarmGuid = ddc.Guid,
                    FeedGuid = ddc.FeedId
                };
                ddc.DdcHosts.ToList().ForEach(farm.Servers.Add);
                ddc.ServiceUrls.ToList().ForEach(farm.ServiceUrls.Add);
                farms.Add(farm);
            }

            var documentDb = store.StoreSettings.GetStoreSettingSetting<DocumentDbSettings>();
            if (documentDb != null && desiredStore.Preferences != null)
            {
                documentDb.Enabled = desiredStore.Preferences.FavoritesEnabled;
            }

            LocalStoreAssignmentUpdater.Save(actualStore, desiredStore.ETag);
        }
    }
}
