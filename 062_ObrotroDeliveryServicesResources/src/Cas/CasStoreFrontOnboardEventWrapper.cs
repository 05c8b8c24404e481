/*
 * Sends a StoreFront onboarding event to CAS. SendCasStfOnboardEventAsync first gets an event hub
 * token. It reuses a static cached token shared by all instances while that token is successful
 * and at least five seconds from expiry; otherwise it asks CasClientWrapper, with the host name as
 * device id and an anonymous principal, for up to three attempts. It then gathers the payload
 * (host IP, product version, store URL, cluster members from feature.config, cluster id), stamps
 * the token's customer id as tenant, and posts it. A 401 from the event hub forces a fresh token
 * and another try within the same three-attempt budget. Most failures are logged and swallowed
 * rather than thrown.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas.Messages;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas
{
    /// <summary>
    /// Each instance keeps only its tracer. Token state is static, so all instances in the process
    /// share one cached token.
    /// </summary>
    public class CasStoreFrontOnboardEventWrapper
    {
        /// <summary>
        /// Captured once from TraceHelper.Tracer at construction and passed on to CasClientWrapper
        /// for its own logging.
        /// </summary>
        private readonly Obrotro.DeliveryServices.Diagnostics.Tracer Tracer;

        public CasStoreFrontOnboardEventWrapper()
        {
            Tracer = TraceHelper.Tracer;
        }

        /// <summary>
        /// Guards reads and writes of casToken. The network fetch itself happens outside the lock.
        /// </summary>
        private static readonly Object tokenLock = new Object();
        /// <summary>
        /// Holds the last fetched result, which may be an error response or null. It is reused only
        /// when its status is success.
        /// </summary>
        private static RequestCasTicketResponse casToken = null;

        /// <summary>
        /// With refreshToken false, the cached token is returned if it succeeded and Expiry,
        /// compared in Unix seconds, is at least now + 5. For example, at now = 1000 an expiry of
        /// 1005 is reused, while 1004 triggers a fetch. With refreshToken true, the cache is
        /// bypassed.
        /// </summary>
        private async Task<RequestCasTicketResponse> GetCasTokenForStoreFront(Boolean refreshToken)
        {
            Tracer.WriteInformation("[CasStoreFrontOnboardEventWrapper] GetCasTokenForStoreFront::Entry.");
            if (!refreshToken)
            {
                lock (tokenLock)
                {
                    if (casToken != null)
                    {
                        // memory token acquired and token expiry has favorable duration for use.
                        if (casToken.Status == RequestCasTicketResponse.TicketStatus.success && casToken.Expiry >= DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5)
                        {
                            return casToken;
                        }
                    }
                }
            }

            // An await cannot appear inside a lock block, so the fetch runs unlocked. Concurrent
            // callers may each fetch, and the last one to store wins.
            var tokenFromCasService = await GetTokenFromCasService();
            lock (tokenLock)
            {
                // Overwrites the cache even with an error or null result. A good cached token is
                // then replaced, and the next non-refresh call fetches again.
                return casToken = tokenFromCasService;
            }
        }

        /// <summary>
        /// Tries up to MAXIMUM_ATTEMPTS times and stops at the first success.
        /// </summary>
        private async Task<RequestCasTicketResponse> GetTokenFromCasService()
        {
            RequestCasTicketResponse token = null;

            //Ensure we don't spin forever if errors occur
            for (Int32 i = 0; i < MAXIMUM_ATTEMPTS; i++)
            {
                try
                {
                    // Exceptions, including BadRequestException when CAS is disabled, are caught
                    // below and just consume an attempt.
                    token = await new CasClientWrapper().ObtainCasTicketAsync(Dns.GetHostName(), Tracer, AnonymousClaimsPrincipalUtilities.CreateAnonymousClaimsPrincipal());
                }
                catch (Exception e)
                {
                    Tracer.WriteError("[CasStoreFrontOnboardEventWrapper] GetTokenFromCasService::Exception in retrieving token from CAS service.ex = {0}", e.ToString());
                }

                // token is not reset between attempts. If a later attempt throws, token still
                // holds the earlier attempt's error response.
                if (token != null)
                {
                    if (token.Status == RequestCasTicketResponse.TicketStatus.success)
                    {
                        Tracer.WriteInformation("[CasStoreFrontOnboardEventWrapper] GetTokenFromCasService::Successfully retrieved effective token from CAS service.");
                        return token;
                    }
                    else
                    {
                        Tracer.WriteError("[CasStoreFrontOnboardEventWrapper] GetTokenFromCasService::Failed to retrieve effective token from CAS service. error = {0}", token.Status);
                    }
                }
            }

            // Returns null when every attempt threw, or otherwise the last error response
            // obtained.
            return token;
        }

        /// <summary>
        /// Shared by the token fetch loop and the event send loop. Each has its own budget of
        /// three.
        /// </summary>
        private static Int32 MAXIMUM_ATTEMPTS = 3;

        /// <summary>
        /// Appended by plain string concatenation to the install directory, which is why it starts
        /// with a backslash.
        /// </summary>
        private static String CLUSTER_FILE_PATH_NAME = @"\ClusterManagement\feature.config";
        /// <summary>
        /// Selects each member element; GetClusterMembers reads their hostname attribute.
        /// </summary>
        private static String CLUSTER_MEMBER_XPATH = "/configuration/obrotro.deliveryservices/clusterInformation/cluster/members/member";

        /// <summary>
        /// An exception stops filling partway. If the DNS lookup throws, the returned event has no
        /// fields set. If the cluster id lookup throws, eventParams is partly filled but
        /// productVersion, type and eventParams are never copied onto casEvent.
        /// </summary>
        public CcCasEventParams CreateStfOnboardData()
        {
            var eventParams = new CcCasEventOnboardParams();
            var casEvent = new CcCasEventParams();

            try
            {
                Tracer.WriteInformation("[CasStoreFrontOnboardEventWrapper] CreateStfOnboardData::Try to gather StoreFront onboard data.");

                //Onboard param: IP Address
                String ipv4 = null;
                var name = Dns.GetHostName();
                var addrs = Dns.GetHostAddresses(name);
                // Prefers the first non-loopback IPv4 address and falls back to the first
                // non-loopback IPv6 address. Despite its name, ipv4 may therefore hold an IPv6
                // string, or stay null when neither exists.
                if (addrs.Any((address) => !IPAddress.IsLoopback(address) && address.AddressFamily == AddressFamily.InterNetwork))
                {
                    ipv4 = addrs.First((address) => !IPAddress.IsLoopback(address) && address.AddressFamily == AddressFamily.InterNetwork).ToString();
                }
                else if (addrs.Any((address) => !IPAddress.IsLoopback(address) && address.AddressFamily == AddressFamily.InterNetworkV6))
                {
                    ipv4 = addrs.First((address) => !IPAddress.IsLoopback(address) && address.AddressFamily == AddressFamily.InterNetworkV6).ToString();
                }

                //Onboard param: Product Version
                String productVersion = "";
                var appAssembly = Assembly.GetExecutingAssembly();
                if (appAssembly != null)
                {
                    // Reads the product version from the executing assembly's file. The
                    // null-conditional chain can turn the empty default into null.
                    productVersion = FileVersionInfo.GetVersionInfo(appAssembly.Location)?.ProductVersion?.ToString();
                }

                //Onboard param: Store URL, Cluster members, Ip Address, Cluster Id
                eventParams.storeUrl = CasConfigurationManager.StoreUrl;
                // GetClusterMembers catches its own errors, so a missing or malformed file gives
                // an empty list here rather than aborting the payload.
                eventParams.clusterMembers = GetClusterMembers(DSRegistry.GetRegistry().Path.InstallDir + CLUSTER_FILE_PATH_NAME);
                eventParams.ipAddress = ipv4;
                eventParams.clusterId = DSRegistry.GetRegistry().FrameworkController.GetFrameworkProperty("ClusterId");

                casEvent.productVersion = productVersion;
                // The event type is derived from the onboard parameters, so it must be set after
                // eventParams is created.
                casEvent.type = eventParams.GetCasEventType();
                casEvent.eventParams = eventParams;
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[CasStoreFrontOnboardEventWrapper] CreateStfOnboardData::Failed generating StoreFront onboard data. ex = {0}", ex.ToString());
            }

            return casEvent;
        }

        /// <summary>
        /// Returns the hostname attribute of each matching member element, in document order. An
        /// element without that attribute contributes an empty string. A load or parse failure is
        /// logged and yields an empty list.
        /// </summary>
        public List<String> GetClusterMembers(String configFilePath)
        {
            var members = new List<String>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(configFilePath);
                XmlNodeList clusterMemberList = xmlDoc.SelectNodes(CLUSTER_MEMBER_XPATH);
                if (clusterMemberList != null)
                {
                    foreach (XmlElement item in clusterMemberList)
                    {
                        members.Add(item.GetAttribute(@"hostname"));
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[CasStoreFrontOnboardEventWrapper] GetClusterMemebers::Exception in finding cluster members. Ex = {0}", ex.ToString());
            }

            return members;
        }

        public async Task SendCasStfOnboardEventAsync()
        {
            Tracer.WriteInformation("[CasStoreFrontOnboardEventWrapper] SendCasStfOnboardEventAsync::Entry. ");

            // Accepts a cached token when one is still valid.
            RequestCasTicketResponse token = await GetCasTokenForStoreFront(false);
            // Without a successful token there is no endpoint or credential to send with, so
            // nothing is sent.
            if (token == null || token.Status != RequestCasTicketResponse.TicketStatus.success)
            {
                Tracer.WriteError("[CasStoreFrontOnboardEventWrapper] SendCasStfOnboardEventAsync::Failed due to invalid token");
                return;
            }

            //Initialize the onboard payload with the tenant id in the token
            var requestParam = CreateStfOnboardData();
            // The tenant comes from the customer id that CAS returned with the token.
            requestParam.SetTenantValue(token.CustomerId);

            // A 401 triggers a token refresh and retry. Any other status, success or not, is
            // logged once and ends the loop, and an exception just moves on to the next attempt.
            // For example, three 401s in a row use all three attempts, and the last refreshed
            // token is never used.
            for (Int32 i = 0; i < MAXIMUM_ATTEMPTS; i++)
            {
                try
                {
                    var result = await ServiceLocation.GetInstance<ICasServiceClient>()
                        .SendCasEventWithPayloadAsync(token.EventHubEndpoint, token.EventHubToken, requestParam);

                    if (result.CasStatusCode == HttpStatusCode.Unauthorized)
                    {
                        Tracer.WriteError("[CasStoreFrontOnboardEventWrapper] SendCasStfOnboardEventAsync::Found authentication challenge in event response, retry with a new event hub token");
                        // Forces a fresh fetch that also replaces the shared cached token for
                        // every instance.
                        token = await GetCasTokenForStoreFront(true);
                        continue;
                    }

                    Tracer.WriteInformation("[CasStoreFrontOnboardEventWrapper] SendCasStfOnboardEventAsync::Sent StoreFront payload to CAS. StatusCode = {0}", result.CasStatusCode);
                    break;
                }
                catch (Exception exc)
                {
                    Tracer.WriteError("[CasStoreFrontOnboardEventWrapper] SendCasStfOnboardEventAsync::Exception in CAS event sending. Ex = {0}", exc.ToString());
                }
            }
        }
    }
}
