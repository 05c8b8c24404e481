using System;
using System.Collections.Generic;

using Obrotro.DeliveryServices.ConfigurationApi.Data.Unauthenticated;
using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;

namespace Obrotro.DeliveryServices.ConfigurationApi.Data.Authenticated
{
    /// <summary>
    /// A ticketing authority entry configured on a gateway; url and id are free strings with no
    /// checking here.
    /// </summary>
    [Serializable]
    public class GatewaySta
    {
        /// <summary>
        /// STA URL
        /// </summary>
        public string url { get; set; }
        
        /// <summary>
        /// STA identifier
        /// </summary>
        public string id { get; set; }
    }

    /// <summary>
    /// All members start out null, including both lists, because this class has no constructor.
    /// </summary>
    [Serializable]
    public class GatewaySummary
    {
        /// <summary>
        /// The Gateway's unique identifier.
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// The Gateway's GSLB URL (if any)
        /// </summary>
        public string gslbUrl { get; set; }

        /// <summary>
        /// The Gateway's reported VIP
        /// </summary>
        public string vip { get; set; }

        /// <summary>
        /// The gateway name shown to users, stored as given.
        /// </summary>
        public string displayName { get; set; }

        /// <summary>
        /// List of configured STAs on the Gateway
        /// </summary>
        public List<GatewaySta> stas { get; set; }

        /// <summary>
        /// The mode the Gateway is in, ie: "Proxy" vs. "Appliance"
        /// </summary>
        public string gatewayMode { get; set; }

        /// <summary>
        /// The gateway edition, ie: "Standard" or "Enterprise" 
        /// </summary>
        public string gatewayEdition { get; set; }

        /// <summary>
        /// The "Authentication" mode the gateway is configured in, ie:"On-Premises" or "Cloud"
        /// </summary>
        public string gatewayAuthType { get; set; }

        /// <summary>
        /// List of thumbprints for all certificates bound to this gateway
        /// </summary>
        public List<string> certThumbprints { get; set; }
    }

    /// <summary>
    /// Root of the signed-in view; unlike UnauthenticatedSummary it has no constructor, so
    /// storefront and stores stay null until assigned.
    /// </summary>
    [Serializable]
    public class AuthenticatedSummary
    {
        /// <summary>
        /// Represents deployment level components.
        /// </summary>
        public AuthenticatedDeploymentSummary storefront { get; set; }
        
        /// <summary>
        /// The list of configured stores for this deployment.
        /// </summary>
        public List<AuthenticatedStoreSummary> stores { get; set; }
    }
    
    /// <summary>
    /// Adds the enabled sign-in methods to the anonymous site fields; the spelling of the property
    /// name becomes its serialized key, so renaming it changes the data shape.
    /// </summary>
    [Serializable]
    public class AuthenticatedReceiverWebSummary : UnauthenticatedReceiverWebSummary
    {
        public List<AuthenticationMethod> enalbedAuthenticationMethods { get; set; }
    }

    /// <summary>
    /// Fixes the site type to the signed-in site, so receiverForWebSites holds
    /// AuthenticatedReceiverWebSummary items.
    /// </summary>
    [Serializable]
    public class AuthenticatedStoreSummary : UnauthenticatedStoreSummary<AuthenticatedReceiverWebSummary>
    {
        /// <summary>
        /// The list of associated gateways.
        /// </summary>
        public List<GatewaySummary> gateways { get; set; }
        
        /// <summary>
        /// All authentication methods enabled for the store.
        /// </summary>
        public List<AuthenticationMethod> enabledAuthenticationMethods { get; set; }

        /// <summary>
        /// The list of zones this store component belongs to.
        /// </summary>
        public List<string> zones { get; set; }
    }

    /// <summary>
    /// Inherits the base constructor, so capabilities and accountServiceUrl are set, but servers
    /// stays null.
    /// </summary>
    [Serializable]
    public class AuthenticatedDeploymentSummary : UnauthenticatedDeploymentSummary
    {
        /// <summary>
        /// The list of servers in this deployment.
        /// </summary>
        public List<DeploymentServer> servers { get; set; }
    }
}
