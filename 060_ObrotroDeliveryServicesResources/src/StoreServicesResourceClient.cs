/*
 * Fetches a resource list and images from a store-services feed through an injected source client,
 * and returns an authentication challenge as data instead of as an exception. Each public method
 * builds the request URL with extra query values (and a size segment for images), copies the extra
 * headers into a list, and awaits or blocks on the source client. When the call throws
 * HttpClientRequestException, TryGetChallenge decides the outcome: a recognised 401 challenge is
 * parsed into the result, an unrecognised 401 becomes InvalidAuthChallengeException, and any other
 * failure is rethrown. The byte-array methods reuse the image methods and serialise the returned
 * image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Exceptions;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Lib;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Models;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource
{
    /// <summary>
    /// Results come back as AuthenticatedResource, where normally either Resource or AuthChallenge
    /// is filled in, depending on whether the server answered with data or with a recognised
    /// challenge.
    /// </summary>
    public class StoreServicesResourceClient : IStoreServicesResourceClient
    {
        /// <summary>
        /// Every request goes through this one dependency; it is set once in the constructor and
        /// shared by all calls.
        /// </summary>
        private readonly IStoreServicesSourceClient _storeServicesSourceClient;

        public StoreServicesResourceClient(IStoreServicesSourceClient storeServicesSourceClient)
        {
            _storeServicesSourceClient = storeServicesSourceClient;
        }

        /// <summary>
        /// Wires the class to the source client's own default instance, for callers without a
        /// dependency injection setup.
        /// </summary>
        public static IStoreServicesResourceClient CreateDefaultInstance()
        {
            return new StoreServicesResourceClient(StoreServicesSourceClient.CreateDefaultInstance());
        }

        public AuthenticatedResource<ResourcesDto> GetResources(string serviceUrl, string token, bool fullEnumeration, Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
        {
            var result = new AuthenticatedResource<ResourcesDto>(null, null);
            try
            {
                var url = AddEnumerationRequestUriValues(serviceUrl, fullEnumeration, clientAddress, clientName);
                // A null extraHeaders makes Select throw ArgumentNullException, which the catch
                // below does not handle, so it reaches the caller.
                var headers = extraHeaders.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)).ToList();
                // Task.Run starts the async call on a thread-pool thread before blocking, so its
                // continuations do not need the caller's synchronization context to finish.
                var dto = Task.Run(() => _storeServicesSourceClient.GetResourcesAsync(url, token, headers)).ConfigureAwait(false).GetAwaiter().GetResult();
                result.Resource = dto;
            }
            catch (HttpClientRequestException ex)
            {
                // The challenge is resolved against the caller's serviceUrl, not the URL with the
                // added query values.
                if (TryGetChallenge(ex, serviceUrl, out ObneZoChallenge obneZoChallenge))
                {
                    result.AuthChallenge = obneZoChallenge;
                }
                else
                    throw;
            }
            return result;
        }

        /// <summary>
        /// Same flow as GetResources, but awaited instead of blocking the calling thread.
        /// </summary>
        public async Task<AuthenticatedResource<ResourcesDto>> GetResourcesAsync(string serviceUrl, string token, bool fullEnumeration, Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
        {
            var result = new AuthenticatedResource<ResourcesDto>(null, null);
            try
            {
                var url = AddEnumerationRequestUriValues(serviceUrl, fullEnumeration, clientAddress, clientName);
                var headers = extraHeaders.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)).ToList();
                result.Resource = await _storeServicesSourceClient.GetResourcesAsync(url, token, headers);
            }
            catch (HttpClientRequestException ex)
            {
                if (TryGetChallenge(ex, serviceUrl, out ObneZoChallenge obneZoChallenge))
                {
                    result.AuthChallenge = obneZoChallenge;
                }
                else
                    throw;
            }
            return result;
        }

        public AuthenticatedResource<Image> GetPngImage(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
        {
            var result = new AuthenticatedResource<Image>(null, null);
            try
            {
                // serviceUrl is overwritten here, so the challenge in the catch block is parsed
                // against the extended URL with its size segment and query values.
                serviceUrl = AddImageRequestUriValues(serviceUrl, size, clientAddress, clientName);
                var headers = extraHeaders.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)).ToList();
                result.Resource = Task.Run(() => _storeServicesSourceClient.LoadImageAsync(serviceUrl, token, headers)).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (HttpClientRequestException ex)
            {
                if (TryGetChallenge(ex, serviceUrl, out ObneZoChallenge obneZoChallenge))
                {
                    result.AuthChallenge = obneZoChallenge;
                }
                else
                    throw;
            }
            return result;
        }

        /// <summary>
        /// Async twin of GetPngImage; the URL building and challenge handling match it step for
        /// step.
        /// </summary>
        public async Task<AuthenticatedResource<Image>> GetPngImageAsync(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
        {
            var result = new AuthenticatedResource<Image>(null, null);
            try
            {
                serviceUrl = AddImageRequestUriValues(serviceUrl, size, clientAddress, clientName);
                var headers = extraHeaders.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)).ToList();
                result.Resource = await _storeServicesSourceClient.LoadImageAsync(serviceUrl, token, headers);
            }
            catch (HttpClientRequestException ex)
            {
                if (TryGetChallenge(ex, serviceUrl, out ObneZoChallenge obneZoChallenge))
                {
                    result.AuthChallenge = obneZoChallenge;
                }
                else
                    throw;
            }
            return result;
        }

        /// <summary>
        /// Failures other than a recognised challenge come out of GetPngImage as exceptions, so
        /// this method only handles the two outcomes of a returned result.
        /// </summary>
        public AuthenticatedResource<byte[]> GetPngImageData(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
        {
            var binaryResult = new AuthenticatedResource<byte[]>(null, null);
            var imageResult = GetPngImage(serviceUrl, token, size, extraHeaders, clientAddress, clientName);
            // The image is serialised only when no challenge was returned; with a challenge,
            // Resource stays null and only the challenge is passed on.
            if (imageResult.AuthChallenge == null)
            {
                binaryResult.Resource = ImageToByteArray(imageResult.Resource);
            }
            binaryResult.AuthChallenge = imageResult.AuthChallenge;
            return binaryResult;
        }

        public async Task<AuthenticatedResource<byte[]>> GetPngImageDataAsync(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
        {
            var binaryResult = new AuthenticatedResource<byte[]>(null,null);
            var imageResult = await GetPngImageAsync(serviceUrl, token, size, extraHeaders, clientAddress, clientName);
            if (imageResult.AuthChallenge == null)
            {
                binaryResult.Resource = ImageToByteArray(imageResult.Resource);
            }
            binaryResult.AuthChallenge = imageResult.AuthChallenge;
            return binaryResult;
        }

        /// <summary>
        /// add additional parameters to the query that inform the server what the client is capable of.
        /// </summary>
        private static string AddEnumerationRequestUriValues(string uri, bool fullEnumeration, string clientAddress, string clientName)
        {
            // The same "group" key is repeated, one pair per group, so the query carries seven
            // group values by default; with fullEnumeration true, "images" makes it eight.
            var values = new List<Tuple<string, string>> {
                        new Tuple<string, string>("group", "core"),
                        new Tuple<string, string>("group", "launch"),
                        new Tuple<string, string>("group", "keywords"),
                        new Tuple<string, string>("group", "sub"),
                        new Tuple<string, string>("group", "vm"),
                        new Tuple<string, string>("group", "desktop"),
                        new Tuple<string, string>("group", "fta")
                    };

            if (fullEnumeration)
                values.Add(new Tuple<string, string>("group", "images"));

            // The client values are URL-encoded here before the pairs reach the helper, and are
            // left out entirely when null or empty.
            if (!string.IsNullOrEmpty(clientAddress))
                values.Add(new Tuple<string, string>("clientAddress", HttpUtility.UrlEncode(clientAddress)));

            if (!string.IsNullOrEmpty(clientName))
                values.Add(new Tuple<string, string>("clientName", HttpUtility.UrlEncode(clientName)));

            return UriHelpers.AppendQueryStringValues(uri, values);
        }

        /// <summary>
        /// Example: size 64 appends a path segment "64" to the URL, then clientAddress and
        /// clientName are added as query values when present.
        /// </summary>
        private static string AddImageRequestUriValues(string uri, int size, string clientAddress, string clientName)
        {
            var extraSegments = new List<string>();
            extraSegments.Add(size.ToString());
            uri = UriHelpers.AppendUriSegments(uri, extraSegments);

            // When both client values are empty this list stays empty and is still passed to the
            // helper.
            var values = new List<Tuple<string, string>>();
            if (!string.IsNullOrEmpty(clientAddress))
                values.Add(new Tuple<string, string>("clientAddress", HttpUtility.UrlEncode(clientAddress)));

            if (!string.IsNullOrEmpty(clientName))
                values.Add(new Tuple<string, string>("clientName", HttpUtility.UrlEncode(clientName)));

            uri = UriHelpers.AppendQueryStringValues(uri, values);

            return uri;
        }

        /// <summary>
        /// RawFormat makes Save re-encode the image in the format it was loaded in, and the stream
        /// is disposed once the bytes are copied out.
        /// </summary>
        private static byte[] ImageToByteArray(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, image.RawFormat);
                return ms.ToArray();
            }            
        }

        /// <summary>
        /// Returns true with a parsed challenge, returns false so the caller rethrows the original
        /// exception, or throws a new exception for an unrecognised 401.
        /// </summary>
        private bool TryGetChallenge(HttpClientRequestException ex, string serviceUrl, out ObneZoChallenge obneZoChallenge)
        {
            // With no exception or no response there is nothing to inspect, so the method falls
            // through to return false.
            if (ex?.Response != null)
            {
                var isObneZoChallenge = IsObneZoChallenge(ex.Response);
                // Thrown inside the callers' catch blocks, this exception replaces the original
                // one, which is kept as its inner exception.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized && !isObneZoChallenge)
                {
                    throw new InvalidAuthChallengeException($"The remote feed has returned a 401, but the challenge is not a valid obrotro auth challenge.", ex);
                }

                // isObneZoChallenge already implies a 401, so any other status code reaches the
                // false return below.
                if (isObneZoChallenge)
                {
                    // The challenge is parsed from the exception's Headers, with serviceUrl as the
                    // base Uri.
                    var challenge = ObneZoChallenge.Parse(ex.Headers, new Uri(serviceUrl));
                    obneZoChallenge = challenge;
                    return true;
                }
            }
            obneZoChallenge = null;
            return false;
        }

        private static bool IsObneZoChallenge(System.Net.Http.HttpResponseMessage httpResponseMessage)
        {
            // TryGetChallenge checks for a null response before calling, so this guard only fires
            // when the method is called from elsewhere.
            if (httpResponseMessage == null)
            {
                throw new ArgumentNullException(nameof(httpResponseMessage));
            }

            // A response counts as a challenge only when it is a 401 with a non-empty
            // WWW-Authenticate header that ObneZoChallenge recognises.
            return httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized &&
                   httpResponseMessage.Headers != null &&
                   httpResponseMessage.Headers.WwwAuthenticate != null &&
                   !string.IsNullOrEmpty(httpResponseMessage.Headers.WwwAuthenticate.ToString()) &&
                   ObneZoChallenge.IsObneZoChallenge(httpResponseMessage.Headers.WwwAuthenticate.ToString());
        }
    }
}
