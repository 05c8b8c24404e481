using System;
using System.Collections.Generic;

using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;

namespace Obrotro.DeliveryServices.ConfigurationApi.Data.Unauthenticated
{
    /// <summary>
    /// One web access site in the anonymous view, holding only its id, URL and capabilities.
    /// </summary>
    [Serializable]
    public class UnauthenticatedReceiverWebSummary
    {
        /// <summary>
        /// The unique identifier for the Receiver for Web.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Receiver for Web URL.
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// The list of Receiver for Web capabilities.
        /// </summary>
        public List<DeploymentCapability> capabilities { get; set; }        
    }

    /// <summary>
    /// The site element type is a parameter so that the signed-in store can reuse these fields
    /// while listing the richer site type.
    /// </summary>
    [Serializable]
    public class UnauthenticatedStoreSummary<TRfWSummary> where TRfWSummary : class
    {
        /// <summary>
        /// The unique identifier of for the store.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// The public facing URL for the store.
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// The store name.
        /// </summary>
        public string storeName { get; set; }

        /// <summary>
        /// The list of capabilities for this component.
        /// </summary>
        public List<DeploymentCapability> capabilities { get; set; }

        /// <summary>
        /// The list of associated receiver for web sites.
        /// </summary>
        public List<TRfWSummary> receiverForWebSites { get; set; }
    }

    /// <summary>
    /// The constructor sets both members, so a new summary never serializes capabilities or the
    /// account service URL as null.
    /// </summary>
    [Serializable]
    public class UnauthenticatedDeploymentSummary
    {
        /// <summary>
        /// A fresh deployment starts with no capabilities and an empty account service URL.
        /// </summary>
        public UnauthenticatedDeploymentSummary()
        {
            capabilities = new List<DeploymentCapability>();
            accountServiceUrl = string.Empty;
        }

        /// <summary>
        /// The list of capabilities this deployment supports.
        /// </summary>
        public List<DeploymentCapability> capabilities { get; set; }

        /// <summary>
        /// The url half of the account service to anonymously connect to and create an account.
        /// </summary>
        public string accountServiceUrl { get; set; }
    }

    /// <summary>
    /// Root of the anonymous view; the constructor always creates storefront and stores, so a new
    /// summary can be filled without null checks.
    /// </summary>
    [Serializable]
    public class UnauthenticatedSummary
    {
        public UnauthenticatedSummary() 
        {
            storefront = new UnauthenticatedDeploymentSummary();
            stores = new List<UnauthenticatedStoreSummary<UnauthenticatedReceiverWebSummary>>();
        }

        /// <summary>
        /// Deployment level components.
        /// </summary>
        public UnauthenticatedDeploymentSummary storefront { get; set; }
        
        /// <summary>
        /// The list of configured unauthenticated stores for this deployment.
        /// </summary>
        public List<UnauthenticatedStoreSummary<UnauthenticatedReceiverWebSummary>> stores { get; set; }
    }
}
