/*
 * Sends HTTP GET, PUT, POST and DELETE calls through one HttpClient built on a handler the caller
 * supplies, turning request objects into bodies and response bodies into objects with formatters
 * looked up in MediaTypeMappings. Each call builds a fresh request, applies an optional media type
 * override and extra headers, sends it, and throws HttpClientRequestException for any non-success
 * status. Other failures are also wrapped in HttpClientRequestException carrying the URI, except
 * HttpRequestException, which passes through as is. The client and the two default mappings are
 * set once in the constructor and shared by every call. The factory methods choose between a plain
 * HttpClientHandler and one wrapped in RetryHandler.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Extensions;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    internal sealed class HttpClientWrapper : IHttpClientWrapper, IDisposable
    {
        /// <summary>
        /// Created with disposeHandler false, so disposing the wrapper leaves the handler with
        /// whoever passed it in; the default Accept header and timeout set in the constructor apply
        /// to every request sent through it.
        /// </summary>
        private readonly HttpClient client;
        /// <summary>
        /// Its formatter serializes PUT and POST bodies when no override is given, and its media
        /// type also becomes the client-wide Accept header.
        /// </summary>
        private readonly MediaTypeMappingValue defaultRequestMediaTypeMapping;
        /// <summary>
        /// Used only to pick the formatter for typed responses when the caller passes no response
        /// override; it never touches headers.
        /// </summary>
        private readonly MediaTypeMappingValue defaultResponseMediaTypeMapping;

        /// <summary>
        /// Both media types default to Json; a null timeout leaves HttpClient's own default timeout
        /// in place.
        /// </summary>
        public HttpClientWrapper(HttpMessageHandler messageHandler, MediaTypes defaultRequestMediaType = MediaTypes.Json, MediaTypes defaultResponseMediaType = MediaTypes.Json, TimeSpan? timeout = null)
        {
            // A null handler is rejected before any mapping lookup or client construction happens.
            if (messageHandler == null)
            {
                throw new ArgumentNullException("messageHandler");
            }

            // GetMappingValue indexes a dictionary, so an enum value with no entry throws
            // KeyNotFoundException here; passing None resolves to the JSON entry.
            defaultRequestMediaTypeMapping = MediaTypeMappings.GetMappingValue(defaultRequestMediaType);
            defaultResponseMediaTypeMapping = MediaTypeMappings.GetMappingValue(defaultResponseMediaType);

            client = new HttpClient(messageHandler, false);
            // Clearing first leaves exactly one Accept value on the client.
            client.DefaultRequestHeaders.Accept.Clear();
            // Accept comes from the request mapping, not the response mapping: with request Xml
            // and response Json the client sends Accept: text/xml but reads typed responses with
            // the JSON formatter.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(defaultRequestMediaTypeMapping.MediaType));

            if (timeout != null)
            {
                client.Timeout = timeout.Value;
            }

            // Reads the process-wide ServicePointManager callback, so a callback set anywhere in
            // the process makes construction fail; the check runs after the client has already
            // been built.
            if (ServicePointManager.ServerCertificateValidationCallback != null)
            {
                throw new HttpClientCertificateValidationException("ServerCertificateValidationCallback modified");
            }
        }

        /// <summary>
        /// Uses a plain HttpClientHandler, so a failed send is not retried.
        /// </summary>
        public static HttpClientWrapper CreateDefaultInstance(MediaTypes requestMediaType = MediaTypes.Json, MediaTypes responseMediaType = MediaTypes.Json, TimeSpan? timeout = null)
        {
            var handler = new HttpClientHandler();
            return new HttpClientWrapper(handler, requestMediaType, responseMediaType, timeout);
        }

        /// <summary>
        /// RetryHandler is given no try count, so it uses its default of two attempts.
        /// </summary>
        public static HttpClientWrapper CreateRetryInstance(MediaTypes requestMediaType = MediaTypes.Json, MediaTypes responseMediaType = MediaTypes.Json, TimeSpan? timeout = null)
        {
            var handler = new RetryHandler(new HttpClientHandler());
            return new HttpClientWrapper(handler, requestMediaType, responseMediaType, timeout);
        }

        /// <summary>
        /// The headers list are added to the request. Make sure there are no conflicts
        /// </summary>
        /// <param name="headers"></param>
        public async Task<T> GetAsync<T>(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None, MediaTypes responseMediaTypeOverride = MediaTypes.None)
        {
            // new Uri(uri) throws on a null or relative string; the catch-all below turns that
            // into an HttpClientRequestException carrying the URI.
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Get })
                {
                    // Sets the request media type header based on the override, otherwise does not.
                    // The default is to rely this on the wrapper's configured instance 
                    GetRequestOverride(request, requestMediaTypeOverride);
                    // The Expected output requires a response type, this either defaults to the configured instance of the override passed into the get.
                    MediaTypeMappingValue responseMediaType = GetResponseOverride(responseMediaTypeOverride);
                    request.AddHeaders(headers);
                    // No cancellation token is passed, so only client.Timeout limits the call; a
                    // timeout surfaces as a TaskCanceledException, which the catch-all wraps.
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    // Any status outside 200–299 throws and carries both request and response; for
                    // example, a 404 raises an exception rather than returning default(T).
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }
                    // Only the one chosen formatter is offered, so a JSON mapping facing an XML
                    // body fails to read, and that error is wrapped by the catch-all.
                    return await response.Content.ReadAsAsync<T>(new[] { responseMediaType.MediaTypeFormatter }).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException)
            {
                // Transport failures, including those MockHandler raises for configured
                // exceptions, reach callers unwrapped, so callers must handle both exception
                // types.
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                // Covers everything else, such as bad URIs, serializer errors and timeouts, and
                // adds the URI to the error.
                throw new HttpClientRequestException(uri, ex);
            }
        }

        /// <summary>
        /// Takes no response override because the body is returned as raw bytes and no formatter is
        /// involved.
        /// </summary>
        public async Task<Stream> GetStreamAsync(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None)
        {
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Get })
                {
                    GetRequestOverride(request, requestMediaTypeOverride);
                    request.AddHeaders(headers);
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }

                    // The using block disposes only the request; the response and its content are
                    // left open, so the caller can still read the returned stream.
                    return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpClientRequestException(uri, ex);
            }
        }

        public async Task<string> GetStringAsync(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None)
        {
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Get })
                {
                    GetRequestOverride(request, requestMediaTypeOverride);
                    request.AddHeaders(headers);
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }
                    // The body is read as text whatever its media type, with no formatter.
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpClientRequestException(uri, ex);
            }
        }

        /// <summary>
        /// The body is serialized with the request mapping's formatter and the response body is
        /// ignored; a success status is the only result.
        /// </summary>
        public async Task PutAsync<TIn>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None)
        {
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Put })
                {
                    // Returns the default request mapping when no override is given; an override
                    // also adds an Accept header to this request only.
                    MediaTypeMappingValue requestMediaType = GetRequestOverride(request, requestMediaTypeOverride);
                    // ObjectContent serializes resource only when the request is sent, so
                    // serializer errors show up during SendAsync and are wrapped by the catch-all.
                    request.Content = new ObjectContent<TIn>(resource, requestMediaType.MediaTypeFormatter);
                    request.AddHeaders(headers);
                    var response = await client.SendAsync(request).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpClientRequestException(uri, ex);
            }
        }

        /// <summary>
        /// Works like PutAsync, then reads the response with the response mapping's formatter; the
        /// two overrides are independent, so a JSON body can be sent and an XML reply read.
        /// </summary>
        public async Task<TOut> PutAndReadAsync<TIn, TOut>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None, MediaTypes responseMediaTypeOverride = MediaTypes.None)
        {
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Put })
                {
                    MediaTypeMappingValue requestMediaType = GetRequestOverride(request, requestMediaTypeOverride);
                    // The Expected output requires a response type, this either defaults to the configured instance of the override passed into the get.
                    MediaTypeMappingValue responseMediaType = GetResponseOverride(responseMediaTypeOverride);
                    request.Content = new ObjectContent<TIn>(resource, requestMediaType.MediaTypeFormatter);
                    request.AddHeaders(headers);
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }

                    return await response.Content.ReadAsAsync<TOut>(new[] { responseMediaType.MediaTypeFormatter }).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpClientRequestException(uri, ex);
            }
        }

        /// <summary>
        /// Same flow as PutAsync with the POST method; the response body is discarded.
        /// </summary>
        public async Task PostAsync<TIn>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None)
        {
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Post })
                {
                    MediaTypeMappingValue requestMediaType = GetRequestOverride(request, requestMediaTypeOverride);
                    request.Content = new ObjectContent<TIn>(resource, requestMediaType.MediaTypeFormatter);
                    request.AddHeaders(headers);
                    HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpClientRequestException(uri, ex);
            }
        }

        /// <summary>
        /// POST counterpart of PutAndReadAsync: the body uses the request formatter and the reply
        /// uses the response formatter.
        /// </summary>
        public async Task<TOut> PostAndReadAsync<TIn, TOut>(string uri, TIn resource, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None, MediaTypes responseMediaTypeOverride = MediaTypes.None)
        {
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Post })
                {
                    MediaTypeMappingValue requestMediaType = GetRequestOverride(request, requestMediaTypeOverride);
                    // The Expected output requires a response type, this either defaults to the configured instance of the override passed into the get.
                    MediaTypeMappingValue responseMediaType = GetResponseOverride(responseMediaTypeOverride);
                    request.Content = new ObjectContent<TIn>(resource, requestMediaType.MediaTypeFormatter);
                    request.AddHeaders(headers);
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }

                    return await response.Content.ReadAsAsync<TOut>(new[] { responseMediaType.MediaTypeFormatter }).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpClientRequestException(uri, ex);
            }
        }

        /// <summary>
        /// A DELETE carries no content, so the request override affects only the Accept header.
        /// </summary>
        public async Task DeleteAsync(string uri, IList<KeyValuePair<string, string>> headers = null, MediaTypes requestMediaTypeOverride = MediaTypes.None)
        {
            try
            {
                using (var request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Delete })
                {
                    GetRequestOverride(request, requestMediaTypeOverride);
                    request.AddHeaders(headers);
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpClientRequestException(uri, request, response);
                    }
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (HttpClientRequestException)
            {
                // We already wrapped this exception
                throw;
            }
            catch (Exception ex)
            {
                throw new HttpClientRequestException(uri, ex);
            }
        }

        /// <summary>
        /// Plain pass-through: no status check and no exception wrapping; the caller owns both
        /// request and response. Without ConfigureAwait(false), the continuation resumes on any
        /// captured synchronization context.
        /// </summary>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage requestMessage)
        {
            return await client.SendAsync(requestMessage);
        }

        /// <summary>
        /// Dispose HtttpClient when the class is disposed
        /// </summary>
        public void Dispose()
        {
            // Because the client was built with disposeHandler false, the message handler stays
            // undisposed here.
            client.Dispose();
        }

        /// <summary>
        /// Gets the request media type mapping value. It either gets the override or defaults to the default media type
        /// </summary>
        /// <param name="request"></param>
        /// <param name="mediaTypeOverride"></param>
        /// <returns></returns>
        private MediaTypeMappingValue GetRequestOverride(HttpRequestMessage request, MediaTypes mediaTypeOverride)
        {                 
            // None acts as the "no override" marker, so MediaTypeMappings' own None entry is never
            // looked up on this path.
            if (mediaTypeOverride != MediaTypes.None)
            {
                MediaTypeMappingValue mediaTypeMappingValue = MediaTypeMappings.GetMappingValue(mediaTypeOverride);
                // Headers.Add validates the value and adds it to this request only; the client's
                // default Accept header is not changed for later calls.
                request.Headers.Add("Accept", mediaTypeMappingValue.MediaType);
                return mediaTypeMappingValue;
            }
            return defaultRequestMediaTypeMapping;
        }

        /// <summary>
        /// Gets the Response media type mapping value. It either gets the override or defaults to the default media type
        /// </summary>
        /// <param name="mediaTypeOverride"></param>
        /// <returns></returns>
        private MediaTypeMappingValue GetResponseOverride(MediaTypes mediaTypeOverride)
        {
            // Only chooses the formatter used for reading; no header is set for the response type.
            if (mediaTypeOverride != MediaTypes.None)
            {
                MediaTypeMappingValue mediaTypeMappingValue = MediaTypeMappings.GetMappingValue(mediaTypeOverride);
                return mediaTypeMappingValue;
            }
            return defaultResponseMediaTypeMapping;
        }
    }
}
