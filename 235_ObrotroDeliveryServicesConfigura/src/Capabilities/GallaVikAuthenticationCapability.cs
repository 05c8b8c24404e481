// ReSharper disable once CheckNamespace
namespace Obrotro.DeliveryServices.ConfigurationApi.Provider.Capabilities
{
    using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;
    using Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.Stores;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System.Linq;

    /// <summary>
    /// Provides <see cref="DeploymentCapability"/> for GallaVikAuthentication
    /// </summary>
    public class GallaVikAuthenticationCapability : DeploymentCapability
    {
        /// <summary>
        /// This protocol name is compared, by exact case-sensitive equality, against the web
        /// receiver's authentication methods and the store's protocol choices. The capability
        /// itself is reported under the separate name below.
        /// </summary>
        public const string AuthenticationProtocolName = "GallaVik";
        public const string AuthenticationProtocolCapabilityName = "Authentication-GallaVik";

        /// <summary>
        /// Only the name is set and no properties are added, so the presence of this capability in
        /// a list carries the whole meaning.
        /// </summary>
        public GallaVikAuthenticationCapability()
        {
            this.name = AuthenticationProtocolCapabilityName;
        }
    }
    
    /// <summary>
    /// Provides the <see cref="DeploymentCapability"/> for GallaVikAuthentication CONSUMER subscriptions
    /// </summary>
    public class GallaVikAuthenticationReceiverWebCapabilityVisitor : IReceiverWebCapabilityVisitor
    {
        /// <summary>
        /// Returns a capability only when the consumer service has at least one trusted issuer and
        /// the web receiver's authentication methods include the GallaVik name. Otherwise it
        /// returns null, which SdkDeploymentDataProvider drops with WhereNotNull.
        /// </summary>
        public DeploymentCapability GetCapability(IFrameworkManagement management, StoreService store, WebReceiverService rfwService)
        {
            if (rfwService.ConsumerService.TrustedIssuers.Count > 0)
            {
                // FirstOrDefault over strings yields null when no method matches, and the null
                // check below relies on that.
                var method = rfwService.WebReceiver.ServerSettings.Authentication.Methods.FirstOrDefault(a => a == GallaVikAuthenticationCapability.AuthenticationProtocolName);

                if (method != null)
                {
                    return new GallaVikAuthenticationCapability();
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Provides the <see cref="DeploymentCapability"/> for GallaVikAuthentication
    /// </summary>
    public class GallaVikAuthenticationStoreCapabilityVisitor : IStoreCapabilityVisitor
    {
        /// <summary>
        /// Returns a capability only when the store has an authentication service and that service
        /// lists a GallaVik protocol choice that is enabled. A missing service, a missing choice or
        /// a disabled choice all give null.
        /// </summary>
        public DeploymentCapability GetCapability(IFrameworkManagement management, StoreService store)
        {
            var manager = new StoreManagement(management);
            var authService = manager.GetStoreAuthenticationService(store);

            if (authService != null)
            {
                // Matches by name only. If several choices share the name, only the first one's
                // Enabled flag is checked.
                var protocol = authService.Authentication.ProtocolChoices.FirstOrDefault(apc => apc.Name == GallaVikAuthenticationCapability.AuthenticationProtocolName);

                if (protocol != null && protocol.Enabled)
                {
                    return new GallaVikAuthenticationCapability();
                }
            }

            return null;
        }
    }
}
