/*
 * Fetches PNG icon images for store resources and attaches them to each resource, caching the
 * fetched lists in a static dictionary keyed by the resource's full icon hash. For every resource
 * not yet cached, each distinct allowed size and colour depth is requested from the resource
 * client at the image URL supplied by the URL repository, first without a token. Once the store
 * answers with an authentication challenge, a delegated token is obtained once and reused for
 * every later request in the same call. Any failure while fetching a resource's icons is logged
 * and swallowed, so enumeration of the remaining resources goes on, and the synchronous and async
 * paths follow the same steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Models;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Security;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.StoreFrontConfiguration.Interfaces;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories
{
    /// <summary>
    /// Instances keep no per-call state: the token and challenge flag live in locals of each call,
    /// while the image cache is shared by every instance.
    /// </summary>
    public class StoreServiceIconRepository : IStoreServiceIconRepository
    {
        // Sorted smallest to largest
        // Need to support 24x24 for the old header
        private static readonly int[] AllowedIconSizes = new int[] { 16, 24, 32, 48, 64, 96, 128, 256, 512 };
        /// <summary>
        /// Its results carry either an AuthChallenge or the image bytes in Resource; the code
        /// treats a non-null AuthChallenge as a refused request.
        /// </summary>
        private readonly IStoreServicesResourceClient resourcesClient;
        /// <summary>
        /// Optional; when present, its AuthDomain is added to a challenge before a delegated token
        /// is requested.
        /// </summary>
        private readonly ICloudCustomer cloudCustomer;
        /// <summary>
        /// Supplies the image URL and the client address that go with each image request.
        /// </summary>
        private readonly IStoreServiceUrlRepository storeServiceUrlRepository;
        private readonly IDelegatedTokenClient delegatedTokenClient;

        /// <summary>
        /// Shared across all instances and threads. An entry is added only after every allowed size
        /// of a resource was fetched without an exception, and it stays until ClearImageCache runs;
        /// resources with the same full icon hash reuse the same list.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<WingImageContent>> imageCache =
            new ConcurrentDictionary<string, List<WingImageContent>>();

        /// <summary>
        /// farmConfig and globalConfig are only checked for null here and are not kept;
        /// cloudCustomer may be null, which turns off the auth-domain step.
        /// </summary>
        public StoreServiceIconRepository(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig,
            IStoreServicesResourceClient resourcesClient, IStoreServiceUrlRepository storeServiceUrlRepository,
            IDelegatedTokenClient delegatedTokenClient, ICloudCustomer cloudCustomer = null)
        {
            if (globalConfig == null)
            {
                throw new ArgumentNullException("globalConfig");
            }

            if (farmConfig == null)
            {
                throw new ArgumentNullException("farmConfig");
            }

            if (resourcesClient == null)
            {
                throw new ArgumentNullException("resourcesClient");
            }

            if (storeServiceUrlRepository == null)
            {
                throw new ArgumentNullException("storeServiceUrlRepository");
            }

            this.resourcesClient = resourcesClient;
            this.cloudCustomer = cloudCustomer;
            this.storeServiceUrlRepository = storeServiceUrlRepository;
            this.delegatedTokenClient = delegatedTokenClient;
        }

        /// <summary>
        /// Builds the repository with the default resource client, a URL repository made from the
        /// same configuration, a delegated-token wrapper, and whatever ICloudCustomer the service
        /// locator has registered, if any.
        /// </summary>
        public static IStoreServiceIconRepository CreateDefaultInstance(MPSFarmConfig farmConfig,
            GlobalConfiguration globalConfig)
        {
            return new StoreServiceIconRepository(farmConfig, globalConfig,
                StoreServicesResourceClient.CreateDefaultInstance(),
                StoreServiceUrlRepository.CreateDefaultInstance(farmConfig, globalConfig),
                new DelegatedTokenClientWrapper(),
                ServiceLocation.GetInstanceOrDefault<ICloudCustomer>());
        }

        /// <summary>
        /// Single-resource form: wraps the resource in a one-item list, so caching and
        /// authentication follow the list path.
        /// </summary>
        public void GetResourceIcons(Resource resource, Context context)
        {
            GetResourcesIcons(new List<Resource> {resource}, context);
        }

        public async Task GetResourceIconsAsync(Resource resource, Context context)
        {
            await GetResourcesIconsAsync(new List<Resource> { resource }, context);
        }

        /// <summary>
        /// Resources are handled in order; a challenge met on one resource sets hasAuthentication
        /// and delegatedToken for the rest of the call, so later resources skip the anonymous
        /// request and go straight to the token request.
        /// </summary>
        public void GetResourcesIcons(List<Resource> resources, Context context)
        {
            string delegatedToken = null;
            bool hasAuthentication = false;
            foreach (var resource in resources)
            {
                // A null or empty hash skips the resource entirely, leaving its icons untouched
                // and nothing cached.
                var iconHash = resource.GetFullIconHash();

                //check for null basically because we failed to get the hash
                if (!string.IsNullOrEmpty(iconHash))
                {
                    List<WingImageContent> images;
                    // On a cache hit the cached list is assigned to the resource with no network
                    // request.
                    if (!imageCache.TryGetValue(iconHash, out images))
                    {
                        // If there's an exception getting an icon, try again. We may have another icon of a
                        // different size so we can still get an image to enumerate.
                        try
                        {
                            // Created before any fetch so that, if a later size fails, the
                            // resource still receives the images gathered so far; that partial
                            // list is not cached, so a later call retries.
                            images = new List<WingImageContent>();
                            // Null icon info counts as no icons. Sizes outside AllowedIconSizes
                            // are dropped and duplicates collapse because anonymous types compare
                            // by value: info of 32/32bpp, 32/32bpp, 20/32bpp and 48/8bpp yields
                            // two requests, (32, 32) and (48, 8). An empty result leaves an empty
                            // list that is still cached.
                            var iconSizes = (resource.GetMultiImageIconsInfo() ?? new IconType[0])
                                .Where(x => AllowedIconSizes.Contains(x.Size))
                                .Select(x => new { Size = x.Size, Bpp = x.ColorDepth })
                                .Distinct();

                            // In addition to forwarding the gateway-related header to the Store service, the Store service is also
                            // going to forward the headers and protocols from the request to the secondary services, 
                            // such as Icon Service and Aggregated Feed Service in Home/Store scenario.
                            // These headers and protocols will determin how the client requests are routed to the gateways.
                            var requestHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContextBaseUtilities.Current.Request);
                            // Computed once per resource and passed to every image request for it.
                            var clientAddress = storeServiceUrlRepository.GetClientAddress(context);
                            foreach (var icon in iconSizes)
                            {
                                // The same URL serves every size; the size travels to the client
                                // as a separate argument.
                                var url = storeServiceUrlRepository.GetResourceImageUrl(resource.GetImageUrl());
                                // Placeholder so imageData is assigned when authentication is
                                // already known from an earlier icon and the anonymous request is
                                // skipped; the authenticated request below then replaces it.
                                AuthenticatedResource<byte[]> imageData = new AuthenticatedResource<byte[]>(null, null);
                                if (!hasAuthentication)
                                {
                                    imageData = resourcesClient.GetPngImageData(url, null, icon.Size, requestHeaders, 
                                        clientAddress, context.ClientDeviceInfo.ClientName);

                                    // A challenge here moves this image and every later one in the
                                    // call onto the token path.
                                    if (imageData.AuthChallenge != null)
                                    {
                                        hasAuthentication = true;
                                    }
                                }

                                if (hasAuthentication)
                                {
                                    // The token is requested at most once per call; at that point
                                    // imageData holds the challenge from the anonymous request
                                    // just made.
                                    if (string.IsNullOrEmpty(delegatedToken))
                                    {
                                        if (cloudCustomer != null)
                                        {
                                            // Add AD for WSS on embedded token request
                                            imageData.AuthChallenge.AddAthenaAuthDomain(cloudCustomer.AuthDomain);
                                        }

                                        // The token is obtained for the caller's claims principal
                                        // carried in context.
                                        delegatedToken =
                                            this.delegatedTokenClient.GetDelegatedToken(imageData.AuthChallenge, context.ClaimsPrincipal);

                                        // Throwing here lands in the catch below, so the failure
                                        // is logged and the resource keeps whatever images were
                                        // already gathered.
                                        if (delegatedToken == null)
                                        {
                                            Exception ex;
                                            Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                                            TraceHelper.Tracer.WriteError(ex.Message);
                                            throw ex;
                                        }
                                    }

                                    // Repeats the request for the same size, now carrying the
                                    // token.
                                    imageData = resourcesClient.GetPngImageData(url, delegatedToken, icon.Size, requestHeaders, 
                                        clientAddress, context.ClientDeviceInfo.ClientName);
                                    //Neither client or delegate work. Throw
                                    if (imageData.AuthChallenge != null)
                                    {
                                        // A second challenge means the token was refused; this
                                        // throw is caught below like any other fetch failure.
                                        Exception ex;
                                        Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                                        TraceHelper.Tracer.WriteError(ex.Message);
                                        throw ex;
                                    }
                                }

                                // Each image is tagged with the requested size and colour depth,
                                // not with values read from the returned bytes.
                                var imageContent = new WingImageContent(imageData.Resource, ImageFormat.Png,
                                    icon.Size, icon.Bpp);

                                images.Add(imageContent);
                            }

                            // If another thread cached the same hash meanwhile, TryAdd keeps that
                            // entry and this list is used only for the current resource.
                            imageCache.TryAdd(iconHash, images);
                        }
                        catch (Exception ex)
                        {
                            // Ignore failure to get an icon.
                            Logging.StoreServicesSourceLogger.LogError(ex, "Image unavailable, application will continue to enumerate.");
                            // Any exception from the fetches, including the authentication throws
                            // above, ends here; processing moves on to assigning the images and
                            // then to the next resource.
                            TraceHelper.Tracer.WriteError("Image unavailable, application will continue to enumerate.");
                        }
                    }

                    // If we previously updated resource's icons, we may have new ones from another resource.
                    // The value that we set later overrides the value that we previously set.
                    resource.SetMultiImageCollection(images);
                }
            }
        }

        /// <summary>
        /// Async twin of GetResourcesIcons with the same order of steps, caching and error
        /// handling; only the image requests are awaited, while the token request stays
        /// synchronous.
        /// </summary>
        public async Task GetResourcesIconsAsync(List<Resource> resources, Context context)
        {
            string delegatedToken = null;
            bool hasAuthentication = false;
            foreach (var resource in resources)
            {
                var iconHash = resource.GetFullIconHash();

                //check for null basically because we failed to get the hash
                if (!string.IsNullOrEmpty(iconHash))
                {
                    List<WingImageContent> images;
                    if (!imageCache.TryGetValue(iconHash, out images))
                    {
                        // If there's an exception getting an icon, try again. We may have another icon of a
                        // different size so we can still get an image to enumerate.
                        try
                        {
                            images = new List<WingImageContent>();
                            var iconSizes = (resource.GetMultiImageIconsInfo() ?? new IconType[0])
                                .Where(x => AllowedIconSizes.Contains(x.Size))
                                .Select(x => new { Size = x.Size, Bpp = x.ColorDepth })
                                .Distinct();

                            // Unlike the request from SF server, the request from WPM to ss server could not pass the forward to non-DS headers.
                            // (e.g. the 'Via' or 'X-Forwarded-For'), so we need compose the forward headers from the request.
                            var requestHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContextBaseUtilities.Current.Request);
                            var clientAddress = storeServiceUrlRepository.GetClientAddress(context);
                            foreach (var icon in iconSizes)
                            {
                                var url = storeServiceUrlRepository.GetResourceImageUrl(resource.GetImageUrl());
                                AuthenticatedResource<byte[]> imageData = new AuthenticatedResource<byte[]>(null, null);
                                if (!hasAuthentication)
                                {
                                    imageData = await resourcesClient.GetPngImageDataAsync(url, null, icon.Size, requestHeaders,
                                        clientAddress, context.ClientDeviceInfo.ClientName);

                                    if (imageData.AuthChallenge != null)
                                    {
                                        hasAuthentication = true;
                                    }
                                }

                                if (hasAuthentication)
                                {
                                    if (string.IsNullOrEmpty(delegatedToken))
                                    {
                                        if (cloudCustomer != null)
                                        {
                                            // Add AD for WSS on embedded token request
                                            imageData.AuthChallenge.AddAthenaAuthDomain(cloudCustomer.AuthDomain);
                                        }

                                        delegatedToken = this.delegatedTokenClient.GetDelegatedToken(imageData.AuthChallenge, context.ClaimsPrincipal);

                                        if (delegatedToken == null)
                                        {
                                            Exception ex;
                                            Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                                            TraceHelper.Tracer.WriteError(ex.Message);
                                            throw ex;
                                        }
                                    }

                                    imageData = await resourcesClient.GetPngImageDataAsync(url, delegatedToken, icon.Size, requestHeaders,
                                        clientAddress, context.ClientDeviceInfo.ClientName);
                                    //Neither client or delegate work. Throw
                                    if (imageData.AuthChallenge != null)
                                    {
                                        Exception ex;
                                        Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                                        TraceHelper.Tracer.WriteError(ex.Message);
                                        throw ex;
                                    }
                                }

                                var imageContent = new WingImageContent(imageData.Resource, ImageFormat.Png,
                                    icon.Size, icon.Bpp);

                                images.Add(imageContent);
                            }

                            imageCache.TryAdd(iconHash, images);
                        }
                        catch (Exception ex)
                        {
                            // Ignore failure to get an icon.
                            Logging.StoreServicesSourceLogger.LogError(ex, "Image unavailable, application will continue to enumerate.");
                            TraceHelper.Tracer.WriteError("Image unavailable, application will continue to enumerate.");
                        }
                    }

                    // If we previously updated resource's icons, we may have new ones from another resource.
                    // The value that we set later overrides the value that we previously set.
                    resource.SetMultiImageCollection(images);
                    images = null;
                }
            }
        }

        /// <summary>
        /// Empties the cache shared by all instances, so later calls fetch every icon again.
        /// </summary>
        public static void ClearImageCache()
        {
            imageCache.Clear();
        }
    }
}
