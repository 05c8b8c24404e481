/*
 * Reads the CAS settings once, in the static constructor, from the Roaming web configuration and
 * the dazzleResources section, and treats CAS as enabled only when every check in the loader
 * passes. RegisterComponents builds the shared CAS service client and puts it and a ticket-service
 * factory into the Windsor container. Initialize maps the ticket/cas route, lists it as an
 * endpoint and starts two background jobs: a one-off enablement notification and an hourly
 * onboarding event loop. Both public methods return early when CAS is disabled, and the
 * notification uses the client made by RegisterComponents, so that method must run first.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Routing;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Configuration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Mvc;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;
using Obrotro.StoreFront.Model.Roaming;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas
{
    /// <summary>
    /// Manages all aspects of CloudStore CAS integration
    /// </summary>
    public static class CasConfigurationManager
    {
        /// <summary>
        /// The registry key name for the CAS service ticket factory
        /// </summary>
        public const string CasTicketServiceFactoryName = "casTicketServiceFactory";

        /// <summary>
        /// The registry key name for  the CAS service client
        /// </summary>
        private const string CasServiceClientName = "casServiceClient";

        /// <summary>
        /// Path of the section in the Roaming web.config that holds the CAS settings; if it is
        /// missing, CAS stays disabled.
        /// </summary>
        private const string DefaultSectionName = "obrotro.deliveryservices/casConfiguration";

        /// <summary>
        /// Path of the section whose CommonData entry "TokenServiceId" supplies the token id that
        /// the CAS route carries.
        /// </summary>
        private const string ObrotroDeliveryservicesDazzleresources = "obrotro.deliveryservices/dazzleResources";

        /// <summary>
        /// The default CAS Configuration.
        /// </summary>
        public static readonly CasConfiguration CasConfig;

        /// <summary>
        /// The host base Url for CAS enabled StoreFront
        /// </summary>
        public static readonly string StoreUrl;

        /// <summary>
        /// To check if the CAS with Store is enabled or not
        /// </summary>
        public static readonly bool IsCasEnabled;

        /// <summary>
        /// Assigned first in the static constructor because the config loader writes to it.
        /// </summary>
        private static readonly Tracer Tracer;

        // CAS Service Client
        private static ICasServiceClient _casClient;

        /// <summary>
        /// Seconds to wait between onboarding events, so one event is sent per hour while the loop
        /// runs.
        /// </summary>
        const int CAS_ONBOARD_EVENT_INTERVAL = 3600; // 3600 Seconds.

        /// <summary>
        /// Used to contain the serviceToken.
        /// </summary>
        private static string ServiceTokenId;

        /// <summary>
        /// Runs once, on first use of the class; every public static field is read-only and fixed
        /// here.
        /// </summary>
        static CasConfigurationManager()
        {
            Tracer = TraceHelper.Tracer;
            StoreUrl = ServiceLocation.GetInstance<RoutingSettings>().HostBaseUrl;
            // The loader also sets ServiceTokenId as a side effect, so the value is ready before
            // Initialize reads it.
            CasConfig = LoadCasConfigFromRoaming();
            // A null result from any failed check in the loader turns off all CAS behaviour in
            // this class.
            IsCasEnabled = CasConfig != null;
        }

        /// <summary>
        /// Initialise the CAS integration. Should only ever be called once during the applications lifecycle
        /// </summary>
        public static void Initialize()
        {
            if (!IsCasEnabled)
            {
                Tracer.WriteVerbose("[CasConfigurationManager] CAS Integration is disabled.");
                return;
            }

            Tracer.WriteVerbose("[CasConfigurationManager] Registering CAS endpoint.");
            // Sends requests for "ticket/cas" to the RequestTicket action of the CasTicket
            // controller; the data token passes the token id read at load time to that route.
            var casRoute = RouteCollectionExtensions.MapRoute(RouteTable.Routes, "CasTicket", "ticket/cas", new { controller = "CasTicket", action = "RequestTicket" });
            casRoute.DataTokens.Add("TokenServiceId", ServiceTokenId);

            // Adds the same URL to the shared routing settings with the "CasTicket" capability.
            ServiceLocation.GetInstance<RoutingSettings>().Endpoints.Add(
                new EndpointRoute
                {
                    Id = "CasTicket",
                    Url = "ticket/cas",
                    Capabilities = new System.Collections.Generic.List<string> { "CasTicket" }
                });

            Tracer.WriteVerbose("[CasConfigurationManager] CAS Integration is enabled.");

            // Fire-and-forget: the task is discarded, and the empty catch keeps any error from
            // escaping the background task.
            _ = Task.Factory.StartNew(async () =>
            {
                try
                {
                    await SendCasEnablementStatus(CasConfig.EnablementServiceStatus);
                }
                catch
                {
                }
            });
            // The work item only starts the loop; SendCasOnboardPeriodicEvent queues its own
            // Task.Run and returns at once.
            ThreadPool.QueueUserWorkItem((asr) =>
            {
                SendCasOnboardPeriodicEvent();
            });
        }

        /// <summary>
        /// Send CAS Enablement Service Status as Async for the Test/InCloud call .
        /// </summary>
        /// <param name="enablementServiceStatusUrl">The CAS Enablement Service Status Url</param>
        /// <returns></returns>
        public static async Task SendCasEnablementStatus(string enablementServiceStatusUrl)
        {
            try
            {
                Tracer.WriteVerbose("[CasConfigurationManager] Sending CAS Enablement Service Status to '{0}'", enablementServiceStatusUrl);

                string serverGroupGuid;
                try
                {
                    // The cluster id from the framework registry is sent as the server group guid;
                    // when it is null, nothing is sent.
                    serverGroupGuid = DSRegistry.GetRegistry().FrameworkController.GetFrameworkProperty("ClusterId");

                    if (serverGroupGuid == null)
                    {
                        Tracer.WriteError("[CasConfigurationManager] Unable to load server group guid from framework.xml");
                        return;
                    }
                }
                finally
                {
                    // Runs on every path, including the early return above, so the registry is
                    // closed after each read.
                    DSRegistry.Close();
                }

                var notification = new CcCasRegistrationNotification
                {
                    ServerGroupGuid = serverGroupGuid,
                    StoreUrl = RoutingHelper.GetHostBaseUrl(),
                    CustomerId = CasConfig.CustomerId
                };

                // Uses _casClient, which only RegisterComponents sets; if it has not run, the call
                // throws and the general catch below logs it.
                var notificationResult = await _casClient.SendRegistrationNotificationAsync(enablementServiceStatusUrl, notification);
                Tracer.WriteVerbose("[CasConfigurationManager] Register CAS Enablement Service Status: {0}", notificationResult?.Status);
            }
            catch (TaskCanceledException)
            {
                // Placed before the general catch so cancellations, such as a request outlasting
                // the 3-second TimeSpan given to the client, get their own message.
                Tracer.WriteError("[CasConfigurationManager] Failed to send CAS Enablement Service - Likely due to timeout");
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[CasConfigurationManager] Failed to send CAS Enablement Service - {0}", ex);
            }
        }

        private static void SendCasOnboardPeriodicEvent()
        {
            //This method is used to onboard the StoreFront telemetry data to CAS.
            Tracer.WriteError("[CasConfigurationManager]SendCasOnboardPeriodicEvent::Entry.");
            var ctSource = new CancellationTokenSource();
            var token = ctSource.Token;
            // The loop keeps going until the token is cancelled; each pass sends one event and
            // then waits the interval.
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        Tracer.WriteVerbose("[CasConfigurationManager]SendCasOnboardPeriodicEvent::Initiate StoreFront onboard to CAS events.");
                        var casWrapper = new CasStoreFrontOnboardEventWrapper();
                        await casWrapper.SendCasStfOnboardEventAsync();
                        await Task.Delay(TimeSpan.FromSeconds(CAS_ONBOARD_EVENT_INTERVAL), token);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and the loop carries on, so one failed send does not
                        // stop later events.
                        Tracer.WriteError("[CasConfigurationManager]SendCasOnboardPeriodicEvent::Failed to send CAS onboard data - {0}", ex);
                    }
                }
            }, token);
        }

        /// <summary>
        /// Register the CAS specific components in the global container
        /// </summary>
        /// <param name="container"></param>
        public static void RegisterComponents(WindsorContainer container)
        {
            if (!IsCasEnabled)
            {
                Tracer.WriteVerbose("[CasConfigurationManager] CAS Integration is disabled.");
                return;
            }

            // One client per process, built from the name, service key and instance id that the
            // loader checked are not empty.
            _casClient = CasServiceClient.CreateDefaultInstance(
                CasConfig.Name,
                CasConfig.CwsServiceKey,
                CasConfig.InstanceId,
                TimeSpan.FromSeconds(3));

            // The client is registered as a single shared instance, while the factory is made by a
            // factory method when it is resolved.
            Tracer.WriteVerbose("[CasConfigurationManager] Registering CAS specific components with WindsorContainer.");

            // Register the shared client instance
            container.Register(Component.For<ICasServiceClient>().Named(CasServiceClientName).Instance(_casClient));

            // Register the factory instance
            container.Register(Component.For<ICasTicketServiceFactory>().Named(CasTicketServiceFactoryName)
                .UsingFactoryMethod(() => new CasTicketServiceFactory(), false));
        }

        /// <summary>
        /// Runs the checks in order and returns null at the first one that fails, logging why; only
        /// a configuration that passes all of them is returned.
        /// </summary>
        private static CasConfiguration LoadCasConfigFromRoaming()
        {
            System.Configuration.Configuration webConfiguration;
            try
            {
                // Opens the web.config of the "/Obrotro/Roaming" virtual path; an exception here
                // disables CAS instead of failing the type initializer.
                webConfiguration = WebConfigurationManager.OpenWebConfiguration("/Obrotro/Roaming");
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[CasConfigurationManager] Unable to load Roaming web.config : {0}", ex);
                return null;
            }

            // Fails both when the section is missing and when it is not a CasConfigurationSection.
            if (!(webConfiguration?.GetSection(DefaultSectionName) is CasConfigurationSection casConfigurationSection))
            {
                Tracer.WriteInformation("[CasConfigurationManager] CAS integration is disabled. No CAS configuration found under \"{0}\"", DefaultSectionName);
                return null;
            }

            if (!(casConfigurationSection.Get() is CasConfiguration casConfiguration))
            {
                Tracer.WriteError("[CasConfigurationManager] Internal error. Cas configuration could not be loaded.");
                return null;
            }

            // A section that exists but is empty counts as CAS not configured, and is logged as
            // information, not as an error.
            if (casConfiguration.IsEmpty())
            {
                Tracer.WriteInformation("[CasConfigurationManager] CAS integration is disabled. Cas is not configured.", casConfiguration);
                return null;
            }

            // All six values must be non-empty; for example, a blank InstanceId alone disables
            // CAS.
            if (string.IsNullOrEmpty(casConfiguration.CustomerId) ||
                string.IsNullOrEmpty(casConfiguration.CwsServiceKey) ||
                string.IsNullOrEmpty(casConfiguration.EnablementService) ||
                string.IsNullOrEmpty(casConfiguration.EnablementServiceStatus) ||
                string.IsNullOrEmpty(casConfiguration.InstanceId) ||
                string.IsNullOrEmpty(casConfiguration.Name))
            {
                Tracer.WriteError("[CasConfigurationManager] CAS integration is disabled. Cas configuration has missing entries - \"{0}\"", casConfiguration);
                return null;
            }

            var dazzleResourcesConfigurationSectionHandler = ConfigurationUtil.GetSection(ObrotroDeliveryservicesDazzleresources)
                as DazzleResourcesSectionHandler;
            // The null-conditional steps give null if the section or the entry is missing, and
            // that case falls through to the disabling branch.
            var serviceToken = dazzleResourcesConfigurationSectionHandler?.CommonData["TokenServiceId"]?.Value;
            if (!string.IsNullOrEmpty(serviceToken))
            {
                ServiceTokenId = serviceToken;
            }
            else
            {
                Tracer.WriteError("[CasConfigurationManager] CAS integration is disabled. Unable to load authorization Token");
                return null;
            }

            Tracer.WriteInformation("[CasConfigurationManager] CAS configuration enabled.");

            return casConfiguration;
        }
    }
}
