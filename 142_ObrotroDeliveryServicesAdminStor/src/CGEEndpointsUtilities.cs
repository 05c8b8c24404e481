/*
 * Works out the base URL of the first AppController farm in a store's farmset and then either sets
 * or removes the store's Cloud Gateway Enterprise endpoints. UpdateCGEEndpoints is the entry
 * point. It calls GetCGEServerBaseUrl, which picks the farm through GetAppControllerFarm and
 * builds the URL through GetServerUrl. A null result at either step makes the update remove the
 * endpoints instead of setting them.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Properties;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell
{
    public class CGEEndpointsUtilities
    {
        public static void UpdateCGEEndpoints(IISSiteDetails storeSiteDetails, IStoresBL storesBL, Farmset farmset)
        {
            // This is null when the farmset has no AppController farm, or when that farm has no
            // non-empty server entry.
            var appControllerBaseUrl = GetCGEServerBaseUrl(storeSiteDetails.FriendlyName, farmset);
            if (!string.IsNullOrEmpty(appControllerBaseUrl))
            {
                Logger.TraceInfo("CGEEndpointsUtilities: Ensuring Cloud Gateway Enterprise endpoints are present");
                storesBL.SetDSCGEEndpoints(storeSiteDetails, appControllerBaseUrl);
            }
            else
            {
                Logger.TraceInfo("CGEEndpointsUtilities: Ensuring Cloud Gateway Enterprise endpoints are present");
                storesBL.RemoveDSCGEEndpoints(storeSiteDetails);
            }
        }

        public static string GetCGEServerBaseUrl(string storeName, Farmset farmset)
        {
            FarmSettings appcFarm = GetAppControllerFarm(storeName, farmset);
            if (appcFarm == null)
            {
                return null;
            }
            string serverUrl = GetServerUrl(appcFarm);
            Logger.TraceInfo("CGEEndpointsUtilities: AppController server URL: {0}", serverUrl);
            return serverUrl;
        }

        private static string GetServerUrl(FarmSettings appcFarm)
        {
            // Blank or empty server entries are skipped, so a farm whose entries are all empty is
            // handled as having no servers.
            var server = appcFarm.Servers.FirstOrDefault(s => !string.IsNullOrEmpty(s));
            if (server == null)
            {
                Logger.TraceInfo("CGEEndpointsUtilities: AppController farm {0} has no servers, ignoring Device Enrolment", appcFarm.FarmName);
                return null;
            }

            string scheme = appcFarm.TransportType.ToString().ToLowerInvariant();
            var serverUrl = string.Format("{0}{1}{2}:{3}", scheme, Uri.SchemeDelimiter, server, appcFarm.Port);

            Logger.TraceInfo("CGEEndpointsUtilities: AppController server base url: '{0}'", serverUrl);
            return serverUrl;
        }

        private static FarmSettings GetAppControllerFarm(string storeName, Farmset farmset)
        {
            // ToList materialises the matches so the count check and FirstOrDefault below do not
            // enumerate the farms again.
            var appControllerFarms = farmset.Farms.Where(farm => farm.FarmType == FarmType.AppController).ToList();
            if (appControllerFarms.Count > 1)
            {
                var appControllerFarmNames = appControllerFarms.Select(f => f.FarmName);
                // The warning gets the store name, the farm that will be used (the first match),
                // and a comma-separated list of all matching farm names.
                Logger.TraceWarning(Resources.CGEEndpoints_MultipleAppControllersForStore, storeName, appControllerFarmNames.First(), appControllerFarmNames.ToArrayString(","));
            }

            // When several AppController farms match, the first in farmset order wins. When none
            // match, this returns null.
            return appControllerFarms.FirstOrDefault();
        }
    }
}
