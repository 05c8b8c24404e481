/*
 * Turns resource wrappers into PNA protocol application data for a listing response, and turns the
 * ICA options of a PNA launch request into launch settings. On the listing path, resources are
 * grouped by a key built from their client cookies and RADE license type. Each group becomes one
 * app data set, and each resource in it is converted on its own. Applications and desktops receive
 * full ICA/RADE settings, while every other resource type is described as content. On the launch
 * path, option strings are mapped to enum values, and unrecognised values become null. All members
 * are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Customization;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using InternalAPI.MPSSourceApi;
using AudioQuality = Obrotro.DeliveryServices.ResourcesCommon.Models.Launch.AudioQuality;
using ColorDepth = Obrotro.DeliveryServices.ResourcesCommon.Models.Launch.ColorDepth;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    /// <summary>
    /// Stateless set of static conversion helpers; the two public entry points,
    /// ConvertResourcesToResponseAppData and GetLaunchSettings, share no data.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Produces one TAppDataSet per distinct grouping key, in the order each key first appears
        /// in the input. An empty resource sequence yields an empty AppDataSet array. Resources
        /// that convert to null are removed inside CreateAppDataSet.
        /// </summary>
        public static NFuseProtocol.TResponseAppData ConvertResourcesToResponseAppData(IEnumerable<ResourceWrapper> resources, NFuseProtocol.TRequestAppData reqData)
        {
            var responseAppData = new NFuseProtocol.TResponseAppData();

            // Grouping depends on how AppDataSetCommonElements compares keys; resources whose keys
            // compare equal share one cookie list and license type.
            responseAppData.AppDataSet = resources
                .GroupBy(GetAppDataSetCommonElements)
                .Select(group => CreateAppDataSet(group.Key, group, reqData))
                .ToArray();

            return responseAppData;
        }

        private static AppDataSetCommonElements GetAppDataSetCommonElements(ResourceWrapper resource)
        {
            var radeLicenseType = resource.Resource.GetRadeLicenseType();
            // A missing license type stays null rather than becoming an empty string, so it forms
            // its own group.
            var radeLicenseTypeStr = radeLicenseType == null
                ? null
                : radeLicenseType.ToString();
            return new AppDataSetCommonElements(GetCookies(resource), radeLicenseTypeStr);
        }

        private static IEnumerable<ClientCookie> GetCookies(ResourceWrapper resource)
        {
            var resourceType = resource.ResourceType;
            // Only application and desktop resources carry cookies. A null cookie list and every
            // other resource type both give an empty array, so content items group by license type
            // alone.
            if ("Obrotro.MPS.Application".Equals(resourceType) || "Obrotro.MPS.Desktop".Equals(resourceType))
                return resource.Resource.GetClientCookies() ?? new ClientCookie[0];
            return new ClientCookie[0];
        }

        private static NFuseProtocol.TAppDataSet CreateAppDataSet(AppDataSetCommonElements commonElements, IEnumerable<ResourceWrapper> resources, NFuseProtocol.TRequestAppData reqData)
        {
            var appDataSet = new NFuseProtocol.TAppDataSet();
            // Cookies come from the group key rather than from each resource, so every app in the
            // set is listed under the same cookies.
            appDataSet.ClientCookie = commonElements.Cookies.Select(ToNFuseClientCookie).ToArray();
            appDataSet.RadeLicenseType = commonElements.RadeLicenseType;
            // Applications or desktops without an ICA or RADE client type convert to null and are
            // dropped here. A group whose resources are all dropped still produces a set with an
            // empty list.
            appDataSet.AppDataList = resources.Select(r => ConvertResourceToAppData(r, reqData)).Where(IsNotNull).ToList();
            // The scope element is fixed to a one-level PNFolder traversal; only its inner value
            // is echoed from the request.
            appDataSet.Scope = new NFuseProtocol.TScope()
            {
                traverse = "onelevel",
                type = "PNFolder",
                Scope = GetScope(reqData)
            };
            return appDataSet;
        }

        /// <summary>
        /// Gives null when either the request scope object or its inner string is missing;
        /// otherwise it returns the requested scope unchanged.
        /// </summary>
        private static string GetScope(NFuseProtocol.TRequestAppData reqData)
        {
            if (reqData.Scope == null || reqData.Scope.Scope == null)
            {
                return null;
            }

            return reqData.Scope.Scope;
        }

        private static NFuseProtocol.TClientCookie ToNFuseClientCookie(ClientCookie cookie)
        {
            return new NFuseProtocol.TClientCookie
            {
                name = cookie.Name,
                target = cookie.Target,
                ClientCookie = cookie.Value
            };
        }

        /// <summary>
        /// Returns null to exclude the resource from the response. The details object is placed
        /// into the result before the type-specific branch and is later changed through the same
        /// reference, so the FileType, Settings and ContentSettings set below appear in ai.Details.
        /// </summary>
        private static NFuseProtocol.TAppData ConvertResourceToAppData(ResourceWrapper ri, NFuseProtocol.TRequestAppData reqData)
        {
            var icon = GetIcon(ri);
            var iconInfo = GetIconInfo(ri);
            var details = new NFuseProtocol.TDetails
            {
                Icon = icon,
                IconInfo = iconInfo
            };
            NFuseProtocol.TAppData ai;
            var resourceType = ri.ResourceType;
            var isApplicationOrDesktop = "Obrotro.MPS.Application".Equals(resourceType, StringComparison.Ordinal)
                || "Obrotro.MPS.Desktop".Equals(resourceType, StringComparison.Ordinal);
            // A missing sequence number is sent as 0, and the PNA name is derived from the
            // resource id rather than the display name.
            ai = new NFuseProtocol.TAppData
                       {
                           FName = ri.DisplayName,
                           type = "app",
                           Details = new[] { details },
                           InName = PnaResourceIdUtilities.GetPnaResourceId(ri.Id),
                           SeqNo = ri.SequenceNumber ?? 0,
                           ServerType = ri.ServerType,
                           IconData = GetIconData(ri, reqData),
                       };
            if (isApplicationOrDesktop)
            {
                ai.ClientType = GetSupportedClientTypes(ri);
                // An application or desktop that offers only client types the protocol does not
                // accept is left out of the listing entirely.
                if (ai.ClientType == null || ai.ClientType.Length == 0)
                    return null;
                ai.RadeOfflineMode = ri.Resource.GetRadeOfflineMode();
                // Permissions are looked up on the resource's own type list, not on the wrapper's
                // ResourceType.
                ai.Permissions = GetDesktopResetPermissions(ri.Resource);

                details.FileType = GetFileTypesFromWingFileTypes(ri);
                details.Settings = new[] { CreateAppSettings(ri) };
            }
            else
            {
                // Non-application resources are always reported with the single client type
                // "content" and get content settings instead of ICA settings, file types or
                // permissions.
                ai.ClientType = new[] { "content" };
                var contentSettings = CreateContentSettings(ri);
                details.ContentSettings = new[] { contentSettings };
            }
            return ai;
        }

        private static NFuseProtocol.TPermissions GetDesktopResetPermissions(Resource ri)
        {
            // Only the first reported resource type is checked; an empty type list gives null
            // here, and therefore no permission.
            var resourceType = ri.GetResourceTypes().FirstOrDefault();
            if ("Obrotro.MPS.Desktop".Equals(resourceType, StringComparison.Ordinal)
                && ri.GetDesktopCanPowerOff())
            {
                return new NFuseProtocol.TPermissions
                {
                    PermissionId = new[] { "machine-poweroff" }
                };
            }
            return null;
        }

        private static NFuseProtocol.TIconData[] GetIconData(ResourceWrapper ri, NFuseProtocol.TRequestAppData requestData)
        {
            var multiImageIcon = ri.MultiImageIcon;
            // Resources without multi-image icons send no icon data, leaving the client to use the
            // single display icon.
            if (multiImageIcon.IsNullOrEmpty())
            {
                return null;
            }

            // The request supplies the predicate that selects which icon sizes or depths to
            // return.
            var iconSizeFilter = requestData.CreateIconFilter();

            var icons = multiImageIcon
                .Where(iconSizeFilter)
                .Select(CreateIconDataFromMultiImageIcon)
                .ToArray();

            if (!icons.IsNullOrEmpty())
            {
                return icons;
            }

            // NOTE: This addition to the Pna behavior is to error towards never hiding
            // proper icons in case the icons got messed up.  Therefore return nothing to
            // play from icon source.
            return null;
        }

        private static string[] GetIcon(ResourceWrapper ri)
        {
            // The single display icon is encoded with encodeAtoP into a one-element array; no
            // display icon means no Icon element.
            var icon = ri.Resource.GetDisplayIcon();
            if (icon != null)
            {
                return new[]
                       {
                           ObrotroCodec.encodeAtoP(icon.RawBytes)
                       };
            }
            return null;
        }

        private static NFuseProtocol.TIconInfo GetIconInfo(ResourceWrapper ri)
        {
            // Describes the icon formats available for the resource; an empty or missing list
            // omits the IconInfo element.
            var insuf = ri.Resource.GetMultiImageIconsInfo();
            if (!insuf.IsNullOrEmpty())
            {
                return new NFuseProtocol.TIconInfo
                    {
                        IconType = GetIconTypesFromWingIconType(insuf),
                    };
            }

            return null;
        }

        private static NFuseProtocol.TContentSettings CreateContentSettings(ResourceWrapper di)
        {
            var settings = new NFuseProtocol.TContentSettings();

            settings.RemoteAccessEnabled = di.Resource.GetRemoteAccessEnabled();
            // Trim removes backslashes only at the ends, so "\\Office\\Tools\\" becomes
            // "Office\\Tools". Unlike CreateAppSettings, an empty path stays an empty string here
            // instead of becoming null.
            settings.Folder = (di.DisplayPath ?? string.Empty).Trim('\\');
            settings.appisdisabled = !di.Enabled;
            settings.AppOnDesktop = new NFuseProtocol.TAppOnDesktop { value = di.Resource.GetShowOnDesktop() };
            settings.AppInStartmenu = new NFuseProtocol.TAppInStartmenu { value = di.Resource.GetStartMenuShow(), AppInStartmenu = di.Resource.GetStartMenuPath(), root = di.Resource.GetStartMenuRoot() };
            settings.Description = GetOriginalDescription(di);
            settings.ContentAddress = di.AccessUrl;

            return settings;
        }

        private static string GetOriginalDescription(ResourceWrapper di)
        {
            // Prefers the original description. If it is null or empty, the current description is
            // used, and if both are empty the result is null.
            return new[] { di.OriginalDescription, di.Description }.FirstOrDefault(s => !string.IsNullOrEmpty(s));
        }

        private static NFuseProtocol.TSettings CreateAppSettings(ResourceWrapper ai)
        {
            // The same end-trimming as for content, but an empty folder is sent as null so that no
            // folder is reported.
            var folder = (ai.DisplayPath ?? string.Empty).Trim('\\');
            // Protocol booleans such as SSLEnabled are sent as the lowercase strings "true" and
            // "false".
            var settings = new NFuseProtocol.TSettings
            {
                RemoteAccessEnabled = ai.Resource.GetRemoteAccessEnabled(),
                Folder = string.IsNullOrEmpty(folder) ? null : folder,
                appisdisabled = !ai.Enabled,
                AppOnDesktop = new NFuseProtocol.TAppOnDesktop { value = ai.Resource.GetShowOnDesktop() },
                AppInStartmenu = new NFuseProtocol.TAppInStartmenu
                {
                    value = ai.Resource.GetStartMenuShow(),
                    AppInStartmenu = ai.Resource.GetStartMenuPath(),
                    root = ai.Resource.GetStartMenuRoot()
                },
                Description = GetOriginalDescription(ai),
                appisdesktop = "Obrotro.MPS.Desktop".Equals(ai.ResourceType, StringComparison.Ordinal),
                RadeInitialApp = ai.Resource.GetRadeInitialApp(),
                RadeExtraCmdLine = ai.Resource.GetRadeExtraCmdLine(),
                RadeRunSaferLevel = ai.Resource.GetRadeRunSaferLevel(),
                PublisherName = ai.Resource.GetPublisherName(),
                SSLEnabled = ai.Resource.GetSslEnabled() ? "true" : "false",
                VideoType = GetVideoType(),
                WinColor = GetColorDepth(ai.Resource),
                SoundType = GetAudioQuality(ai.Resource),
                Encryption = GetEncryptionLevel(ai.Resource),
            };
            // Window size is applied after construction. An unrecognised display size throws here,
            // which aborts the conversion of the whole response.
            SetDisplaySize(ai.Resource, settings);
            return settings;
        }

        /// <summary>
        /// Video type is always reported as "none" and not minimum, whatever the resource holds.
        /// </summary>
        private static NFuseProtocol.TVideoType GetVideoType()
        {
            return new NFuseProtocol.TVideoType
            {
                minimum = false,
                VideoType = "none",
            };
        }

        private static string[] GetSupportedClientTypes(ResourceWrapper ai)
        {
            // The protocol only expects the ICA and RADE client types, so filter
            var clientTypes =
                ai.ClientTypes.Where(
                    (type) =>
                        type.Equals(ClientType.ICA_30.ToString())
                        || type.Equals(ClientType.RADE.ToString()))
                    .ToArray();
            return clientTypes;
        }

        private static NFuseProtocol.TFileType[] GetFileTypesFromWingFileTypes(ResourceWrapper ai)
        {
            // A null player list omits file types, while an empty list gives an empty array.
            if (ai.FileTypesPlayer == null)
            {
                return null;
            }

            return
                ai.FileTypesPlayer.Select(CreateXmlFileTypeFromFileTypePlayer).ToArray();
        }

        private static NFuseProtocol.TFileType CreateXmlFileTypeFromFileTypePlayer(ResourcesCommon.Models.FileTypePlayer player)
        {
            // Every file type is sent with overwrite set to "false", and IsDefault is converted to
            // a lowercase string.
            return new NFuseProtocol.TFileType
                       {
                           name = player.Name,
                           Description = player.Description,
                           FileExtension = player.FileExtensions,
                           isdefault = player.IsDefault ? "true" : "false",
                           overwrite = "false",
                           MimeType = player.MimeTypes,
                           Parameters = player.Parameters,
                       };
        }

        private static NFuseProtocol.TEncryption GetEncryptionLevel(Resource resource)
        {
            // A null encryption level omits the element; otherwise the level's string form is sent
            // as the value.
            var encryption = resource.GetEncryptionLevel();
            if (encryption != null)
            {
                return new NFuseProtocol.TEncryption
                {
                    minimum = false,
                    Encryption = encryption.ToString(),
                };
            }
            return null;
        }

        private static NFuseProtocol.TSoundType GetAudioQuality(Resource resource)
        {
            var quality = resource.GetAudioQuality();
            if (quality != null)
            {
                // Every quality other than OFF, whether high, medium or low, collapses to "basic".
                return new NFuseProtocol.TSoundType
                    {
                        minimum = false,
                        // the .NET clients recognize "none" and "basic", other text will be treated as an error
                        SoundType = quality.Equals(com.obrotro.wing.types.AudioQuality.OFF) ? "none" : "basic"
                    };
            }
            return null;
        }

        private static int GetColorDepth(Resource resource)
        {
            // The ICA string form of the depth is parsed with the invariant culture, so the
            // numeric text is read the same way on any server locale.
            var colorDepth = resource.GetColorDepth();
            // 0 is the default in the object, not any different if we set it here or not
            return colorDepth == null ? 0 : int.Parse(colorDepth.ToICAString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void SetDisplaySize(Resource resource, NFuseProtocol.TSettings settings)
        {
            // When the resource has no display size, the Win fields keep their object defaults.
            var displaySize = resource.GetDisplaySize();
            if (displaySize != null)
            {
                if (displaySize.isFullScreen())
                {
                    settings.WinType = "fullscreen";
                    settings.WinScale = 0;
                    settings.WinWidth = 0;
                    settings.WinHeight = 0;
                }
                else if (displaySize.isPercentage())
                {
                    settings.WinType = "percent";
                    // For a percentage size the value goes into WinScale, and width and height are
                    // zeroed.
                    settings.WinScale = displaySize.getPercentage();
                    settings.WinWidth = 0;
                    settings.WinHeight = 0;
                }
                else if (displaySize.isPixels())
                {
                    settings.WinType = "pixels";
                    settings.WinScale = 0;
                    // Pixel dimensions are cast to int, so any fractional part is discarded.
                    settings.WinWidth = (int)displaySize.getWidth();
                    settings.WinHeight = (int)displaySize.getHeight();
                }
                else
                {
                    // Any size that is not full screen, a percentage or pixels is rejected with an
                    // exception rather than being skipped.
                    throw new ArgumentOutOfRangeException("settings", "AppDisplaySize");
                }
            }
        }

        private static NFuseProtocol.TIconData CreateIconDataFromMultiImageIcon(Icon multiImageIcon)
        {
            // Icon bytes are sent base64 encoded with the format fixed to "raw"; size and depth
            // are copied as they are.
            var iconData = new NFuseProtocol.TIconData
            {
                size = multiImageIcon.Size,
                bpp = multiImageIcon.ColorDepth,
                format = "raw",
                IconData = new string(ObrotroCodec.b64Encode(multiImageIcon.RawBytes))
            };
            return iconData;
        }

        private static NFuseProtocol.TIconType[] GetIconTypesFromWingIconType(IEnumerable<IconType> iconTypes)
        {
            var exposureIconTypesToWeb = iconTypes.Select(CreateIconTypeFromWingIconType).ToArray();
            return exposureIconTypesToWeb;
        }

        private static NFuseProtocol.TIconType CreateIconTypeFromWingIconType(IconType type)
        {
            var iconType = new NFuseProtocol.TIconType
                               {
                                   size = type.Size.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                   bpp = type.ColorDepth.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                   format = type.Format
                               };
            return iconType;
        }

        /// <summary>
        /// Each option is read with the null-conditional operator, so a request without ICA_Options
        /// gives null audio, colour depth and key passthrough. Display size is still derived, and
        /// by the default in PnaDisplaySizeToAppDisplaySize it comes out seamless.
        /// </summary>
        public static LaunchSettings GetLaunchSettings(IRequestWrapper requestWrapper, PNAgentProtocol.TPNAgentResourceRequest reqData)
        {
            var settings = new LaunchSettings();

            var options = reqData.ICA_Options;
            settings.AudioQuality = ConvertToAudioType(options?.Audio);
            settings.ColorDepth = ConvertToColorDepth(options?.ColorDepth);
            settings.DisplaySize = ConvertToDisplaySize(options?.DisplaySize);
            settings.KeyPassthrough = ConvertToKeyPassthrough(options?.TransparentKeyPassthrough);

            // Special folder redirection is only set when the request carries it; otherwise
            // LaunchSettings keeps its own default.
            if (options?.SpecialFolderRedirection != null)
            {
                settings.SpecialFolderRedirection = options.SpecialFolderRedirection.Enabled;
            }

            return settings;
        }

        private static KeyPassthrough? ConvertToKeyPassthrough(PNAgentProtocol.TTransparentKeyPassthrough keyPassthrough)
        {
            if (keyPassthrough != null)
            {
                // Comparison ignores case, so "LOCAL" and "local" both map to Local. Any other
                // text, or a missing element, gives null.
                if (Strings.EqualsIgnoreCase("local", keyPassthrough.Value))
                {
                    return KeyPassthrough.Local;
                }

                if (Strings.EqualsIgnoreCase("remote", keyPassthrough.Value))
                {
                    return KeyPassthrough.Remote;
                }

                if (Strings.EqualsIgnoreCase("fullscreenonly", keyPassthrough.Value))
                {
                    return KeyPassthrough.FullScreenOnly;
                }
            }

            return null;
        }

        public static ResourcesCommon.Models.Launch.DisplaySize ConvertToDisplaySize(PNAgentProtocol.TDisplaySize displaySize)
        {
            // A missing display size arrives here as seamless because of the default in the
            // helper, so it yields CreateSeamless rather than null. Null is returned only when the
            // parsed size matches none of the four checks.
            var size = PnaDisplaySizeToAppDisplaySize(displaySize);
            if (size != null)
            {
                if (size.isPixels())
                {
                    return ResourcesCommon.Models.Launch.DisplaySize.CreateAbsolute((int)size.getWidth(), (int)size.getHeight());
                }

                if (size.isFullScreen())
                {
                    return ResourcesCommon.Models.Launch.DisplaySize.CreateFullscreen();
                }

                if (size.isPercentage())
                {
                    return ResourcesCommon.Models.Launch.DisplaySize.CreatePercentage(size.getPercentage());
                }

                // When the request is a seamless mode, PNA sends the mode as the value in the
                // request, so this becomes a wing fromString (its a mode) and fails IsPixels.
                if (size.isSeamless())
                {
                    return ResourcesCommon.Models.Launch.DisplaySize.CreateSeamless();
                }
            }

            return null;
        }

        private static AppDisplaySize PnaDisplaySizeToAppDisplaySize(PNAgentProtocol.TDisplaySize displaySize)
        {
            // Seamless is the starting value and remains the result when the request has no value,
            // or has a dimension with a missing width or height.
            var size = AppDisplaySize.fromSeamless();
            
            if (displaySize != null && displaySize.Value != null)
            {
                if (displaySize.Value.Percent != null)
                {
                    // Percent takes priority over dimension and mode; a percent of "75" is parsed
                    // as "75%".
                    size = AppDisplaySize.fromString(displaySize.Value.Percent + "%");
                }
                else if (displaySize.Value.Dimension != null)
                {
                    if (displaySize.Value.Dimension.Width != null && displaySize.Value.Dimension.Height != null)
                    {
                        // Both sides must be present; a width of 1024 and a height of 768 are
                        // parsed as "1024x768".
                        size = AppDisplaySize.fromString(
                        displaySize.Value.Dimension.Width + "x" + displaySize.Value.Dimension.Height);
                    }
                }
                else
                {
                    // With neither percent nor dimension set, the mode text itself is parsed,
                    // which is how seamless requests are recognised.
                    size = AppDisplaySize.fromString(displaySize.Value.Mode);
                }
            }

            return size;
        }

        private static ColorDepth? ConvertToColorDepth(PNAgentProtocol.TColorDepth colorDepth)
        {
            if (colorDepth != null)
            {
                // Only the exact strings "1", "2", "4" and "8" are accepted, mapping to 4, 8, 16
                // and 24 bits per pixel. Any other string, such as "16", gives null.
                if ("1".Equals(colorDepth.Value))
                {
                    return ColorDepth.Bpp4;
                }

                if ("2".Equals(colorDepth.Value))
                {
                    return ColorDepth.Bpp8;
                }

                if ("4".Equals(colorDepth.Value))
                {
                    return ColorDepth.Bpp16;
                }

                if ("8".Equals(colorDepth.Value))
                {
                    return ColorDepth.Bpp24;
                }
            }

            return null;
        }

        private static AudioQuality? ConvertToAudioType(PNAgentProtocol.TAudio audio)
        {
            if (audio != null)
            {
                // Audio names are matched case-insensitively to the four qualities; unknown text
                // or a missing element gives null.
                if (Strings.EqualsIgnoreCase("high", audio.Value))
                {
                    return AudioQuality.High;
                }

                if (Strings.EqualsIgnoreCase("medium", audio.Value))
                {
                    return AudioQuality.Medium;
                }

                if (Strings.EqualsIgnoreCase("low", audio.Value))
                {
                    return AudioQuality.Low;
                }

                if (Strings.EqualsIgnoreCase("off", audio.Value))
                {
                    return AudioQuality.Off;
                }
            }

            return null;
        }

        /// <summary>
        /// Typed predicate so that Where can take it as a method group when filtering out dropped
        /// app entries.
        /// </summary>
        private static bool IsNotNull<T>(T value) where T : class
        {
            return value != null;
        }
    }
}
