/*
 * A named trust setting from configuration, whose value is a TrustValue rather than a raw string.
 */
using Obrotro.DeliveryServices.RoamingRecords.Configuration;

namespace Obrotro.DeliveryServices.AccountsService
{
    public class TrustSetting
    {
        public string Name { get; set; }

        public TrustValue Value { get; set; }
    }
}
