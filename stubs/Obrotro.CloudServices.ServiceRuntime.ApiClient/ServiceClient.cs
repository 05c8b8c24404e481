// Stand-in for the service client base of Obrotro.CloudServices.ServiceRuntime.ApiClient (not in the
// repository): only the members that the ticketing client (181) calls. It sends JSON requests with
// HttpClient to paths relative to the service URI, adds the given query pairs as they are (callers
// encode their values), signs each request through CwsRequestBuilder when it was given credentials,
// and reads JSON answers with Newtonsoft.Json.
namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    /// <summary>
    /// The settings a request is sent with.
    /// </summary>
    public class RequestSettings : CwsRequestSettings
    {
    }

    /// <summary>
    /// Makes query pairs.
    /// </summary>
    public static class Pairing
    {
        public static KeyValuePair<string, string> Of(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
    }

    /// <summary>
    /// The base of the services' HTTP clients.
    /// </summary>
    public partial class ServiceClient : IDisposable
    {
        private readonly Uri serviceUri;
        private readonly CwsRequestSettings settings;
        private readonly HttpClient httpClient;

        protected ServiceClient(Uri serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, (CwsRequestSettings)null, handler, disposeHandler)
        {
        }

        protected ServiceClient(Uri serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, new CwsRequestSettings { ServiceKeyParameters = parameters }, handler, disposeHandler)
        {
        }

        protected ServiceClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(serviceUri, (CwsRequestSettings)settings, handler, disposeHandler)
        {
        }

        protected ServiceClient(string serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(ToUri(serviceUri), handler, disposeHandler)
        {
        }

        protected ServiceClient(string serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(ToUri(serviceUri), parameters, handler, disposeHandler)
        {
        }

        protected ServiceClient(string serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : this(ToUri(serviceUri), settings, handler, disposeHandler)
        {
        }

        private ServiceClient(Uri serviceUri, CwsRequestSettings settings, HttpMessageHandler handler, bool disposeHandler)
        {
            // A missing URI is left for the derived client's own check.
            this.serviceUri = serviceUri;
            this.settings = settings;
            httpClient = new HttpClient(handler ?? new HttpClientHandler(), handler == null || disposeHandler);
        }

        protected Task<HttpResponseMessage> RawGetAsync(CancellationToken cancellationToken, string uri, params KeyValuePair<string, string>[] pairs)
        {
            return SendAsync(HttpMethod.Get, uri, pairs, null, cancellationToken);
        }

        protected Task<HttpResponseMessage> RawDeleteAsync(CancellationToken cancellationToken, string uri, params KeyValuePair<string, string>[] pairs)
        {
            return SendAsync(HttpMethod.Delete, uri, pairs, null, cancellationToken);
        }

        protected Task<HttpResponseMessage> RawPostJsonAsync(CancellationToken cancellationToken, string uri, object body, params KeyValuePair<string, string>[] pairs)
        {
            return SendAsync(HttpMethod.Post, uri, pairs, JsonContent(body), cancellationToken);
        }

        protected Task<HttpResponseMessage> RawPutJsonAsync(CancellationToken cancellationToken, string uri, object body, params KeyValuePair<string, string>[] pairs)
        {
            return SendAsync(HttpMethod.Put, uri, pairs, JsonContent(body), cancellationToken);
        }

        protected async Task<T> ReadContentAsync<T>(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(json);
        }

        protected static void ThrowIfNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        protected static void ThrowIfNullOrEmpty(string value, string name)
        {
            ThrowIfNull(value, name);
            if (value.Length == 0)
            {
                throw new ArgumentException("The value must not be empty.", name);
            }
        }

        protected static void ThrowIfInvalid(bool invalid, string name, string message)
        {
            if (invalid)
            {
                throw new ArgumentException(message, name);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                httpClient.Dispose();
            }
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, KeyValuePair<string, string>[] pairs, HttpContent content, CancellationToken cancellationToken)
        {
            string query = string.Join("&", (pairs ?? new KeyValuePair<string, string>[0])
                .Where(pair => pair.Value != null).Select(pair => pair.Key + "=" + pair.Value));
            var target = new Uri(serviceUri, query.Length == 0 ? uri : uri + "?" + query);
            var request = new HttpRequestMessage(method, target) { Content = content };
            if (settings != null)
            {
                foreach (var header in new CwsRequestBuilder(settings).GetHeaders(target.AbsoluteUri))
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        private static HttpContent JsonContent(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        private static Uri ToUri(string serviceUri)
        {
            return string.IsNullOrEmpty(serviceUri) ? null : new Uri(serviceUri);
        }
    }
}
