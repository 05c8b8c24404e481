namespace Obrotro.StoreFront.ConfigurationManager.Factory
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.StoreFront.Model.AGServices;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;

    /// <summary>
    /// Reads the StoreFront web services of one IIS site: the web applications of that site (or,
    /// through GetRootConfigBasedFeatures, those holding a feature of the given type).
    /// </summary>
    public abstract class WebServiceFactoryBase : IConfigBasedFeatureFactory
    {
        protected WebServiceFactoryBase(Guid featureType, long siteId)
        {
            this.FeatureType = featureType;
            this.SiteId = siteId;
        }

        public Guid FeatureType { get; private set; }

        public long SiteId { get; private set; }

        // When set, only the web application at this virtual path (compared ignoring case) is read.
        public string VirtualPath { get; set; }

        // A site id of -1 reads the services of every site.
        public bool ShouldProcess(IFeatureInstance featureInstance)
        {
            var webApplication = featureInstance as IWebApplicationInstance;
            return webApplication != null && (this.SiteId == -1 || webApplication.SiteId == this.SiteId)
                && (this.VirtualPath == null || string.Equals(webApplication.VirtualPath, this.VirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        public ConfigBasedFeature Get(IFeatureInstance featureInstance, Configuration configuration)
        {
            var webApplication = (IWebApplicationInstance)featureInstance;
            return this.Create(webApplication, configuration, featureInstance.TenantId, featureInstance.Id, featureInstance.Data);
        }

        protected abstract ConfigBasedFeature Create(IWebApplicationInstance webApplication, Configuration configuration, Guid tenantId, Guid featureInstanceId, Dictionary<string, string> featureData);
    }

    public class StoreFrontWebServiceFactory : WebServiceFactoryBase
    {
        public StoreFrontWebServiceFactory(long siteId) : base(FeatureConstants.WebApplicationFeatureType, siteId) { }

        protected override ConfigBasedFeature Create(IWebApplicationInstance app, Configuration configuration, Guid tenantId, Guid id, Dictionary<string, string> data)
        {
            return new StoreFrontWebService(app.SiteId, app.VirtualPath, app.ServiceFriendlyName, configuration, tenantId, id, data);
        }
    }

    public class StoreServiceFactory : WebServiceFactoryBase
    {
        public StoreServiceFactory(long siteId) : base(FeatureConstants.StoreFeatureType, siteId) { }

        protected override ConfigBasedFeature Create(IWebApplicationInstance app, Configuration configuration, Guid tenantId, Guid id, Dictionary<string, string> data)
        {
            return new StoreService(app.SiteId, app.VirtualPath, app.ServiceFriendlyName, configuration, tenantId, id, data);
        }
    }

    public class RoamingServiceFactory : WebServiceFactoryBase
    {
        public RoamingServiceFactory(long siteId) : base(FeatureConstants.RoamingFeatureType, siteId) { }

        public RoamingServiceFactory() : this(-1) { }

        protected override ConfigBasedFeature Create(IWebApplicationInstance app, Configuration configuration, Guid tenantId, Guid id, Dictionary<string, string> data)
        {
            return new RoamingService(app.SiteId, app.VirtualPath, app.ServiceFriendlyName, configuration, tenantId, id, data);
        }
    }

    public class PnaRedirectServiceFactory : WebServiceFactoryBase
    {
        public PnaRedirectServiceFactory(long siteId) : base(FeatureConstants.PnaProtocolRedirectFeatureType, siteId) { }

        protected override ConfigBasedFeature Create(IWebApplicationInstance app, Configuration configuration, Guid tenantId, Guid id, Dictionary<string, string> data)
        {
            return new PnaRedirectService(app.SiteId, app.VirtualPath, app.ServiceFriendlyName, configuration, tenantId, id, data);
        }
    }

    public class AGServicesServiceFactory : WebServiceFactoryBase
    {
        public AGServicesServiceFactory(long siteId) : base(FeatureConstants.AGServicesFeatureType, siteId) { }

        protected override ConfigBasedFeature Create(IWebApplicationInstance app, Configuration configuration, Guid tenantId, Guid id, Dictionary<string, string> data)
        {
            return new AGServicesService(app.SiteId, app.VirtualPath, app.ServiceFriendlyName, configuration, tenantId, id, data);
        }
    }

    public class WebReceiverServiceFactory : WebServiceFactoryBase
    {
        private readonly IIISUtilities iisUtilities;

        public WebReceiverServiceFactory(IIISUtilities iisUtilities, long siteId) : base(FeatureConstants.ReceiverForWebFeatureType, siteId)
        {
            this.iisUtilities = iisUtilities;
        }

        // A web site is the site's default one when IIS redirects the site's root to it.
        protected override ConfigBasedFeature Create(IWebApplicationInstance app, Configuration configuration, Guid tenantId, Guid id, Dictionary<string, string> data)
        {
            var defaultWebsite = string.Equals(this.iisUtilities.GetDefaultIISSite(app.SiteId), app.VirtualPath, StringComparison.OrdinalIgnoreCase);
            return new WebReceiverService(app.SiteId, app.VirtualPath, app.ServiceFriendlyName, configuration, tenantId, id, data, true, defaultWebsite);
        }
    }
}
