/*
 * Chooses which subscriptions manager factory to build, with a disabled factory as the fallback.
 * When an ICloudCustomer is registered, its FavoritesEnabled preference picks one of two named
 * factory-factories. Otherwise, the FactoryName from the configuration section is used. The chosen
 * name is resolved through ServiceLocation, and the resolved factory-factory's Create produces the
 * result.
 */
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public class SubscriptionsConfigurationParser : AbstractBaseConfigurationParser<SubscriptionsConfiguration>
    {
        /// <summary>
        /// Used by the parameterless constructor as the configuration section to read.
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/dazzleSubscriptions";
        
        /// <summary>
        /// Registration name resolved when a registered customer has favorites enabled.
        /// </summary>
        private const string DocumentDbSubscriptionsFactoryFactory = "documentDbSubscriptionsFactoryFactory";

        /// <summary>
        /// Registration name resolved when a registered customer has favorites disabled.
        /// </summary>
        private const string LockedDownSubscriptionsManagerFactoryFactory = "lockedDownSubscriptionsManagerFactoryFactory";

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public SubscriptionsConfigurationParser()
            : this(DefaultSectionName)
        {
        }

        public SubscriptionsConfigurationParser(string sectionName) : base(sectionName)
        {
        }

        public ISubscriptionsManagerFactory CreateSubscriptionsManagerFactory()
        {
            ICloudCustomer customer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            // The section is read even when a customer is registered, although its FactoryName is
            // only used when there is no customer.
            var configuration = GetConfigurationSection();
            var factoryName = customer != null ? (customer.Preferences.FavoritesEnabled ? DocumentDbSubscriptionsFactoryFactory : LockedDownSubscriptionsManagerFactoryFactory) : configuration.FactoryName;
            // This can happen only when no customer is registered and the configuration gives no
            // name. In that case the name in the warning text is empty.
            if (string.IsNullOrEmpty(factoryName))
            {
                Tracer.WriteWarning("[SubscriptionsConfigurationParser] Subscriptions manager factory named: " + factoryName + " was not found. Subscriptions will be DISABLED.");
                return new DisabledSubscriptionsManagerFactory();
            }

            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactoryFactory>(factoryName);
            var subscriptionsManagerFactory = factory.Create();
            return subscriptionsManagerFactory;
        }

        /// <summary>
        /// Returns a new DisabledSubscriptionsManager on each Create call.
        /// </summary>
        private class DisabledSubscriptionsManagerFactory : ISubscriptionsManagerFactory
        {
            public ISubscriptionsManager Create()
            {
                return new DisabledSubscriptionsManager();
            }
        }
    }
}
