/*
 * Reads an installed store service into the same flat shape the desired-store model uses: store
 * number, customer, hostname, auth domain, feeds and preferences. The constructor and Refresh both
 * go through PopulateModel, so each call recomputes every derived property from the StoreService.
 * Refresh reloads the service first, so the values reflect its current state.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.PoSh;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models
{
    public class ActualStore
    {
        public ActualStore(StoreService storeService)
        {
            PopulateModel(storeService);
        }

        private void PopulateModel(StoreService storeService)
        {
            Store = storeService;

            var serviceRef = Store.ServiceRef;
            // Gives -1 when the service ref does not match an expected layout, so an unrecognised
            // store still constructs.
            var storeNumber = ServiceRefParser.ParseStoreNumber(serviceRef);
            var farms = Store.FarmsConfiguration;

            ServiceRef = serviceRef;
            StoreNumber = storeNumber;
            // Each farm becomes a DDC through the constructor that takes no FarmType, so FarmType
            // keeps its enum default and the farm type appears only as the Type string. The
            // boolean LoadBalance becomes "on" or "off", the form that
            // DDC.LoadBalanceSettingToBool reads back.
            DDCs = farms.Farms.Select(
                frm => new
                    DDC(
                    frm.Servers.ToArray(),
                    frm.ServiceUrls.ToArray(),
                    frm.Port,
                    frm.TransportType,
                    frm.LoadBalance ? "on" : "off",
                    frm.FarmType.ToString(),
                    frm.Product,
                    frm.RestrictPoPs,
                    frm.FarmGuid,
                    String.Empty)).ToArray();
            ExternalHostname = Store.Routing.HostbaseUrl != null ? Store.Routing.HostbaseUrl.Host : null;
            var cloudCustomer = Store.StoreSettings.GetStoreSettingSetting<ICloudCustomer>();
            Customer = cloudCustomer.ObrotroCloudCustomerId;
            ServiceTemplateUri = cloudCustomer.ServiceTemplateUri;
            AuthDomain = cloudCustomer.AuthDomain;
            Preferences = new CcPreferences
            {
                FavoritesEnabled = Store.StoreSettings.GetStoreSettingSetting<DocumentDbSettings>().Enabled,
            };
        }

        public int StoreNumber { get; set; }
        public string ServiceRef { get; set; }
        public string Customer { get; set; }
        public string ServiceTemplateUri { get; set; }
        public string ExternalHostname { get; set; }
        public string AuthDomain { get; set; }
        public DDC[] DDCs { get; set; }
        public StoreService Store { get; private set; }
        /// <summary>
        /// PopulateModel never assigns ETag, so it stays null unless a caller sets it.
        /// </summary>
        public string ETag { get; set; }

        public CcPreferences Preferences { get; set; }

        public void Refresh()
        {
            Store.Reload();
            PopulateModel(Store);
        }
    }
}
