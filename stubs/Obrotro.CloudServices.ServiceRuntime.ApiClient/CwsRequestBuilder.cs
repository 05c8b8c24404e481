// Stand-in for the CWS request signing of Obrotro.CloudServices.ServiceRuntime.ApiClient (not in the
// repository). It builds a "CWSAuth" Authorization header of its own making: a bearer token or a
// service key as given, or a service token (service name, instance, target url and time) signed
// with HMAC-SHA256 under the signing key.
namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// What a request is authorised with: service key parameters, a ready service key or a bearer token.
    /// </summary>
    public class CwsRequestSettings
    {
        public ServiceKeyParameters ServiceKeyParameters { get; set; }

        public string ServiceKey { get; set; }

        public string BearerToken { get; set; }
    }

    /// <summary>
    /// Builds the authorization headers of a request.
    /// </summary>
    public class CwsRequestBuilder
    {
        private readonly CwsRequestSettings settings;

        public CwsRequestBuilder(CwsRequestSettings settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public IDictionary<string, string> GetHeaders(string targetUri)
        {
            string parameters;
            var keyParameters = settings.ServiceKeyParameters ?? new ServiceKeyParameters();
            string signingKey = keyParameters.SigningKey.GetValueOrDefault(null);
            if (!string.IsNullOrEmpty(signingKey))
            {
                string token = string.Join("|", keyParameters.ServiceName.GetValueOrDefault(null), keyParameters.InstanceId.GetValueOrDefault(null),
                    targetUri, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(token));
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(signingKey)))
                {
                    parameters = "service=" + payload + "." + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload)));
                }
            }
            else if (!string.IsNullOrEmpty(settings.ServiceKey))
            {
                parameters = "service=" + settings.ServiceKey;
            }
            else if (!string.IsNullOrEmpty(settings.BearerToken))
            {
                parameters = "bearer=" + settings.BearerToken;
            }
            else
            {
                throw new InvalidOperationException("No service key or bearer token to authorize the request with.");
            }

            return new Dictionary<string, string> { { "Authorization", "CWSAuth " + parameters } };
        }
    }
}
