// Stand-in for the CWS service keys of Obrotro.CloudServices.ServiceRuntime.ApiClient (not in the
// repository): a service key signed as CwsRequestBuilder signs one, and the "CWSAuth" header value.
namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.Security
{
    using System;

    /// <summary>
    /// What a service key is bound to.
    /// </summary>
    public class CwsServiceKeyDescriptor
    {
        public string ServiceName { get; set; }

        public string InstanceId { get; set; }

        public string TargetUrl { get; set; }
    }

    /// <summary>
    /// Creates service keys signed with the given key.
    /// </summary>
    public class CwsServiceKeyHandler
    {
        private const string ServicePrefix = "CWSAuth service=";
        private readonly string signingKey;

        public CwsServiceKeyHandler(string signingKey)
        {
            if (string.IsNullOrEmpty(signingKey))
            {
                throw new ArgumentNullException(nameof(signingKey));
            }

            this.signingKey = signingKey;
        }

        public string CreateKey(CwsServiceKeyDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            var parameters = new ServiceKeyParameters { ServiceName = descriptor.ServiceName, InstanceId = descriptor.InstanceId, SigningKey = signingKey };
            string header = new CwsRequestBuilder(new CwsRequestSettings { ServiceKeyParameters = parameters }).GetHeaders(descriptor.TargetUrl)["Authorization"];
            return header.Substring(ServicePrefix.Length);
        }
    }

    /// <summary>
    /// The value of a "CWSAuth" Authorization header: a service key, else a bearer token.
    /// </summary>
    public class CwsAuthorizationHeaderDescriptor
    {
        public CwsAuthorizationHeaderDescriptor(string bearerToken, string serviceKey)
        {
            if (string.IsNullOrEmpty(bearerToken) && string.IsNullOrEmpty(serviceKey))
            {
                throw new ArgumentNullException(nameof(serviceKey));
            }

            Parameters = string.IsNullOrEmpty(serviceKey) ? "bearer=" + bearerToken : "service=" + serviceKey;
        }

        public string Parameters { get; }

        public override string ToString()
        {
            return "CWSAuth " + Parameters;
        }
    }
}
