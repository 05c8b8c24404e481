// Reads the data store client's endpoint from its configuration section (272's DataStoreClientConfigSection).
namespace Obrotro.DeliveryServices.DataStore.Client
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.DataStore.Client.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    public static class DataStoreClientSettingsParser
    {
        public static IClientEndpoint GetClientEndpoint(string sectionPath)
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as DataStoreClientConfigSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException("The data store client section '" + sectionPath + "' is missing.");
            }

            return section.ClientEndpoint.ClientEndpoint;
        }
    }
}
