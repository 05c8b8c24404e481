namespace Obrotro.StoreFront.ConfigurationManager.Factory
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Model;

    /// <summary>
    /// Reads the Authentication services of one IIS site (-1: every site), optionally only the one
    /// at VirtualPath (compared ignoring case; null: every path).
    /// </summary>
    public class AuthenticationServiceFactory : WebServiceFactoryBase, StoreFrontConfiguration.Interfaces.IConfigBasedFeatureFactory
    {
        public AuthenticationServiceFactory(long siteId) : base(FeatureConstants.AuthenticationFeatureType, siteId) { }

        public string VirtualPath { get; set; }

        public new bool ShouldProcess(IFeatureInstance featureInstance)
        {
            var webApplication = featureInstance as IWebApplicationInstance;
            return webApplication != null && (this.SiteId == -1 || webApplication.SiteId == this.SiteId)
                && (this.VirtualPath == null || string.Equals(webApplication.VirtualPath, this.VirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        protected override ConfigBasedFeature Create(IWebApplicationInstance app, Configuration configuration, Guid tenantId, Guid id, Dictionary<string, string> data)
        {
            return new AuthenticationService(app.SiteId, app.VirtualPath, app.ServiceFriendlyName, configuration, tenantId, id, data);
        }
    }
}
