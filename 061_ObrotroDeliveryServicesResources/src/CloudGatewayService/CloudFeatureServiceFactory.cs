/*
 * Looks up which named features are switched on for the service. The factory picks an HTTP-backed
 * lookup when all three credentials are non-empty, and otherwise a fallback that reports every
 * feature as off. A static override, when set, takes precedence over both. The HTTP-backed lookup
 * fetches the full enabled list on every query and signs each request with a header built from the
 * private key. It turns any failure into an empty list, so callers see features as off rather than
 * an exception.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using com.obrotro.wing.core;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Newtonsoft.Json;

    public class CloudFeatureServiceFactory
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Chosen once in the constructor; Create hands it out only while no override is set.
        /// </summary>
        private readonly ICloudFeatureService service;
        
        public CloudFeatureServiceFactory(string serviceName, string privateKey, string instanceId)
        {
            // All three values must be non-null and non-empty; for example, an empty instanceId
            // alone routes every query to the fallback.
            if (!string.IsNullOrEmpty(serviceName) && !string.IsNullOrEmpty(privateKey) && !string.IsNullOrEmpty(instanceId))
            {
                Tracer.WriteVerbose("[CloudFeatureToggles] Sufficient CwcAuth information supplied to query cloud feature toggles");
                this.service = new CloudFeatureService(serviceName, privateKey, instanceId);
            }
            else
            {
                Tracer.WriteVerbose("[CloudFeatureToggles] Insufficient CwcAuth information supplied to query cloud feature toggles");
                this.service = new BackupCloudService();
            }
        }

        /// <summary>
        /// Static, so setting it affects every factory in the process until it is set back to null.
        /// Create checks it on each call, not at construction.
        /// </summary>
        public static ICloudFeatureService OverrideFeatureService { get; set; }

        public ICloudFeatureService Create()
        {
            return OverrideFeatureService ?? this.service;
        }
    }

    /// <summary>
    /// Fallback for missing credentials: nothing is reported as enabled and no network call is
    /// made.
    /// </summary>
    public class BackupCloudService : ICloudFeatureService
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public bool IsFeatureEnabled(string feature)
        {
            Tracer.WriteVerbose("[CloudFeatureToggles] Disabled: assume feature {0} toggled off", feature);
            return false;
        }

        public string[] GetEnabledFeatures()
        {
            Tracer.WriteVerbose("[CloudFeatureToggles] Disabled: assume all features toggled off");
            return new string[0];
        }
    }

    public class CloudFeatureService : ICloudFeatureService
    {
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider.Diagnostics.TraceHelper.Tracer;
        /// <summary>
        /// One client shared by all instances, created once in the static constructor. Only the
        /// Accept header is set on it, because the Authorization header differs per request.
        /// </summary>
        private static readonly HttpClient httpClient;

        private readonly string serviceName;
        private readonly string privateKey;
        private readonly string instanceId;

        static CloudFeatureService()
        {
            httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public CloudFeatureService(string serviceName, string privateKey, string instanceId)
        {
            this.serviceName = serviceName;
            this.privateKey = privateKey;
            this.instanceId = instanceId;
        }

        public bool IsFeatureEnabled(string feature)
        {
            // Each call fetches the whole list again and nothing is cached, so checking N features
            // costs N requests.
            var enabledFeatures = this.GetEnabledFeatures();
            // The match ignores case, so "featurea" matches "FeatureA". An empty list, including
            // the one returned after a failed fetch, gives false.
            var isEnabled = enabledFeatures.Contains(feature, StringComparer.OrdinalIgnoreCase);
            Tracer.WriteVerbose("[Cloud Feature Toggles] Feature {0} Enabled:{1}", feature, isEnabled);
            return isEnabled;
        }

        public string[] GetEnabledFeatures()
        {
            // The async fetch runs on a thread-pool thread and the caller blocks on it, so the
            // awaits inside resume on pool threads rather than on a context the blocked caller
            // holds.
            var enabledFeatures = System.Threading.Tasks.Task.Run(() => this.GetEnabledFeaturesAsync()).ConfigureAwait(false).GetAwaiter().GetResult();
            return enabledFeatures;
        }

        private async System.Threading.Tasks.Task<string[]> GetEnabledFeaturesAsync()
        {
            var url = @"http://localhost:9000/api/features";
            try
            {
                Tracer.WriteVerbose("[Cloud Feature Toggles] Find enabled features from {0}", url);
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                // The header is built for each request because the signed key includes the target
                // URL.
                request.Headers.Add("Authorization", this.CreateAuthHeader(url));
                var response = await httpClient.SendAsync(request);
                // The body is read whatever the status code. A body that is not a JSON string
                // array makes DeserializeObject throw, which lands in the catch below.
                var responseStr = await response.Content.ReadAsStringAsync();
                var enabledFeatures = JsonConvert.DeserializeObject<string[]>(responseStr);
                // The guard skips building the joined list when verbose tracing is off.
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("[Cloud Feature Toggles] Enabled features from {0} : {1}", url, enabledFeatures.ToArrayString(","));
                }

                return enabledFeatures;
            }
            catch (Exception ex)
            {
                // Any failure here (sending, building the auth header, or parsing) is logged and
                // becomes an empty list, which callers read as every feature off.
                Tracer.WriteError("[Cloud Feature Toggles] Failed to Get enabled features from service at {0} : {1}", url, ex);
                return new string[0];
            }
        }

        private string CreateAuthHeader(string url)
        {
            // The key is derived from the private key and bound to the service name, instance id
            // and target URL given in the descriptor.
            var key = new CwsServiceKeyHandler(this.privateKey);
            var serviceKey = key.CreateKey(
                new CwsServiceKeyDescriptor
                {
                    ServiceName = this.serviceName,
                    InstanceId = this.instanceId,
                    TargetUrl = url
                });
            var header = new CwsAuthorizationHeaderDescriptor(null, serviceKey);

            var headerStr = header.ToString();
            return headerStr;
        }
    }
}
