/*
 * Takes a snapshot of a deployment from a framework controller: the host base URL, the IIS site
 * id, and the controller's feature classes and feature instances. All values are fixed once the
 * constructor runs.
 */
using System;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.StoreFront.Model
{
    public class StoreFrontDeployment
    {
        public Uri HostbaseUrl { get; private set; }
        public long SiteId { get; private set; }
        public bool DeploymentExists { get; private set; }
        public ReadOnlyCollection<FeatureClass> InstalledFeatureClasses { get; private set; }
        public ReadOnlyCollection<IFeatureInstance> FeatureClassInstances { get; private set; }

        public StoreFrontDeployment ( IFrameworkController frameworkController, long iisSiteId = -1, Uri hostbaseUrl = null )
        {
            HostbaseUrl = hostbaseUrl;
            // Existence comes only from whether a URL was supplied, so with the defaults (site -1,
            // null URL) the deployment reads as absent.
            DeploymentExists = hostbaseUrl != null;
            SiteId = iisSiteId;
            InstalledFeatureClasses = frameworkController.FeatureClasses;
            FeatureClassInstances = frameworkController.FeatureInstances;
        }
    }
}
