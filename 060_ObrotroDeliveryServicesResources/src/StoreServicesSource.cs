/*
 * Exposes one store-service farm as a resource source for queries. Each query, sync or async,
 * first checks that the context holds an access token for this source and that the query asks for
 * a folder, application, desktop or document type; otherwise it returns not-applicable without
 * fetching anything. For an applicable query it fetches DTOs from the resource repository,
 * converts them with the injected converter, hands the built list to the icon repository, then
 * applies the query's own filter. Failures in these steps are logged and rethrown as
 * SourceIOException. The password, token and identity members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Logging;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.types;
using Exception = System.Exception;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource
{
    /// <summary>
    /// The three collaborator fields are set once in the constructor and shared by the sync and
    /// async query paths.
    /// </summary>
    public class StoreServicesSource : BaseProvider, ISource, PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester
    {
        private readonly IStoreServiceResourceRepository serviceResourceRepository;

        private readonly IStoreServiceIconRepository serviceIconRepository;

        private readonly IStoreServiceResourceConverter storeServiceResourceConverter;

        /// <summary>
        /// Every argument is checked for null, but globalConfig and env are not kept; from
        /// farmConfig only the name is kept, as Name.
        /// </summary>
        public StoreServicesSource(
            MPSFarmConfig farmConfig,
            GlobalConfiguration globalConfig,
            StaticEnvironmentAdaptor env,
            IStoreServiceResourceRepository serviceResourceRepository,
            IStoreServiceIconRepository serviceIconRepository,
            IStoreServiceResourceConverter storeServiceResourceConverter)
        {
            if (farmConfig == null)
            {
                throw new ArgumentNullException("farmConfig");
            }

            if (globalConfig == null)
            {
                throw new ArgumentNullException("globalConfig");
            }

            if (env == null)
            {
                throw new ArgumentNullException("env");
            }

            if (serviceResourceRepository == null)
            {
                throw new ArgumentNullException("serviceResourceRepository");
            }

            if (serviceIconRepository == null)
            {
                throw new ArgumentNullException("serviceIconRepository");
            }

            if (storeServiceResourceConverter == null)
            {
                throw new ArgumentNullException("storeServiceResourceConverter");
            }

            this.Name = farmConfig.Name;
            this.serviceResourceRepository = serviceResourceRepository;
            this.serviceIconRepository = serviceIconRepository;
            this.storeServiceResourceConverter = storeServiceResourceConverter;
        }

        /// <summary>
        /// Instantiates a <see cref="StoreServicesSource"/> that uses the given globalConfiguration and farmConfig.
        /// </summary>
        /// <param name="farmConfig">The farmConfig to use for the store service.</param>
        /// <param name="globalConfig">The global configuration for the source.</param>
        /// <param name="env">the Static Environment Adaptor</param>
        /// <returns>The default instance.</returns>
        public static StoreServicesSource CreateDefaultInstance(
            MPSFarmConfig farmConfig, GlobalConfiguration globalConfig, StaticEnvironmentAdaptor env)
        {
            // All three collaborators are built from the same farm and global configuration, so
            // the converter, resource repository and icon repository all serve this one farm.
            return new StoreServicesSource(
                farmConfig,
                globalConfig,
                env,
                StoreServiceResourceRepository.CreateDefaultInstance(farmConfig, globalConfig),
                StoreServiceIconRepository.CreateDefaultInstance(farmConfig, globalConfig),
                StoreServiceResourceConverter.CreateDefaultInstance(farmConfig, globalConfig));
        }

        public override string ComponentDescription
        {
            get
            {
                return "Store Services Source";
            }
        }

        /// <summary>
        /// Equal to the farm name; it is the key used to look up this source's access token and to
        /// inspect the query.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// A context without an access token for this source makes every query not applicable.
        /// </summary>
        public bool RequiresAuthentication
        {
            get
            {
                return true;
            }
        }

        public bool IsRequired
        {
            get
            {
                return false;
            }
        }

        public override async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            try
            {
                HashSet<string> resourceTypesToRequest;
                // The applicability check only reads the context and inspects the query, so a
                // not-applicable query returns before any repository call.
                if (!this.IsQueryApplicable(env, query, out resourceTypesToRequest))
                {
                    return QueryResult.notApplicable();
                }

                // The converter receives the requested type set so it can drop DTOs of types the
                // query did not ask for.
                var resources =
                    this.BuildResourcesFromDtos(
                        await this.serviceResourceRepository.GetResourceDtosAsync(env),
                        env,
                        resourceTypesToRequest);

                // Icons are requested for all built resources before the query filter runs, so
                // resources the filter later removes are included in the icon request.
                await this.serviceIconRepository.GetResourcesIconsAsync(resources, env);
                return new QueryResult(FilterResources(query, resources));
            }
            catch (WebException webex)
            {
                // Web errors go through the dedicated web-exception logger; both catch blocks keep
                // the original as the inner exception of SourceIOException, so callers see one
                // exception type.
                StoreServicesSourceLogger.LogWebException(webex);
                TraceHelper.Tracer.WriteError(webex.Message);
                throw new SourceIOException(webex.Message, webex);
            }
            catch (Exception ex)
            {
                // The log message prefers the inner exception's message when there is one, while
                // the tracer and the rethrown SourceIOException carry the outer message.
                StoreServicesSourceLogger.LogError(ex, ex.InnerException?.Message ?? ex.Message);
                TraceHelper.Tracer.WriteError(ex.Message);
                throw new SourceIOException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Follows the same steps as findResourcesAsync with the blocking repository calls; a
        /// change to either method needs the same change in the other.
        /// </summary>
        public override QueryResult findResources(Query query, Context env)
        {
            try
            {
                HashSet<string> resourceTypesToRequest;
                if (!this.IsQueryApplicable(env, query, out resourceTypesToRequest))
                {
                    return QueryResult.notApplicable();
                }

                var resourceDtos = this.serviceResourceRepository.GetResourceDtos(env);

                var resources = this.BuildResourcesFromDtos(resourceDtos, env, resourceTypesToRequest);

                this.serviceIconRepository.GetResourcesIcons(resources, env);

                return new QueryResult(FilterResources(query, resources));
            }
            catch (WebException webex)
            {
                StoreServicesSourceLogger.LogWebException(webex);
                TraceHelper.Tracer.WriteError(webex.Message);

                throw new SourceIOException(webex.Message, webex);
            }
            catch (Exception ex)
            {
                StoreServicesSourceLogger.LogError(ex, ex.InnerException?.Message ?? ex.Message);
                TraceHelper.Tracer.WriteError(ex.Message);

                throw new SourceIOException(ex.Message, ex);
            }
        }

        /// <summary>
        /// This and the other password, token and identity members below throw
        /// NotSupportedException on every call.
        /// </summary>
        public ChangePasswordResult changePassword(AccessToken token, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }

        public AccessTokenValidity checkAccessTokenWithExpiry(AccessToken token)
        {
            throw new NotSupportedException();
        }

        public Task<AccessTokenValidity> checkAccessTokenWithExpiryAsync(AccessToken token)
        {
            throw new NotSupportedException();
        }

        public AccessTokenValidity checkAccessTokenWithAccountInfo(SIDBasedToken token)
        {
            throw new NotSupportedException();
        }

        public Task<AccessTokenValidity> checkAccessTokenWithAccountInfoAsync(SIDBasedToken token)
        {
            throw new NotSupportedException();
        }

        public Dictionary<AccountInformation, FullAccountInfo> getFullAccountInfo(IEnumerable<AccountInformation> accountInfos)
        {
            throw new NotSupportedException();
        }

        public Task fillInUserIdentityInfo(SIDBasedToken token)
        {
            throw new NotSupportedException();
        }

        private bool IsQueryApplicable(Context context, Query query, out HashSet<string> resourceTypesToRequest)
        {
            // The out set starts empty, so the missing-token branch still returns a non-null,
            // empty set.
            resourceTypesToRequest = new HashSet<string>();
            if (context.getAccessToken(this.Name) == null)
            {
                return false;
            }

            // A query asking only for folders still counts as applicable, though the converter
            // then keeps only application, desktop and document DTOs.
            var inspectionInfo = QueryInspectionInfo.inspectQuery(query, this.Name);
            resourceTypesToRequest = inspectionInfo.getResourceTypesToRequest();
            return resourceTypesToRequest.Contains("Obrotro.Folder") ||
                   resourceTypesToRequest.Contains("Obrotro.MPS.Application") ||
                   resourceTypesToRequest.Contains("Obrotro.MPS.Desktop") ||
                   resourceTypesToRequest.Contains("Obrotro.MPS.Document");
        }

        private List<Resource> BuildResourcesFromDtos(List<Contract.DataTransferObjects.ResourceDto> resourceDtos, Context context, HashSet<string> resourceTypesToRequest)
        {
            // Delegates entirely to the converter, which also reads this farm's aggregation group
            // from the context.
            return this.storeServiceResourceConverter.BuildAppAndDocResources(resourceDtos, context, resourceTypesToRequest);
        }

        private static IEnumerable<Resource> FilterResources(Query query, List<Resource> resources)
        {
            var filteredResources = query.filter(resources);
            // A trace such as "Found 3 (out of 10)" means the query filter kept 3 of the 10
            // converted resources.
            TraceHelper.Tracer.WriteInformation("Found {0} (out of {1}) resources for {2}", filteredResources.Count, resources.Count, query);
            return filteredResources;
        }
    }
}
