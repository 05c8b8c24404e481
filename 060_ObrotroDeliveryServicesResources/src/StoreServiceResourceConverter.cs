/*
 * Turns the resource DTOs returned by a store service into Resource objects for one farm.
 * BuildAppAndDocResources first reads the farm's aggregation group from the context into a field.
 * It then drops DTOs missing an id, title or resource type, keeps only DTOs whose type is one of
 * the requested application, desktop or document types, and maps each remaining DTO through
 * MapResource. MapResource reads that aggregation-group field, so its aggregation data is only
 * correct when BuildAppAndDocResources has set the field first. A DTO that fails to map is logged
 * and left out instead of failing the whole batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Exceptions;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Logging;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource
{
    /// <summary>
    /// Holds per-farm settings fixed at construction plus the aggregation group of the call in
    /// progress; each BuildAppAndDocResources call overwrites that group.
    /// </summary>
    [Localizable(false)]
    public sealed class StoreServiceResourceConverter : IStoreServiceResourceConverter
    {
        // ReSharper disable once InconsistentNaming
        private readonly MPSFarmConfig farmConfig;

        /// <summary>
        /// When true, every desktop-typed resource is flagged as treat-as-app; when false, only
        /// desktops carrying the TreatAsApp keyword are flagged.
        /// </summary>
        private readonly bool treatDesktopsAsApps;

        /// <summary>
        /// Set at the start of each BuildAppAndDocResources call and read by MapResource; null
        /// means resources get no aggregation group or aggregation id.
        /// </summary>
        private string aggregationGroup;

        /// <summary>
        /// Used only to turn the one-time access URL of a DTO into a pre-launch URL for the sso
        /// property.
        /// </summary>
        private IStoreServiceUrlRepository storeServiceUrlRepository;

        public StoreServiceResourceConverter(MPSFarmConfig farmConfig, IStoreServiceUrlRepository storeServiceUrlRepository, bool treatDesktopsAsApps)
        {
            // Only farmConfig is checked here; the URL repository is stored as given.
            if (farmConfig == null)
            {
                throw new ArgumentNullException("farmConfig");
            }

            this.farmConfig = farmConfig;
            this.storeServiceUrlRepository = storeServiceUrlRepository;
            this.treatDesktopsAsApps = treatDesktopsAsApps;
        }

        /// <summary>
        /// Instantiates a <see cref="IStoreServiceResourceConverter"/> that uses the given globalConfiguration and farmConfig.
        /// </summary>
        /// <param name="farmConfig">The farmConfig to use for identifying the store service and to inform the attribution of resources to it.</param>
        /// <param name="globalConfiguration">The configuration for the source.</param>
        /// <returns>the instance of the converter</returns>
        public static IStoreServiceResourceConverter CreateDefaultInstance(MPSFarmConfig farmConfig, GlobalConfiguration globalConfiguration)
        {
            // Takes the treat-desktops-as-apps switch from the global configuration and builds the
            // URL repository from the same two configurations.
            return new StoreServiceResourceConverter(
                farmConfig,
                StoreServiceUrlRepository.CreateDefaultInstance(farmConfig, globalConfiguration),
                globalConfiguration.TreatDesktopsAsApps);
        }

        public List<Resource> BuildAppAndDocResources(List<ResourceDto> publishedAppsAndDocs, Context env, HashSet<string> requiredResourceTypes)
        {
            // An empty string from the context is normalized to null: a stored value of "" leaves
            // aggregation fields unset, while a value like "GroupA" is applied to every mapped
            // resource.
            var previousAggregationGroup = env.GetAggregationGroup(this.farmConfig.Name);
            this.aggregationGroup = !string.IsNullOrEmpty(previousAggregationGroup) ? previousAggregationGroup : null;

            var result = new List<Resource>();

            // A null DTO list yields an empty result rather than an exception.
            if (publishedAppsAndDocs != null)
            {
                // Both helpers are lazy iterators; ToList forces validation, including its logging
                // of invalid DTOs, to run in full here before filtering starts.
                var validatedResourceDtos = ValidateResources(publishedAppsAndDocs).ToList();
                var filteredResourceDtos = FilterResource(validatedResourceDtos, requiredResourceTypes).ToList();

                foreach (var resourceDto in filteredResourceDtos)
                {
                    var resource = this.MapResource(resourceDto);
                    // MapResource logs and returns null when any mapping step throws, so that DTO
                    // is skipped and the rest still map.
                    if (resource != null)
                    {
                        result.Add(resource);
                    }
                }
            }

            return result;
        }

        private Resource MapResource(ResourceDto app)
        {
            try
            {
                Resource r = new ResourceImpl();
                // The id combines the farm name with the DTO id, so the same DTO id from two farms
                // gives distinct resource ids; the raw DTO id is kept separately as the id at
                // source.
                r.SetId(SingleResourceId.Format(this.farmConfig.Name, app.GetId()));
                r.SetIdAtSource(app.GetId());
                var path = app.GetPath();
                path = path ?? string.Empty;
                r.SetDisplayPath(path);
                r.SetDisplayName(app.GetTitle());
                r.SetNameOfSource(this.farmConfig.Name);
                r.SetTypeOfSource(FarmType.Store);
                var appEnabled = app.GetEnabled();
                // Enabled is only set when the DTO states it; otherwise the Resource keeps its own
                // default.
                if (appEnabled.HasValue)
                {
                    r.SetEnabled(appEnabled.Value);
                }

                this.PopulateClientTypes(app, r);

                r.SetResourceTypes(new[] { app.GetResourceType() });
                r.SetAccessUrl(app.GetContentLocation());

                r.SetIsMandatory(app.GetMandatoryResource());

                var keywords = app.GetKeywords();
                if (keywords != null)
                {
                    r.SetKeywords(keywords);

                    // The check runs on the keywords just stored on the resource: a DTO whose
                    // keywords include "auto" becomes auto-provisioned, and a null keyword list is
                    // replaced by an empty one instead.
                    if (r.GetKeywords().Contains("auto"))
                    {
                        r.SetIsAutoProvisioned(true);
                    }
                }
                else
                {
                    r.SetKeywords(Enumerable.Empty<string>());
                }

                if (this.aggregationGroup != null)
                {
                    r.SetAggregationGroup(this.aggregationGroup);
                    // The aggregation id is built from the group, the title and app.GetPath()
                    // called again, not from the empty-string-defaulted display path.
                    r.SetAggregationId(AggregatedResourceId.Format(this.aggregationGroup, app.GetTitle(), app.GetPath()));
                }

                r.SetDescription(app.GetSummary());
                r.SetOriginalDescription(app.GetSummary());
                // Treat-as-app applies only to desktop-typed resources; an application DTO with
                // the TreatAsApp keyword is left unflagged.
                if (app.GetResourceType().Equals("Obrotro.MPS.Desktop"))
                {
                    if (this.treatDesktopsAsApps || r.GetKeywords().Contains("TreatAsApp"))
                    {
                        r.SetIsTreatAsApp(true);
                    }
                }

                var properties = app.GetProperties();
                var propertyD = new Dictionary<string, List<string>>();

                // When the DTO has a non-empty one-time access URL, it is rewritten through the
                // URL repository and stored as the single value of the "sso" property, added
                // before the DTO's own properties.
                var accessOneTimeTicket = app.GetAccessOneTimeTicket();
                if (accessOneTimeTicket != null)
                {
                    var sso = accessOneTimeTicket.Url;
                    if (!string.IsNullOrEmpty(sso))
                    {
                        sso = this.storeServiceUrlRepository.GetPreLaunchUrl(sso);
                        propertyD.Add("sso", new List<string> { sso });
                    }
                }

                if (properties != null)
                {
                    // ToDictionary throws when two properties share a name; the catch below then
                    // drops the whole resource.
                    propertyD.AddAll(properties.ToDictionary(propertyDto => propertyDto.Name, propertyDto => propertyDto.Values));
                }

                // Properties are set only when at least one entry exists, so a resource with
                // neither an sso URL nor DTO properties gets none.
                if (propertyD.Count > 0)
                {
                    r.SetProperties(new PublicAPI.coreapi.PropertyValues(propertyD));
                }

                r.SetProduct(this.farmConfig.Product);
                r.SetRestrictPoPs(this.farmConfig.RestrictPoPs);
                r.SetFeedGuid(this.farmConfig.FeedGuid);

                var images = app.GetImages();
                if (images != null)
                {
                    // Every image yields an icon entry with its size and depth and the fixed
                    // format "PNG"; two images of sizes 32 and 48 give two entries.
                    var icons = images.Select(image => new IconType(image.Size, image.Depth, "PNG")).ToList();
                    r.SetMultiImageIconsInfo(icons);
                }

                // Any exception from this line, like any in the try block, ends in the catch below
                // and the resource is dropped.
                r.SetImageUrl(app.GetImage().Url);
                r.SetFullIconHash(app.GetImageHash());

                return r;
            }
            catch (Exception e)
            {
                // The failure goes to both the source logger and the tracer, and the null result
                // tells the caller to skip this DTO.
                StoreServicesSourceLogger.LogError(e, "Resource mapping failed:" + e.Message);
                TraceHelper.Tracer.WriteError(e.Message);
                return null;
            }
        }

        private void PopulateClientTypes(ResourceDto sourceDto, Resource targetResource)
        {
            var clientTypes = sourceDto.GetClientTypes();

            // With a null or empty client type list the resource's access client types are left
            // unset rather than set to an empty list.
            if (clientTypes == null || !clientTypes.Any())
            {
                return;
            }

            var convertedClientTypes = new List<ClientType>();

            foreach (var type in clientTypes)
            {
                // Strings that ClientType.fromString does not recognize give null and are skipped;
                // if none are recognized, an empty list is still set.
                var converted = ClientType.fromString(type);
                if (converted != null)
                {
                    convertedClientTypes.Add(converted);
                }
            }

            targetResource.SetAccessClientTypes(convertedClientTypes);
        }

        private IEnumerable<ResourceDto> FilterResource(IEnumerable<ResourceDto> resources, HashSet<string> requiredResourceTypes)
        {
            // The three flags are computed once per call; a DTO of any other type, or of a type
            // the caller did not request, is dropped.
            var applicationsRequired = requiredResourceTypes.Contains("Obrotro.MPS.Application");
            var desktopsRequired = requiredResourceTypes.Contains("Obrotro.MPS.Desktop");
            var docsRequired = requiredResourceTypes.Contains("Obrotro.MPS.Document");

            foreach (var resource in resources)
            {
                var resourceType = resource.GetResourceType();

                // String.Equals here is ordinal, so the DTO type must match the requested type
                // exactly, including case.
                if ((applicationsRequired && resourceType.Equals("Obrotro.MPS.Application")) ||
                    (desktopsRequired && resourceType.Equals("Obrotro.MPS.Desktop")) ||
                    (docsRequired && resourceType.Equals("Obrotro.MPS.Document")))
                {
                    yield return resource;
                }
            }
        }
        /// <summary>
        /// Yields each DTO with a non-empty id, title and resource type; any other DTO is logged
        /// through an InvalidResourceException listing every failing field with its value, and is
        /// dropped without throwing.
        /// </summary>
        private IEnumerable<ResourceDto> ValidateResources(IEnumerable<ResourceDto> resources)
        {
            foreach (var resource in resources)
            {
                var validResource = true;
                // Collects every failing field, not just the first; a DTO with an empty id and a
                // null title records two entries.
                var invalidFields = new List<KeyValuePair<string, object>>();

                var id = resource.GetId();
                if (string.IsNullOrEmpty(id))
                {
                    validResource = false;
                    invalidFields.Add(new KeyValuePair<string, object>(BaseResourceDtoExtensions.IdElement, id));
                }

                var title = resource.GetTitle();
                if (string.IsNullOrEmpty(title))
                {
                    validResource = false;
                    invalidFields.Add(new KeyValuePair<string, object>(BaseResourceDtoExtensions.TitleElement, title));
                }

                var resourceType = resource.GetResourceType();
                if (string.IsNullOrEmpty(resourceType))
                {
                    validResource = false;
                    invalidFields.Add(new KeyValuePair<string, object>(BaseResourceDtoExtensions.ResourceTypeElement, resourceType));
                }

                if (validResource)
                {
                    yield return resource;
                }
                else
                {
                    var invalidResourceException = new InvalidResourceException(invalidFields);
                    StoreServicesSourceLogger.LogError(invalidResourceException, invalidResourceException.Message);
                    TraceHelper.Tracer.WriteError(invalidResourceException.Message);
                }
            }
        }
    }
}
