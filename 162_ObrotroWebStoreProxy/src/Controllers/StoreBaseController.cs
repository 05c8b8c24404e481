/*
 * Base controller for store-proxy actions. Its filter attributes run in the listed order around
 * each action. It exposes per-request values taken from the device-id cookie, the server
 * configuration and the HTTP session, plus launch helpers shared by derived controllers.
 */
using ReceiverWebConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader;

namespace Obrotro.Web.StoreProxy.Controllers
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Web.Mvc;
    using AuthenticationManager;
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;
    using DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using JsonDataContract;
    using Models;
    using Attributes;
    using Proxy.Utilities;
    using Proxy.Filters;

    /// <summary>
    /// Order values fix the run order of the filters, from the CSRF token check through to
    /// encoding.
    /// </summary>
    [Localizable(false)]
    [IsUsingHttps]
    [CsrfToken(Order = 1)]
    [AuthCookie(Order = 2)]
    [DiscoveryComplete(Order = 3)]
    [AuthManagerConsumer(Order = 4)]
    [StoreProxyStateConsumer(Order = 5)]
    [OutputCache(CacheProfile = "NoCache", Order = 6)]
    [EncodingFilter(Order = 7)]
    public class StoreBaseController : BaseRfwController, IAuthManagerConsumer, IStoreProxyStateConsumer
    {
        /// <summary>
        /// Lowercase status strings written into the JSON responses.
        /// </summary>
        protected const string StatusSuccess = "success";
        protected const string StatusFailure = "failure";
        protected const string StatusRetry = "retry";
        protected const string DEVICEID_COOKIE = "CtxsDeviceId";
        protected const string LAUNCHER = "WI";

        /// <summary>
        /// Proxy state read and written by the session actions: the sessions map, the ICA file
        /// cache and the logon tickets.
        /// </summary>
        public StoreProxyState StoreProxyState { get; set; }

        /// <summary>
        /// Falls back to "noclientname" when the device-id cookie is absent.
        /// </summary>
        protected string DeviceId
        {
            get
            {
                if (Request.Cookies[DEVICEID_COOKIE] == null)
                {
                    return "noclientname";
                }
                return Request.Cookies[DEVICEID_COOKIE].Value;
            }
        }

        /// <summary>
        /// Read from the configuration loader on every access; nothing is cached here.
        /// </summary>
        protected ServerSettings ServerSettings
        {
            get
            {
                return ReceiverWebConfigLoader.Configuration.GetServerSettings();
            }
        }

        public string LocationUrl
        {
            get
            {
                return this.ServerSettings.Authentication.LocationUrl;
            }
        }

        protected TimeSpan DefaultTokenLifetime
        {
            get
            {
                return ServerSettings.Authentication.TokenLifeTime;
            }
        }
        

        public AuthManager AuthManager { get; set; }

        /// <summary>
        /// Empty string when there is no session, so trace messages still get a prefix.
        /// </summary>
        protected string SessionId
        {
            get
            {
                if (HttpContext.Session != null && HttpContext.Session.SessionID != null)
                {
                    return HttpContext.Session.SessionID;
                }
                return "";
            }
        }

        /// <summary>
        /// Only a WebException whose HTTP response is 404 maps to NotFound. Every other exception,
        /// including non-web ones, maps to InternalServerError.
        /// </summary>
        protected HttpStatusCode GetStatusCodeForLaunchFailure(Exception ex)
        {
            var webException = ex as WebException;
            if (webException != null)
            {
                // First check if the launch failed because the session id wasn't valid.
                var response = webException.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return HttpStatusCode.NotFound;
                }
            }
            return HttpStatusCode.InternalServerError;
        }

        /// <summary>
        /// Used when a launch succeeds. It appends the logon tickets, then either copies the
        /// file-fetch fields or caches the ICA bytes under the id with the current time. A cached
        /// entry overwrites any earlier one for that id and is served at most once by LaunchIca.
        /// </summary>
        protected void HandleLaunchStatusSuccess(string id, bool createFileFetchTicket, JsonLaunchStatusDto jsonLaunchDto, LaunchResultDto result)
        {
            jsonLaunchDto.Status = StatusSuccess;
            StoreProxyState.IcaLogonTickets.AddRange(result.ResultDetail.LogonTickets);

            if (createFileFetchTicket)
            {
                jsonLaunchDto.FileFetchUrl = result.ResultDetail.FileFetchUrl;
                jsonLaunchDto.FileFetchTicket = result.ResultDetail.FileFetchTicket;
                jsonLaunchDto.FileFetchStaTicket = result.ResultDetail.FileFetchStaTicket;
                jsonLaunchDto.ServerProtocolVersion = "1";
            }
            else
            {
                // Cache the Ica file to serve to the client as a file response.
                var bytes = System.Text.Encoding.UTF8.GetBytes(result.ResultDetail.Ica);
                StoreProxyState.IcaFileCache[id] = new IcaFileCacheEntry
                {
                    CacheInsertionTime = DateTime.Now,
                    IcaFileBytes = bytes,
                };
            }
        }
    }
}
