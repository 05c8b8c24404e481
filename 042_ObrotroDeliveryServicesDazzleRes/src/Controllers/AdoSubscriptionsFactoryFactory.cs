namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;

    /// <summary>
    /// The "adoSubscriptionsFactoryFactory": a SQL subscriptions factory from the store's dazzleSubscriptions
    /// section (enabled, connectionStringKey) and the application's connection strings.
    /// </summary>
    public class AdoSubscriptionsFactoryFactory : ISubscriptionsManagerFactoryFactory
    {
        public IIdGenerator IdGenerator { get; set; }

        public ISubscriptionsManagerFactory Create()
        {
            var configuration = SectionLoaderUtilities.GetConfigurationSection<SubscriptionsConfiguration>(SubscriptionsConfigurationParser.DefaultSectionName);
            var connectionStrings = (ConnectionStringsSection)ConfigurationUtil.GetSection("connectionStrings");
            return new AdoSubscriptionsManagerFactory(configuration.Enabled, configuration.ConnectionStringKey, connectionStrings, this.IdGenerator);
        }
    }
}
