using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Controllers
{
    /// <summary>
    /// A store as the export dialog lists it: its summary, its friendly name and how many gateways it has.
    /// </summary>
    public class StoreDisplayDTO
    {
        public StoreDisplayDTO()
        {
        }

        public StoreDisplayDTO(StoreSiteSummary storeSiteSummary, int gatewayCount)
        {
            StoreSiteSummary = storeSiteSummary;
            GatewayCount = gatewayCount;
        }

        public StoreSiteSummary StoreSiteSummary { get; private set; }

        public int GatewayCount { get; private set; }

        public string Name
        {
            get { return StoreSiteSummary == null ? string.Empty : StoreSiteSummary.IISSiteDetails.FriendlyName; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
