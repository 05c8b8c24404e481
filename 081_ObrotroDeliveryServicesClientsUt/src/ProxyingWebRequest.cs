using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using UriBuilder = System.UriBuilder;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    public class ProxyingWebRequest
    {
        private const string LoopbackOn = "On";
        private const string LoopbackOnUsingHttp = "OnUsingHttp";
        /// <summary>
        /// These defaults keep the proxy off until Initialize runs. CloudCustomer is decided once,
        /// when the type is first used, from whether the service locator returns an ICloudCustomer.
        /// </summary>
        static ProxyingWebRequest()
        {
            Enabled = false;
            ProcessName = "Fiddler";
            Port = 8888;

            CloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>() != null;
        }

        private static bool IsLoopbackOn { get; set; }

        private static bool IsLoopbackOnWithHttp { get; set; }

        private static bool Enabled { get; set; }

        private static string ProcessName { get; set; }

        private static int Port { get; set; }

        private static int LoopbackPortUsingHttp { get; set; }

        private static bool CloudCustomer { get; }

        public static void Initialize(bool enabled, string processName, int port, string loopback, int loopbackPortUsingHttp)
        {
            ProxyingWebRequest.Enabled = enabled;
            ProxyingWebRequest.ProcessName = processName;
            ProxyingWebRequest.Port = port;
            // "On" or "OnUsingHttp", in any letter case, turns loopback on, and only "OnUsingHttp"
            // also changes the scheme and port. Any other value, including null, turns loopback
            // off.
            ProxyingWebRequest.IsLoopbackOn = !string.IsNullOrEmpty(loopback) && (loopback.Equals(LoopbackOn, StringComparison.OrdinalIgnoreCase) || loopback.Equals(LoopbackOnUsingHttp, StringComparison.OrdinalIgnoreCase));
            ProxyingWebRequest.IsLoopbackOnWithHttp = !string.IsNullOrEmpty(loopback) && loopback.Equals(LoopbackOnUsingHttp, StringComparison.OrdinalIgnoreCase);
            ProxyingWebRequest.LoopbackPortUsingHttp = loopbackPortUsingHttp;
        }

        public static HttpWebRequest Create(string requestUrl, bool overrideLoopback = false)
        {
            string originalHostName = null;
            // This check can only turn the caller's override on, never off.
            overrideLoopback = UseObrotroCloudExternalService(requestUrl, overrideLoopback);

            HttpWebRequest request;
            if (ProxyingWebRequest.IsLoopbackOn && !overrideLoopback)
            {
                var uriBuilder = new UriBuilder(requestUrl);

                if (ProxyingWebRequest.IsLoopbackOnWithHttp)
                {
                    uriBuilder.Scheme = Uri.UriSchemeHttp;
                    uriBuilder.Port = ProxyingWebRequest.LoopbackPortUsingHttp;
                }

                // The real host name is kept so it can be set as the Host header below, which lets
                // the local server see the name the URL originally had.
                originalHostName = uriBuilder.Host;

                uriBuilder.Host = "127.0.0.1";
                requestUrl = uriBuilder.Uri.ToString();
            }

            request = WebRequest.Create(requestUrl) as HttpWebRequest;

            // Uses the same condition as the rewrite above, so Host is restored exactly when the
            // URL was rewritten. The proxy is considered only when loopback is not in use.
            if (ProxyingWebRequest.IsLoopbackOn && !overrideLoopback)
            {
                request.Host = originalHostName;
            }
            else if (ProxyingWebRequest.Enabled && Process.GetProcessesByName(ProcessName).Length > 0)
            {
                // All http traffic through Fiddler.
                request.Proxy = new WebProxy("127.0.0.1:" + Port, false);
            }

            return request;
        }

        private static bool UseObrotroCloudExternalService(string endpointUrl, bool overrideLoopback)
        {
            string baseHostToCompare = String.Empty;

            try
            {
                if (HttpContext.Current != null)
                {
                    baseHostToCompare = HttpContext.Current.Request.Url.Host;
                }
            }
            catch (Exception)
            {
            }

            //If the endpointUrl has a different host and this is a obrotro cloud customer, return true and access it externally via hostname
            if (CloudCustomer && !new Uri(endpointUrl).Host.Equals(baseHostToCompare, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return overrideLoopback;
        }
    }
}
