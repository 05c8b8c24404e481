/*
 * Abstraction over an HTTP client for the service clients here: typed GET, PUT, POST and DELETE
 * calls take a URI, optional headers and optional media type overrides, and SendAsync sends a raw
 * request message.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    public interface IHttpClientWrapper
    {
        /// <summary>
        /// Headers default to null and media overrides default to MediaTypes.None.
        /// </summary>
        Task<T> GetAsync<T>(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None, MediaTypes responseMediaTypeOverride = MediaTypes.None);
        /// <summary>
        /// The caller owns the returned stream and must dispose it, as LoadImageAsync does.
        /// </summary>
        Task<Stream> GetStreamAsync(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None);
        Task<string> GetStringAsync(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None);

        Task PutAsync<TIn>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None);
        /// <summary>
        /// The AndRead variants deserialize the response body into TOut; the plain variants return
        /// no body.
        /// </summary>
        Task<TOut> PutAndReadAsync<TIn, TOut>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None, MediaTypes responseMediaTypeOverride = MediaTypes.None);

        Task PostAsync<TIn>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None);
        Task<TOut> PostAndReadAsync<TIn, TOut>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None, MediaTypes responseMediaTypeOverride = MediaTypes.None);

        Task DeleteAsync(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None);

        Task<HttpResponseMessage> SendAsync(HttpRequestMessage requestMessage);
        void Dispose();
    }
}
