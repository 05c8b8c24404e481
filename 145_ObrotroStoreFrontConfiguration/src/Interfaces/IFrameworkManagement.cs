/*
 * Declares the contract for reading and changing delivery-services framework state: host base
 * URLs, cluster and IIS site identifiers, framework properties, feature classes and config-based
 * features, plus a set of sites keyed by a long id. Every config-based feature lookup takes a
 * factory argument. It exposes the underlying framework controller and an exception callback that
 * can be reassigned.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    public interface IFrameworkManagement
    {
        IFrameworkController FrameworkController { get; }
        Action<Exception> ExceptionHandler { get; set; }

        Uri GetDefaultHostBaseUrl();

        Guid GetClusterId();

        FeatureClass GetOrInstallClass(Guid featureConstant, string packageName);

        long GetDefaultIISSiteID();

        void SetFrameworkProperty(string name, string propertyValue);

        ConfigBasedFeature GetConfigBasedFeature(IConfigBasedFeatureFactory factory);
        List<ConfigBasedFeature> GetConfigBasedFeatures(IConfigBasedFeatureFactory factory);
        List<ConfigBasedFeature> GetRootConfigBasedFeatures(IConfigBasedFeatureFactory factory);

        void AddSite(long siteId, string hostbaseUrl, string customerId);
        Site GetSite(long siteId);
        /// <summary>
        /// Unlike AddSite, the customer id may be omitted here and then defaults to null.
        /// </summary>
        void SetSite(long siteId, string hostbaseUrl, string cuatomerId = null);
        List<Site> GetSites();
        void RemoveSite(long siteId);

        bool IsFeatureDeployed(Guid featureClass);
    }
}
