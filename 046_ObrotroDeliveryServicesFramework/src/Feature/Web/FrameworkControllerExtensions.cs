/*
 * Finds the feature instance of the web application class that is bound to a given IIS site ID and
 * virtual path. It scans every instance the controller returns for that class and matches two
 * entries of each instance's data dictionary.
 */
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Feature.Web
{
    public static class FrameworkControllerExtensions
    {
        public static IFeatureInstance FindWebAppInstance(this IFrameworkController frameworkController, string siteId, string virtualPath)
        {
            if (String.IsNullOrEmpty(siteId))
            {
                throw new ArgumentNullException("siteID");
            }

            if (String.IsNullOrEmpty(virtualPath))
            {
                throw new ArgumentNullException("virtualPath");
            }

            IList<IFeatureInstance> webApplicationInstances =
                frameworkController.GetInstancesOfClass(WebApplicationConstants.WebApplicationClassID);

            if (webApplicationInstances != null && webApplicationInstances.Count > 0)
            {
                foreach (IFeatureInstance webApplicationInstance in webApplicationInstances)
                {
                    // Instances with null data, or without either key, are skipped. The first
                    // instance whose SiteID and VirtualPath both match is returned, so any later
                    // duplicate is never seen. The keys are the same strings as
                    // WebApplicationConstants.SiteIDKey and VirtualPathKey.
                    if (webApplicationInstance != null &&
                       webApplicationInstance.Data != null &&
                       DataValueEquals(webApplicationInstance.Data, "SiteID", siteId) &&
                       DataValueEquals(webApplicationInstance.Data, "VirtualPath", virtualPath))
                    {
                        return webApplicationInstance;
                    }
                }
            }
            // Null means nothing matched, including when the controller returns null or an empty
            // list.
            return null;
        }

        /// <summary>
        /// Compares ignoring case under the current culture, so virtualPath "/Shop" matches a
        /// stored "/shop". A missing key counts as no match rather than throwing.
        /// </summary>
        private static bool DataValueEquals(IDictionary<string, string> data, string key, string value)
        {
            return data.ContainsKey(key) && string.Compare(value, data[key], true) == 0;
        }
        
    }
}
