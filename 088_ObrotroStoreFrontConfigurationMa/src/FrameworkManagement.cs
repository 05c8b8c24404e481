/*
 * Wraps a framework controller to manage sites, framework properties and feature instances, and
 * turns matching feature instances into configuration models. Feature lookups filter the
 * controller's instances by class and by the factory's ShouldProcess. GetConfigFromFeature then
 * reads each instance's ConfigLocation file and hands it to the factory. A failure while reading a
 * configuration is passed to ExceptionHandler and yields null, which the list methods drop and the
 * single lookup returns. Members that use the FrameworkController property reload the controller
 * first, while the site methods and IsFeatureDeployed use the field as it stands.
 */
namespace Obrotro.StoreFront.ConfigurationManager
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Tenant;
    using Obrotro.DeliveryServices.Framework.Web.Helpers;
    using Obrotro.DeliveryServices.Framework.Web.Type;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;

    public class FrameworkManagement : IFrameworkManagement
    {
        private readonly IFrameworkController frameworkController;

        /// <summary>
        /// Receives the exceptions caught while building configuration models; when it is null they
        /// are discarded without notice.
        /// </summary>
        public Action<Exception> ExceptionHandler { get; set; }

        public FrameworkManagement(IFrameworkController frameworkController)
        {
            this.frameworkController = frameworkController;
        }

        public IFrameworkController FrameworkController
        {
            get
            {
                // Load is called on every read of this property, so each use reloads the
                // controller's state before acting on it.
                this.frameworkController.Load();
                return this.frameworkController;
            }
        }

        ///<inheritdoc />
        public FeatureClass GetOrInstallClass(Guid featureConstant, string packageName)
        {
            // Check if Framework has the feature class already
            var fClass = this.FrameworkController.GetClass(featureConstant);
            // The package is installed only when the class is missing, from PackagesPath joined
            // with packageName plus ".zip"; for example packageName "Store" gives
            // "<PackagesPath>\Store.zip".
            if (fClass == null)
            {
                // Install the package by calling InstallFeatureClassFromFile
                this.FrameworkController.InstallFeatureClassFromFile(
                    $"{Path.Combine(DSRegistry.GetRegistry().Path.PackagesPath, packageName)}.zip");

                // Check again
                fClass = this.FrameworkController.GetClass(featureConstant);
            }
            // Null if the class is still absent after the install.
            return fClass;
        }

        /// <summary>
        /// Remove a site from site detail file
        /// </summary>
        /// <param name="siteId">
        /// The site Id.
        /// </param>
        public void RemoveSite(long siteId)
        {
            this.frameworkController.RemoveSite(siteId);
        }

        /// <inheritdoc />
        public bool IsFeatureDeployed(Guid featureClass)
        {
            // Reads FeatureInstances without reloading the controller; true if any instance has
            // this class.
            return this.frameworkController.FeatureInstances.Any(inst => inst.ClassType == featureClass);
        }

        /// <inheritdoc />
        public Uri GetDefaultHostBaseUrl()
        {
            var sites = this.GetSites();
            if (sites.Any())
            {
                // The first site in the order GetSites returns, with no sorting; null is returned
                // when there are no sites.
                return sites.First().HostbaseUrl;
            }

            return null;
        }

        /// <inheritdoc />
        public Guid GetClusterId()
        {
            string clusterIdString = this.FrameworkController.GetFrameworkProperty("ClusterId");
            if (clusterIdString != null)
            {
                // The Guid constructor throws if the stored text is not a valid GUID; a missing
                // property gives Guid.Empty.
                return new Guid(clusterIdString);
            }
            
            return Guid.Empty;
        }

        /// <inheritdoc />
        public void AddSite(long siteId, string hostbaseUrl, string customerId)
        {
            var existingTenant = this.frameworkController.GetSite(siteId);
            // An existing site with this id is rejected, so unlike SetSite this method never
            // overwrites a site.
            if (existingTenant != null)
            {
                throw new Exception("StoreFront deployment already exists.");
            }

            this.frameworkController.SetSite(siteId, hostbaseUrl, customerId);
        }

        /// <inheritdoc />
        public void SetSite(long siteId, string hostbaseUrl, string cuatomerId = null)
        {
            // Writes the site details whether or not the site already exists.
            this.frameworkController.SetSite(siteId, hostbaseUrl, cuatomerId);
        }

        /// <inheritdoc />
        public Site GetSite(long siteId)
        {
            return this.frameworkController.GetSite(siteId);
        }

        /// <inheritdoc />
        public List<Site> GetSites()
        {
            return this.frameworkController.GetSites();
        }

        public long GetDefaultIISSiteID()
        {
            var sites = this.GetSites();
            if (sites.Any())
            {
                return sites.First().SiteId;
            }

            // -1 marks that no site is registered.
            return -1;
        }

        /// <summary>
        /// Sets a named framework property on the controller and then calls Save.
        /// </summary>
        public void SetFrameworkProperty(string name, string propertyValue)
        {
            this.FrameworkController.SetFrameworkProperty(name, propertyValue);
            this.FrameworkController.Save();
        }

        /// <inheritdoc />
        public ConfigBasedFeature GetConfigBasedFeature(IConfigBasedFeatureFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // A FeatureType of Guid.Empty matches every instance class. The first instance that
            // also passes ShouldProcess is used; for example, with two matching instances where
            // ShouldProcess rejects the first, the second is chosen.
            var feature = this.FrameworkController.FeatureInstances.Where(
                feat => feat.ClassType.Equals(factory.FeatureType) || factory.FeatureType == Guid.Empty)
                .FirstOrDefault(
                    factory.ShouldProcess);

            if (feature == null)
            {
                throw new FeatureInstanceNotFoundException($"Unable to find the specified StoreFront feature with Type: {factory.FeatureType}");
            }

            // Can still return null when reading or building the configuration fails, after the
            // failure has been reported to ExceptionHandler.
            return this.GetConfigFromFeature(feature, factory);
        }

        /// <inheritdoc />
        public List<ConfigBasedFeature> GetConfigBasedFeatures(IConfigBasedFeatureFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // Uses the same filter as GetConfigBasedFeature, but converts every match and drops
            // those whose configuration failed to load instead of throwing. No match gives an
            // empty list.
            return
                this.FrameworkController.FeatureInstances.Where(
                    feat =>
                    (feat.ClassType.Equals(factory.FeatureType) || factory.FeatureType == Guid.Empty)
                    && factory.ShouldProcess(feat))
                    .Select(feat => this.GetConfigFromFeature(feat, factory))
                    .Where(feat => feat != null)
                    .ToList();
        }

        /// <inheritdoc />
        public List<ConfigBasedFeature> GetRootConfigBasedFeatures(IConfigBasedFeatureFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // Here FeatureType must match exactly, with no Guid.Empty wildcard. Each match is
            // replaced by its root parent, and ShouldProcess is tested on that root. Several
            // matches that share one root produce that root more than once.
            List<ConfigBasedFeature> rootFeatures = this.FrameworkController.FeatureInstances.Where(
                feat => feat.ClassType.Equals(factory.FeatureType))
                    .Select(feat => this.FrameworkController.GetRootParentInstance(feat))
                    .Where(factory.ShouldProcess)
                    .Select(rootFeat => this.GetConfigFromFeature(rootFeat, factory))
                    .Where(rootFeat => rootFeat != null).ToList();

            // If all of the items returned are IStoreFrontWebService then order the item by SiteId, this will attempt to put
            // the first local site created at the beginning of the list when upgrading.
            if (rootFeatures.All(res => res is IStoreFrontWebService))
            {
                // All is also true for an empty list, which then yields an empty list. OrderBy is
                // stable, so entries with equal SiteId keep their order.
                return rootFeatures.Cast<IStoreFrontWebService>().OrderBy(itm => itm.SiteId).Cast<ConfigBasedFeature>().ToList();
            }

            return rootFeatures;
        }

        /// <summary>
        /// Gets the configuration from feature, abstracting away the file locations and updating the model if needed
        /// </summary>
        /// <param name="feature">
        /// The feature.
        /// </param>
        /// <param name="factory">
        /// The factory.
        /// </param>
        /// <returns>
        /// The model if found or null
        /// </returns>
        private ConfigBasedFeature GetConfigFromFeature(IFeatureInstance feature, IConfigBasedFeatureFactory factory)
        {
            try
            {
                // The ConfigLocation entry in the instance's data names the configuration file to
                // read.
                var storeConfig = ConfigurationUtil.ReadConfigurationFromFile(feature.Data["ConfigLocation"]);
                return factory.Get(feature, storeConfig);
            }
            catch (Exception exception)
            {
                // Any exception from reading the file or building the model is reported here and
                // not rethrown.
                this.LogException(exception);
            }

            return null;
        }

        private void LogException(Exception exception)
        {
            // The handler is copied to a local so that the null check and the invoke use the same
            // delegate.
            var handler = this.ExceptionHandler;
            handler?.Invoke(exception);
        }
    }
}
