namespace Obrotro.StoreFront.Cloud.Authorization
{
    using System;
    using System.Configuration;
    using System.Linq;

    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;
    using Obrotro.StoreFront.Model;


    /// <summary>
    /// The <see cref="IConfigBasedFeatureFactory"/> implementation for Cloud Service Authorization.
    /// </summary>
    public class CloudServiceAuthorizationFactory : IConfigBasedFeatureFactory
    {
        /// <summary>
        /// Gets the web application virtual path.
        /// </summary>
        public string VirtualPath { get; private set; }

        /// <summary>
        /// Gets the web application site ID.
        /// </summary>
        public long SiteId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudServiceAuthorizationFactory"/> class.
        /// </summary>
        /// <param name="siteId">The site ID.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="frameworkManagement">The <see cref="IFrameworkManagement"/> instance.</param>
        public CloudServiceAuthorizationFactory(long siteId, string virtualPath, IFrameworkManagement frameworkManagement)
        {
            SiteId = siteId;
            VirtualPath = virtualPath;
            FrameworkManagement = frameworkManagement;
        }

        private IFrameworkManagement FrameworkManagement { get; set; }

        /// <summary>
        /// Gets the <see cref="IConfigBasedFeature"/> type <see cref="Guid"/>.
        /// </summary>
        public Guid FeatureType
        {
            get { return CloudServiceAuthorizationInstaller.FeatureTypeGuid; }
        }

        /// <summary>
        /// Determines whether the specified feature instance should be processed.
        /// </summary>
        /// <param name="featureInstance">The feature instance.</param>
        /// <returns>True, if it should be processed, otherwise False.</returns>
        public bool ShouldProcess(IFeatureInstance featureInstance)
        {
            // Instances that are not web applications are never processed.
            var webAppFeature = featureInstance as IWebApplicationInstance;

            // The site id must match exactly, while the virtual path match ignores case, so
            // "/Store" and "/store" are the same application.
            return webAppFeature != null && 
                webAppFeature.SiteId == SiteId &&
                webAppFeature.VirtualPath.Equals(VirtualPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the applicable <see cref="IConfigBasedFeature"/> from the specified feature instance.
        /// </summary>
        /// <returns>
        /// The <see cref="IConfigBasedFeature"/> instance.
        /// </returns>
        /// <param name="featureInstance">The feature instance.</param>
        /// <param name="configuration">The configuration that should be read for the returned <see cref="IConfigBasedFeature" /> instance.</param>
        public ConfigBasedFeature Get(IFeatureInstance featureInstance, Configuration configuration)
        {
            // This cast is to the concrete WebApplicationInstance, stricter than the interface
            // check in ShouldProcess; other implementations yield null.
            var webAppFeature = featureInstance as WebApplicationInstance;
            if (webAppFeature == null)
            {
                return null;
            }

            // Only the first Cloud Service Authorization instance under the web application is
            // used; any further ones are ignored.
            IFeatureInstance subFeatureInstance = FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass(webAppFeature, CloudServiceAuthorizationInstaller.FeatureTypeGuid).FirstOrDefault();
            if (subFeatureInstance == null)
            {
                return null;    // not configured - no Cloud Service Authorization for this web application
            }

            // The tenant and root id come from the web application instance, while the feature id
            // comes from the sub-instance found above.
            var cloudAuth = new CloudServiceAuthorizationSettings(webAppFeature.SiteId, webAppFeature.VirtualPath, configuration, featureInstance.TenantId, featureInstance.Id, subFeatureInstance.Id);
            return cloudAuth;
        }
    }
}
