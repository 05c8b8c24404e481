/*
 * Holds the ServiceSettings passed in so they can be resolved from the container as an
 * ICloudServiceSettingsProvider.
 */
using Obrotro.StoreFront.Cloud.Authorization.Model;
using Private.XML_Protocols.xmlclient.transactions;

namespace Obrotro.DeliveryServices.Cloud.Authorization
{
    public class CloudServiceSettingsAppConfigProvider : ICloudServiceSettingsProvider
    {
        #region members

        private readonly ServiceSettings serviceSettings;

        #endregion members
        #region methods

        public CloudServiceSettingsAppConfigProvider(ServiceSettings serviceSettings)
        {
            this.serviceSettings = serviceSettings;
        }

        #endregion methods
    }
}
