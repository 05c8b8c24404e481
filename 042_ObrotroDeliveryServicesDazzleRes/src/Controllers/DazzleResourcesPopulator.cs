/*
 * Copies resource models (ResourceWrapper) into contract ResourceDto objects in two passes, then
 * adds the action URLs each resource exposes. The list-level Populate pairs resources and
 * resourcesDto.Resources by index, first filling plain fields through the single-resource Populate
 * and then adding link, image, icon, power-off, assign and launch URLs. Image metadata is read
 * through a static cache that every instance and thread shares. The per-resource Populate can be
 * called alone, but it sets no action URLs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.DazzleResources.Subscription.DataTransferObjects;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.Utilities;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using DesktopAssignmentType = com.obrotro.wing.types.DesktopAssignmentType;
using ImageDataDto = Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ImageDataDto;
using PropertyValues = PublicAPI.coreapi.PropertyValues;


namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    [Localizable(false)]
    public class DazzleResourcesPopulator : ResourcePopulator
    {
        /// <summary>
        /// Keyed by "Id|SequenceNumber" and shared by all instances; nothing in this class removes
        /// entries. Callers get a copy of each stored list, so the cached list is not changed
        /// through a DTO.
        /// </summary>
        private static readonly ConcurrentDictionary<string, IList<ImageDataDto>> ImageDataCache = new ConcurrentDictionary<string, IList<ImageDataDto>>();

        public DazzleResourcesPopulator(string controllerName, IRouteResolver routeResolver) : base(controllerName, routeResolver)
        {
        }

        /// <summary>
        /// Resources and DTOs are matched by position, so resourcesDto.Resources must hold at least
        /// resources.Count entries or indexing throws.
        /// </summary>
        public override void Populate(ControllerContext controllerContext, List<ResourceWrapper> resources,
                                      ResourcesDto resourcesDto)
        {
            // The count is read once, so both passes cover the same entries.
            int count = resources.Count;
            List<ResourceDto> resDtos = resourcesDto.Resources;
            for (int i = 0; i < count; i++)
                Populate(resources[i], resDtos[i]);


            // Runs after every field is filled and uses the same index pairing, adding URLs to the
            // DTOs just populated.
            PopulateAllResourcesActionLinks(resources, resourcesDto);
        }

        private void PopulateAllResourcesActionLinks(List<ResourceWrapper> resources,
                                                     ResourcesDto resourcesDto)
        {
            // Each template is resolved once per call with a placeholder token as the route value.
            // Each resource then gets its URL by string Replace, so the route is not resolved
            // again for every resource.
            string indexUrlTemplate = ActionUrl(RouteValuesWithId(IndexAction, "___id___"),
                                                "DazzleResources.Index");

            string imageUrlTemplate = ActionUrl(RouteValuesWithThumbprint(ImageAction, "___thumbprint___"),
                                                "DazzleResources.Image");

            string iconUrlTemplate = ActionUrl(RouteValuesWithThumbprint(IconAction, "___thumbprint___"),
                                               "DazzleResources.Icon");

            string machinePowerOffUrlTemplate =
                ActionUrl(RouteValuesWithId(MachinePowerOffAction, "___id___"),
                          "DazzleResources.MachinePowerOff");

            string launchIcaUrlTemplate = ActionUrl(RouteValuesWithId(LaunchIcaAction, "___id___"),
                                                    "DazzleResources.LaunchIca");

            string launchRadeUrlTemplate =
                ActionUrl(RouteValuesWithId(LaunchRadeAction, "___id___"),
                          "DazzleResources.LaunchRade");

            string assignDesktopUrlTemplate =
                ActionUrl(RouteValuesWithId(AssignDesktopAction, "___id___"),
                          "DazzleResources.AssignDesktop");

            for (int i = 0; i < resources.Count; i++)
            {
                ResourceWrapper resourceInfo = resources[i];
                ResourceDto resourceDto = resourcesDto.Resources[i];

                // The same sanitised thumbprint serves the image and icon URLs, and the same
                // sanitised id serves the index, power-off, assign and launch URLs.
                string sanitisedImgHash = IdSanitiser.GetSanitisedId(resourceInfo.ImageThumbprint);
                string sanitisedId = IdSanitiser.GetSanitisedId(resourceInfo.Id);

                string linkUrl = indexUrlTemplate.Replace("___id___", sanitisedId);
                // The link is added only when the substituted URL is non-empty.
                if (!string.IsNullOrEmpty(linkUrl))
                {
                    resourceDto.SetLink(new LinkDto {Url = linkUrl});
                }

                // Image and icon URLs are set for every resource, whatever its type or enabled
                // state.
                string imageUrl = imageUrlTemplate.Replace("___thumbprint___", sanitisedImgHash);
                resourceDto.SetImage(new ImageDto {Url = imageUrl});

                string iconUrl = iconUrlTemplate.Replace("___thumbprint___", sanitisedImgHash);
                resourceDto.SetIcon(new IconDto {Url = iconUrl});

                // Power-off and assign links depend only on what MachineControlUtilities reports
                // for the underlying resource, not on Enabled.
                if (MachineControlUtilities.SupportsMachinePowerOff(resourceInfo.Resource))
                {
                    string machinePowerOffUrl = machinePowerOffUrlTemplate.Replace("___id___", sanitisedId);
                    resourceDto.SetMachinePowerOff(new MachinePowerOffDto {Url = machinePowerOffUrl});
                }
                if (MachineControlUtilities.SupportsAssign(resourceInfo.Resource))
                {
                    string assignDesktopUrl = assignDesktopUrlTemplate.Replace("___id___", sanitisedId);
                    resourceDto.SetAssignDesktop(new AssignDesktopDto {Url = assignDesktopUrl});
                }

                // Launch links go only to enabled resources whose ResourceType is not the document
                // type string.
                if (resourceInfo.Enabled && !"Obrotro.MPS.Document".Equals(resourceInfo.ResourceType))
                {
                    // A null ClientTypes array counts as empty, so such a resource gets no launch
                    // link.
                    string[] clientTypes = resourceInfo.ClientTypes ?? new string[0];

                    // ICA and Rade, return both links
                    if (clientTypes.Contains(ClientTypes.Ica30) ||
                        (clientTypes.Contains(ClientTypes.Rdp) && !clientTypes.Contains(ClientTypes.Ica30)))
                    // Assuming it's an ICA resource if Rdp is contained but not Ica30 - XenApp hook resources
                    {
                        // The condition reduces to "Ica30 or Rdp is listed". For example, {Rdp}
                        // gets an ICA link, {Ica30, Rade} gets both ICA and RADE links, and {Rade}
                        // gets only the RADE link below.
                        string launchIcaUrl = launchIcaUrlTemplate.Replace("___id___", sanitisedId);
                        resourceDto.SetLaunchIca(new LaunchIcaDto {Url = launchIcaUrl});
                    }
                    // This check is independent of the ICA one, so a resource can carry both
                    // launch URLs.
                    if (clientTypes.Contains(ClientTypes.Rade))
                    {
                        string launchRadeUrl = launchRadeUrlTemplate.Replace("___id___", sanitisedId);
                        resourceDto.SetLaunchRade(new LaunchRadeDto {Url = launchRadeUrl});
                    }
                }
            }
        }

        /// <summary>
        /// Fills every non-URL field of one DTO from its wrapper. The image metadata step goes
        /// through the shared cache, so repeated calls for an unchanged Id and SequenceNumber do
        /// not rebuild the image list.
        /// </summary>
        public void Populate(ResourceWrapper resourceInfo, ResourceDto resourceDto)
        {
            PopulateId(resourceDto, resourceInfo);
            PopulateName(resourceDto, resourceInfo);
            PopulateType(resourceDto, resourceInfo);
            PopulateClientTypes(resourceDto, resourceInfo);
            PopulatePath(resourceDto, resourceInfo);
            PopulateDescription(resourceDto, resourceInfo);
            PopulatePlaysFileExtensions(resourceDto, resourceInfo);
            PopulateImageMetadata(resourceDto, resourceInfo);
            PopulateRade(resourceDto, resourceInfo);
            PopulateDesktopInfo(resourceDto, resourceInfo);
            PopulateVPrefer(resourceDto, resourceInfo);
            PopulateAggregatedResource(resourceDto, resourceInfo);
            PopulatePublisherResourceId(resourceDto, resourceInfo);
            PopulatePublisherName(resourceDto, resourceInfo);
            PopulateStartmenu(resourceDto, resourceInfo);
            PopulateShowOnDesktop(resourceDto, resourceInfo);
            
            // A null Properties value yields a null property list rather than an empty one.
            resourceDto.SetMandatoryResource(resourceInfo.IsMandatoryResource);
            resourceDto.SetContentLocation(resourceInfo.AccessUrl);
            resourceDto.SetKeywords(ToList<string>(resourceInfo.Keywords));
            resourceDto.SetProperties(ConvertModelToContract(resourceInfo.Properties));
            resourceDto.SetEnabled(resourceInfo.Enabled);
        }

        /// <summary>
        /// DesktopInfo is set when a hostname exists or the assignment type maps to a contract
        /// value. Either field may still be null inside it.
        /// </summary>
        private void PopulateDesktopInfo(ResourceDto resourceDto, ResourceWrapper resourceInfo)
        {
            string desktopHostname = resourceInfo.DesktopHostname;
            // An assignment type with no contract counterpart comes back null and counts as
            // absent.
            DesktopAssignmentTypeDto? desktopAssignmentType = ConvertModelToContract(resourceInfo.DesktopAssignmentType);
            if (desktopHostname != null || desktopAssignmentType != null)
            {
                resourceDto.SetDesktopInfo(new DesktopInfoDto
                {
                    Hostname = desktopHostname,
                    AssignmentType = desktopAssignmentType
                });
            }
        }

        private void PopulateVPrefer(ResourceDto resourceDto, ResourceWrapper resourceInfo)
        {
            // VPrefer is set only when Path has non-whitespace content. AppLimit, WorkingDirectory
            // and CommandLineArgument are copied as they are, without their own checks.
            if (!Strings.IsEmptyOrWhitespace(resourceInfo.Path))
            {
                resourceDto.SetVPrefer(new VPreferDto
                {
                    AppLimit = resourceInfo.AppLimit,
                    Path = resourceInfo.Path,
                    WorkingDirectory = resourceInfo.WorkingDirectory,
                    CommandLineArgument = resourceInfo.CommandLineArgument
                });
            }
        }

        /// <summary>
        /// The RADE block is set if either value maps. For example, a licence type of Online with
        /// no offline mode gives a RadeDto whose OfflineMode is null.
        /// </summary>
        private static void PopulateRade(ResourceDto resourceDto, ResourceWrapper resourceInfo)
        {
            RadeLicenseTypeDto? radeLicenseType = ConvertModelToContract(resourceInfo.RadeLicenseType);
            RadeOfflineModeDto? radeOfflineMode = ConvertModelToContract(resourceInfo.RadeOfflineMode);

            if (radeLicenseType != null || radeOfflineMode != null)
            {
                resourceDto.SetRade(new RadeDto {LicenseType = radeLicenseType, OfflineMode = radeOfflineMode});
            }
        }

        /// <summary>
        ///     Returns the ImageDataDtos for the given resourceInfo
        /// </summary>
        private List<ImageDataDto> GetImageDataDtos(ResourceWrapper resourceInfo)
        {
            // Starts empty, so a missing image collection or missing metadata yields an empty
            // list. PopulateImageMetadata relies on this when it reads Count.
            List<ImageDataDto> imageDtosTomReturn = new List<ImageDataDto>();
            // The null-conditional covers a null image collection, but resourceInfo.Resource
            // itself is dereferenced directly.
            IImageCollection imgCollection = resourceInfo.Resource.GetImageCollection();
            ReadOnlyCollection<ImageMetaData> imageMetaData = imgCollection?.MetaData;
            if (imageMetaData != null)
            {
                // Entries that ConvertImage returns as null, or whose Size is zero or negative,
                // are dropped.
                imageDtosTomReturn = imageMetaData.Select(ConvertImage).Where(
                    imageDataDto => imageDataDto != null && imageDataDto.Size > 0).ToList();
            }
            return imageDtosTomReturn;
        }

        /// <summary>
        ///     Populates the imageMetaData to the resourceDto
        /// </summary>
        protected void PopulateImageMetadata(ResourceDto resourceDto, ResourceWrapper resourceInfo)
        {
            // For example, Id "app1" with SequenceNumber 7 gives the key "app1|7". A new sequence
            // number produces a new key, and the image list is rebuilt for it.
            string cacheKey = $"{resourceInfo.Id}|{resourceInfo.SequenceNumber}";
            // Under concurrent first access, ConcurrentDictionary.GetOrAdd may run the factory
            // more than once, but only one result is stored and returned.
            IList<ImageDataDto> imageDtosToStore = ImageDataCache.GetOrAdd(cacheKey, _ => GetImageDataDtos(resourceInfo));

            if (imageDtosToStore.Count > 0)
            {
                // ToList hands the DTO a copy, so the DTO never holds the cached instance. When no
                // images qualify, SetImages is not called.
                resourceDto.SetImages(imageDtosToStore.ToList());
            }
            // A null or empty thumbprint becomes an empty hash instead of being passed to the
            // sanitiser.
            string sanitisedImgHash = !string.IsNullOrEmpty(resourceInfo.ImageThumbprint) ? IdSanitiser.GetSanitisedId(resourceInfo.ImageThumbprint) : string.Empty;
            resourceDto.SetImageHash(sanitisedImgHash);
        }

        /// <summary>
        ///     Sets the action and controller keys to correct values
        /// </summary>
        private Dictionary<string, object> RouteValuesWithThumbprint(string action, string thumbprint)
        {
            // Yields controller, action and thumbprint route values. The thumbprint value is the
            // placeholder that later Replace calls substitute.
            return new Dictionary<string, object>
            {
                {RouteValueUtilities.ControllerKey, ControllerName},
                {RouteValueUtilities.ActionKey, action},
                {ThumbprintRouteKey, thumbprint}
            };
        }

        /// <summary>
        ///     Sets the action and controller keys to correct values
        /// </summary>
        private Dictionary<string, object> RouteValuesWithId(string action, string id)
        {
            // Same as the thumbprint variant, but the third route value is keyed by IdRouteKey.
            return new Dictionary<string, object>
            {
                {RouteValueUtilities.ControllerKey, ControllerName},
                {RouteValueUtilities.ActionKey, action},
                {IdRouteKey, id}
            };
        }

        /// <summary>
        /// Null input and any licence type outside the four listed cases both return null, which
        /// PopulateRade treats as absent.
        /// </summary>
        private static RadeLicenseTypeDto? ConvertModelToContract(RadeLicenseType? licenseType)
        {
            if (!licenseType.HasValue)
            {
                return null;
            }

            // The switch is reached only with a value, so the explicit cases cover every mapped
            // member.
            switch (licenseType)
            {
                case RadeLicenseType.Online:
                    return RadeLicenseTypeDto.Online;
                case RadeLicenseType.Offline:
                    return RadeLicenseTypeDto.Offline;
                case RadeLicenseType.OnlineStreaming:
                    return RadeLicenseTypeDto.OnlineStreaming;
                case RadeLicenseType.OfflineStreaming:
                    return RadeLicenseTypeDto.OfflineStreaming;
            }

            return null;
        }

        /// <summary>
        /// Null input and any unlisted mode return null. None is a real value here and maps to
        /// None, not null.
        /// </summary>
        private static RadeOfflineModeDto? ConvertModelToContract(RadeOfflineMode? offlineMode)
        {
            if (!offlineMode.HasValue)
            {
                return null;
            }

            switch (offlineMode)
            {
                case RadeOfflineMode.None:
                    return RadeOfflineModeDto.None;
                case RadeOfflineMode.Immediate:
                    return RadeOfflineModeDto.Immediate;
                case RadeOfflineMode.Launch:
                    return RadeOfflineModeDto.Launch;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The input is not nullable. Any value other than SHARED, ASSIGNED or ASSIGN_ON_FIRST_USE
        /// returns null.
        /// </summary>
        private DesktopAssignmentTypeDto? ConvertModelToContract(DesktopAssignmentType desktopAssignmentType)
        {
            if (desktopAssignmentType == DesktopAssignmentType.SHARED)
            {
                return DesktopAssignmentTypeDto.Shared;
            }

            if (desktopAssignmentType == DesktopAssignmentType.ASSIGNED)
            {
                return DesktopAssignmentTypeDto.Assigned;
            }

            if (desktopAssignmentType == DesktopAssignmentType.ASSIGN_ON_FIRST_USE)
            {
                return DesktopAssignmentTypeDto.AssignOnFirstUse;
            }

            return null;
        }

        /// <summary>
        /// Null input returns null, not an empty list. Otherwise each property name becomes one
        /// PropertyDto carrying all of its values.
        /// </summary>
        private static List<PropertyDto> ConvertModelToContract(PropertyValues properties)
        {
            if (properties == null)
            {
                return null;
            }

            return properties.GetPropertyNames().Select(name => CreatePropertyDto(name, properties)).ToList();
        }

        private static PropertyDto CreatePropertyDto(string name, PropertyValues properties)
        {
            // The values are copied into a new list, so the DTO does not share the collection
            // returned by GetPropertyValues.
            return new PropertyDto {Name = name, Values = properties.GetPropertyValues(name).ToList()};
        }
    }
}
