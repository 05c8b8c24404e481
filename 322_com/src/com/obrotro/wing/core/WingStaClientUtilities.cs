/*
 * Creates an IStaClient for a group through the factory registered with the service locator; a
 * null group returns null without touching the locator.
 */
using Obrotro.DeliveryServices.ServiceLocator;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core
{
    public static class WingStaClientUtilities
    {
        public static IStaClient GetWingStaClient(STAGroup staGroup)
        {
            if (staGroup == null)
            {
                return null;
            }

            var factory = ServiceLocation.GetInstance<IWingStaClientFactory>();
            IStaClient staClient = factory.Create(staGroup);
            return staClient;
        }
    }
}
