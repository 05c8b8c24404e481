/*
 * Lists the absolute URL of the Explicit JSON authentication endpoint for every store on every
 * site, paired with the store itself. GetEndpoints fetches the sites once and collects their store
 * services. For each store it finds the store's site and combines that site's host base URL with
 * the store's authentication service path plus /ExplicitJson. CmdletToggleName ties the cmdlet to
 * the ExplicitJson feature toggle. Any error is logged and reported as a non-terminating error,
 * and no partial list is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Authentication.Explicit.Cmdlets
{
    [CmdletDescription("Gets store information as well as the Explicit Json service endpoint URL for each store.",
        "Gets the store infomration as well as the auth service endpoint URL for each store as an array.")]
    [CmdletExample(ExampleName = "Get the Explicit Json service URL for all stores",
        ExampleCommand = @"Get-STFExplictJsonEndpoints",
        ExampleRemarks =
            "In this example there are two stores and the Explicit JSON auth URL is returned with each store.\r\n" +
            "To get further information on the Authentication Service for a store use the Get-STFAuthenticationService cmdlet.",
        ExampleOutput =
            @"
ExplicitJsonEndPointUrl                                     Store                  
-----------------------                                     -----                  
https://storefront1.example/Obrotro/storeAuth/ExplicitJson   store: /Obrotro/store   
https://storefront1.example/Obrotro/store2Auth/ExplicitJson  store2: /Obrotro/store2")]
    [Cmdlet(VerbsCommon.Get, "STFExplictJsonEndPoints", SupportsShouldProcess = false,
            ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(ExplicitJsonEndPoint[]))]
    public class GetExplictJsonEndpoints : SDKCmdletBase
    {
        private const string Noun = "ExplictJsonEndPoints";

        protected override string CmdletToggleName
        {
            get { return ExplicitJsonConstants.FeatureToggleName; }
        }

        protected override void ProcessRecord()
        {
            try
            {
                var endPoints = GetEndpoints();
                // The array is written as one pipeline object, which matches the declared
                // ExplicitJsonEndPoint[] output type. With no stores it is an empty array.
                WriteObject(endPoints);
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.ExplicitAuthentication, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        private ExplicitJsonEndPoint[] GetEndpoints()
        {
            var sites = FrameworkManagement.GetSites();
            // The same site list is reused for the URL lookup, so the SiteId of each store must
            // appear in it.
            var stores = GetStoreServices(sites);

            var jsonAuthEndpoints = new List<ExplicitJsonEndPoint>();
            foreach (var storeService in stores)
            {
                string jsonEndPointUrl = GetJsonEndPointUrlForStoreService(storeService, sites);
                var jsonAuthNHelper = new ExplicitJsonEndPoint(jsonEndPointUrl, storeService);
                jsonAuthEndpoints.Add(jsonAuthNHelper);
            }
            return jsonAuthEndpoints.ToArray();
        }

        static string GetJsonEndPointUrlForStoreService(StoreService s, List<Site> sites)
        {
            // If no site matches, storeSite is null and building the Uri below throws, which ends
            // the whole call through the catch in ProcessRecord.
            var storeSite = sites.FirstOrDefault(site => { return site.SiteId == s.SiteId; });
            var authServiceVirtualPath = s.AuthenticationServiceVirtualPath;
            // The relative path starts with a slash, so an authentication path of
            // "/Obrotro/storeAuth" becomes "/Obrotro/storeAuth/ExplicitJson".
            var jsonAuthPath = authServiceVirtualPath + ExplicitJsonConstants.ExplicitJsonRelativePath;
            var jsonEndPointUri = new Uri(storeSite.HostbaseUrl, jsonAuthPath);
            return jsonEndPointUri.AbsoluteUri;
        }

        private List<StoreService> GetStoreServices(List<Site> sites)
        {
            var stores = new List<StoreService>();
            foreach (var site in sites)
            {
                var storeFactory = new StoreServiceFactory(site.SiteId);
                // Each feature is cast directly to StoreService, so an item of any other type
                // throws InvalidCastException and no endpoints are returned.
                FrameworkManagement.GetRootConfigBasedFeatures(storeFactory).
                            ForEach(delegate(ConfigBasedFeature s) { stores.Add((StoreService)s); });
            }
            return stores;
        }
    }
}
