/*
 * Fills a configuration section's service URLs from remote discovery and endpoints services, once
 * per section. StartDiscovery queues the work on the thread pool and only traces failures; the
 * public RunDiscovery overloads run on the caller's thread and let exceptions through. The work
 * has three steps in order. The discovery document gives the auth and store endpoints URLs, the
 * store endpoints list gives the resources, sessions and data store URLs, and the auth endpoints
 * list gives the token URLs. Configuration must have stored the section before any entry point
 * runs.
 */
using System.Threading;
using Obrotro.Web.DeliveryServicesProxy.Config;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.DeliveryServices.Mvc.Contract;
using Obrotro.DeliveryServicesClients.Discovery;
using Obrotro.DeliveryServicesClients.Endpoints;
using System.Diagnostics;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
	[System.ComponentModel.Localizable(false)]
    public class Discovery
    {
        /// <summary>
        /// Uses the same trace source name as Configuration, so one trace setup in config governs
        /// both classes.
        /// </summary>
        private static readonly TraceSource ConfigTraceSource = new TraceSource("Obrotro.Web.Receiver.Configuration");

        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(ConfigTraceSource);

        public static void StartDiscovery()
        {
            // The section is read here on the calling thread and passed to the worker as state, so
            // the worker never reads the stored configuration itself.
            ThreadPool.QueueUserWorkItem(DiscoveryThreadFunction, Configuration.GetConfiguration());
        }

        private static void DiscoveryThreadFunction(object obj)
        {
            try
            {
                RunDiscovery((WebReceiverConfigSection)obj, new DiscoveryClient(), new EndpointsClient());
            }
            catch (Exception ex)
            {
                // Errors are traced as warnings and swallowed, because an exception escaping a
                // thread-pool callback would end the process.
                ConfigTraceSource.TraceEvent(TraceEventType.Warning, 0, @"Exception occurred while running discovery in background thread:");
                ConfigTraceSource.TraceData(TraceEventType.Warning, 0, ex);
            }
        }

        public static void RunDiscovery()
        {
            RunDiscovery(Configuration.GetConfiguration(), new DiscoveryClient(), new EndpointsClient());
        }

        /// <summary>
        /// Both clients are checked for null before the stored configuration is read.
        /// </summary>
        public static void RunDiscovery(DiscoveryClient discoClient, EndpointsClient endpointsClient)
        {
            if (discoClient == null)
            {
                throw new ArgumentNullException("discoClient");
            }

            if (endpointsClient == null)
            {
                throw new ArgumentNullException("endpointsClient");
            }

            RunDiscovery(Configuration.GetConfiguration(), discoClient, endpointsClient);
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so background and foreground runs
        /// happen one at a time. The second caller then finds EndpointsInitialized set and returns
        /// without making the requests again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static void RunDiscovery(WebReceiverConfigSection configSection, DiscoveryClient discoClient, EndpointsClient endpointsClient)
        {
            // The flag is set only after all three steps succeed. If any step fails it stays
            // false, and the next call starts over, repeating even the steps that had worked.
            if (!configSection.ServerSettings.EndpointsInitialized)
            {
                ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Loading endpoints.");
                // The order matters: discovery sets the store and auth endpoints URLs that the
                // next two steps read.
                AppendConfigurationFromDiscoveryService(configSection, discoClient);
                AppendConfigurationFromEndpointsService(configSection, endpointsClient);
                AppendConfigurationFromAuthEndpointsService(configSection, endpointsClient);
                configSection.ServerSettings.EndpointsInitialized = true;
                ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Complete loading endpoints.");
            }
        }

        private static void AppendConfigurationFromDiscoveryService(WebReceiverConfigSection section, DiscoveryClient client)
        {
            // A registered ICloudCustomer switches to customer mode, where the discovery host
            // comes from the customer's StoreFront domain and the checks below are skipped.
            ICloudCustomer customerDetails = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            if(customerDetails == null)
            {
                // Without a customer, discovery may be skipped only when a store endpoints URL or
                // a resources URL is set. With none of the three set, it throws.
                if (section.ServerSettings.DiscoveryService == null || string.IsNullOrEmpty(section.ServerSettings.DiscoveryService.Url))
                {
                    if (section.ServerSettings.StoreEndpointsService == null || string.IsNullOrEmpty(section.ServerSettings.StoreEndpointsService.Url))
                    {
                        if (string.IsNullOrEmpty(section.ServerSettings.ResourcesService.Url))
                        {
                            Logger.LogMissingDiscoveryServiceUrl();
                            // This is thrown outside the try block below, so it reaches the caller
                            // without being wrapped.
                            throw new DiscoveryServiceUrlNotDefinedException();
                        }
                    }
                }
            }
            try
            {                                                
                // Discovery is contacted only when there is a customer or a discovery URL.
                // Otherwise the method returns, leaving the configured URLs as they are.
                if (customerDetails != null || (section.ServerSettings.DiscoveryService != null && !string.IsNullOrEmpty(section.ServerSettings.DiscoveryService.Url)))
                {
                    string discoveryServiceUrl;
                    if (customerDetails != null)
                    {
                        var configuredUri = new Uri(section.ServerSettings.DiscoveryService.Url);
                        discoveryServiceUrl = string.Format("{0}{1}{2}{3}", configuredUri.Scheme, Uri.SchemeDelimiter,
                                                            customerDetails.StoreFrontDomain, configuredUri.AbsolutePath);
                    }
                    else
                    {
                        discoveryServiceUrl = section.ServerSettings.DiscoveryService.Url;
                    }

                    DiscoveryDocument discoveryDocument = client.GetDocument(discoveryServiceUrl);
                    // Missing service entries are created so the discovered URLs have somewhere to
                    // go. Existing entries keep their other settings and only their Url is
                    // overwritten.
                    if (section.ServerSettings.AuthEndpointsService == null)
                    {
                        section.ServerSettings.AuthEndpointsService = new EndpointsService();
                    }
                    section.ServerSettings.AuthEndpointsService.Url = discoveryDocument.AuthEndpoints;
                    if (section.ServerSettings.StoreEndpointsService == null)
                    {
                        section.ServerSettings.StoreEndpointsService = new EndpointsService();
                    }
                    section.ServerSettings.StoreEndpointsService.Url = discoveryDocument.StoreEndpoints;
                    // The service record is kept as raw XML text.
                    section.ServerSettings.ServiceRecord = discoveryDocument.ServiceRecord.OuterXml;
                }
            }
            catch (Exception ex)
            {
                // Every failure while fetching or reading the document is wrapped, so callers see
                // one exception type for this step.
                throw new DiscoveryServiceException(ex);
            }
        }

        /// <summary>
        /// Runs last, because it needs the auth endpoints URL that discovery set or that web.config
        /// supplied.
        /// </summary>
        private static void AppendConfigurationFromAuthEndpointsService(WebReceiverConfigSection section, EndpointsClient client)
        {
            if (section.ServerSettings.AuthEndpointsService == null || string.IsNullOrEmpty(section.ServerSettings.AuthEndpointsService.Url))
            {
                Logger.LogMissingAuthEndpointsServiceUrl();
                throw new AuthEndpointsServiceUrlNotDefinedException();
            }
            try
            {
                string authEndpointsServiceUrl = section.ServerSettings.AuthEndpointsService.Url;
                EndpointsDto authEndpointsList = client.List(authEndpointsServiceUrl);                
                // Ids that are not found give null URLs rather than an error. Both token entries
                // are replaced with new objects.
                section.ServerSettings.TokenService = new ServiceEndpoint(){ Url = GetValueFromEndpoint(authEndpointsList, AuthEndPointsConstants.TOKEN_SERVICE)};
                section.ServerSettings.TokenValidationService = new ServiceEndpoint (){ Url = GetValueFromEndpoint(authEndpointsList, AuthEndPointsConstants.TOKEN_VALIDATION_SERVICE)};
            }                
            catch (Exception ex)
            {
                throw new AuthEndpointsServiceException(ex);
            }
        }

		/// <summary>
		/// Needs a store endpoints URL, whether configured or discovered. If only a resources URL
		/// was configured and discovery was skipped, this step throws.
		/// </summary>
		private static void AppendConfigurationFromEndpointsService(WebReceiverConfigSection section, EndpointsClient client)
        {
            if (section.ServerSettings.StoreEndpointsService == null || string.IsNullOrEmpty(section.ServerSettings.StoreEndpointsService.Url))
            {
                Logger.LogMissingEndpointsServiceUrl();
                throw new EnpointsServiceUrlNotDefinedException();
            }
            try
            {
                if (section.ServerSettings.StoreEndpointsService != null && !string.IsNullOrEmpty(section.ServerSettings.StoreEndpointsService.Url))
                {
                    string endpointsServiceUrl = section.ServerSettings.StoreEndpointsService.Url;
                    EndpointsDto endpointsList = client.List(endpointsServiceUrl);
                    // Overwrites the resources URL with the auto-provision entry, keeping the
                    // existing ResourcesService object.
                    section.ServerSettings.ResourcesService.Url = GetValueFromEndpoint(endpointsList, EndPointsConstants.LIST_RESOURCES_WITH_AUTO_PROVISION);
                    // The sessions and data store entries are replaced with new objects, so
                    // settings other than these URLs are not carried over.
                    section.ServerSettings.SessionsService = new SessionsService()
                    {
                        ListAvailableSessionsUrl = GetValueFromEndpoint(endpointsList, EndPointsConstants.LIST_SESSIONS),
                        DisconnectSessionUrl = GetValueFromEndpoint(endpointsList, EndPointsConstants.DISCONNECT_SESSIONS),
                        LogoffSessionUrl = GetValueFromEndpoint(endpointsList, EndPointsConstants.LOGOFF_SESSIONS)
                    };
                    section.ServerSettings.DataStoreService = new DataStoreService()
                    {
                        DataStoreCreateUrl = GetValueFromEndpoint(endpointsList, EndPointsConstants.DATA_STORE_CREATE),
                        DataStoreRetrieveUrl = GetValueFromEndpoint(endpointsList, EndPointsConstants.DATA_STORE_RETRIEVE),
                        DataStoreUpdateUrl = GetValueFromEndpoint(endpointsList, EndPointsConstants.DATA_STORE_UPDATE)
                    };
                }
            }
            catch (Exception ex)
            {
                throw new EndpointsServiceException(ex);
            }
        }

        /// <summary>
        /// Returns the URL of the first endpoint whose Id matches, ignoring case. It returns null
        /// when no Id matches or the matching Url is null.
        /// </summary>
        private static string GetValueFromEndpoint(EndpointsDto endpointsList, string property)
        {
            var endpoint = endpointsList.Endpoints.FirstOrDefault(prop => prop.Id.Equals(property, StringComparison.OrdinalIgnoreCase));
            if (endpoint == null || endpoint.Url == null)
            {
                return null;
            }
            string url = Regex.Replace(endpoint.Url, @"{.*}", "").TrimEnd(new char[] { '/' });
            return url;
        }            
    }
}
