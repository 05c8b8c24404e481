/*
 * Turns the resource DTOs returned by the resources service into ResourceInfo objects.
 * ConvertResources maps the whole response and runs ConvertSingleResource on each resource;
 * ConvertSingleResource reads each field, passes every string through StringCanonicalizer and
 * fills in defaults for missing values. The private helpers walk nested lists and rewrite their
 * strings in place, so the DTO objects handed in are changed as well as read. The shared Empty
 * field is the default for most missing strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServices.Web.ResourceEnumeration
{
  public static class ResourceDtoConverter
  {
    /// <summary>
    /// Canonical form of the empty string, built once in the static constructor and used as the
    /// default for missing text and URL fields.
    /// </summary>
    private static readonly string Empty;

    static ResourceDtoConverter()
    {
      Empty = StringCanonicalizer.Canonicalize(string.Empty);
    }

    public static ResourcesInfo ConvertResources(ResourcesDto resourcesDto)
    {
      var resourcesInfo = new ResourcesInfo();

      var subscriptionsStatusDto = resourcesDto.GetSubscriptionsStatus();
      // A response that carries no subscriptions status is reported as Full.
      resourcesInfo.SubscriptionsStatus = subscriptionsStatusDto ?? SubscriptionsStatusDto.Full;

      // Sized to the resource count up front; a null Resources list throws here before any
      // conversion happens.
      var resourcesInfoList = new List<ResourceInfo>(resourcesDto.Resources.Count);
      resourcesInfoList.AddRange(resourcesDto.Resources.Select(ConvertSingleResource));

      resourcesInfo.Resources = resourcesInfoList;

      return resourcesInfo;

    }

    public static ResourceInfo ConvertSingleResource(ResourceDto resourceDto)
    {

      bool cenabled = resourceDto.GetEnabled() ?? false;
      bool crecommended = resourceDto.GetFeatured() ?? false;
      bool? workflowEnabled = resourceDto.GetWorkflowEnabled();
      bool? workflowWithoutClientInteraction = resourceDto.GetWorkflowWithoutClientInteraction();
      // Only an explicit true for workflow with anything but true for no client interaction gives
      // true: enabled true with the second flag null gives true, with it true gives false, and
      // enabled null gives false.
      bool crequiresWorkFlow = workflowEnabled == true && workflowWithoutClientInteraction != true;
      bool cMandatory = resourceDto.GetMandatoryResource() ?? false;


      //And if something is missing use the empty string as canonical value
      string id = StringCanonicalizer.Canonicalize(resourceDto.GetId()) ?? Empty;
      string title = StringCanonicalizer.Canonicalize(resourceDto.GetTitle()) ?? Empty;
      string path = StringCanonicalizer.Canonicalize(resourceDto.GetPath()) ?? Empty;
      string summary = StringCanonicalizer.Canonicalize(resourceDto.GetSummary()) ?? Empty;
      string type = StringCanonicalizer.Canonicalize(resourceDto.GetResourceType()) ?? Empty;
      string publisherName = StringCanonicalizer.Canonicalize(resourceDto.GetPublisherName()) ?? Empty;

      string iconUrl = Empty;
      string iconId = Empty;

      var ckeywords = resourceDto.GetKeywords();
      // Done before the VPN check, so the check sees the canonicalized keyword strings.
      CanonicalizeStrings(ckeywords);

      // Matches the keyword regardless of case, so "vpn" or "Vpn" count; a null keyword list gives
      // false.
      bool crequiresVpn = ckeywords != null && ckeywords.Any(keyword => keyword.Equals("VPN", StringComparison.OrdinalIgnoreCase));


      var cProps = resourceDto.GetProperties();
      CanonicalizeProperties(cProps);

      var imageDto = resourceDto.GetImage();
      if(imageDto != null)
      {
        iconUrl = StringCanonicalizer.Canonicalize(imageDto.Url);
        // The icon id comes only from the path part of the icon URL, which is sanitised and
        // canonicalized; the host and query do not affect it.
        iconId = StringCanonicalizer.Canonicalize(IdSanitiser.GetSanitisedId(new UriBuilder(iconUrl).Path));
      }

      var images = resourceDto.GetImages();


      // Each missing launch, link, subscription, power-off or assign-desktop URL becomes Empty,
      // not null.
      string icaLaunchUrl = GetUrlString(resourceDto.GetLaunchIca(), Empty);

      string resourceUrl = GetUrlString(resourceDto.GetLink(), Empty);

      string subscriptionUrl = GetUrlString(resourceDto.GetSubscriptionActions(), Empty);

      string mpoUrl = GetUrlString(resourceDto.GetMachinePowerOff(), Empty);

      string assignDesktopUrl = GetUrlString(resourceDto.GetAssignDesktop(), Empty);

      // A missing client type list is replaced with an empty one, so ClientTypes is never null.
      var cClientTypes = resourceDto.GetClientTypes() ?? new List<string>();
      CanonicalizeStrings(cClientTypes);

      SubscriptionStatusDto? subscriptionStatus = resourceDto.GetSubscriptionStatus();

      var subscriptionProperties = resourceDto.GetSubscriptionData();
      // When a subscription status is present but no subscription data came with it, an empty
      // properties object with an empty list is supplied so callers get a non-null list alongside
      // the status.
      if (subscriptionStatus != null && subscriptionProperties == null)
      {
        subscriptionProperties = new SubscriptionPropertiesDto();
        subscriptionProperties.Properties = new List<SubscriptionPropertyDto>();
      }
      else
      {
        // Also reached when both status and data are absent; the helper returns early on null, so
        // SubscriptionProperties stays null in that case.
        CanonicalizeProperties(subscriptionProperties);
      }

      // Unlike the other URLs, a missing pre-launch URL defaults to null, so PreLaunchUrl is null
      // when absent.
      string prelaunchUrl = GetUrlString(resourceDto.GetAccessOneTimeTicket(), null);

      var fileTypes = resourceDto.GetPlaysFileTypes();
      CanonicalizeFileTypes(fileTypes);

      // ContentLocation has no Empty fallback and keeps whatever the canonicalizer returns for a
      // missing value.
      var converted = new ResourceInfo
      {
        Id = id,
        Title = title,
        Path = path,
        Summary = summary,
        Type = type,
        ContentLocation = StringCanonicalizer.Canonicalize(resourceDto.GetContentLocation()),
        IconId = iconId,
        IconUrl = iconUrl,
        Images = images,
        IcaLaunchUrl = icaLaunchUrl,
        Keywords = ckeywords,
        Properties = cProps,
        Enabled = cenabled,
        MachinePowerOffUrl = mpoUrl,
        AssignDesktopUrl = assignDesktopUrl,
        PreLaunchUrl = prelaunchUrl,
        PublisherName = publisherName,
        Recommended = crecommended,
        RequiresVpn = crequiresVpn,
        RequiresWorkFlow = crequiresWorkFlow,
        ResourceUrl = resourceUrl,
        SubscriptionStatus = subscriptionStatus,
        SubscriptionProperties = subscriptionProperties,
        SubscriptionUrl = subscriptionUrl,
        ClientTypes = cClientTypes,
        FileTypes = fileTypes,
        Mandatory = cMandatory
      };
      var desktopInfoDto = resourceDto.GetDesktopInfo();
      if (desktopInfoDto != null)
      {
        // Maps the assignment type to a lower-case hyphenated string; any other value leaves
        // DesktopAssignmentType null.
        switch (desktopInfoDto.AssignmentType)
        {
          case DesktopAssignmentTypeDto.Shared:
            converted.DesktopAssignmentType = "shared";
            break;
          case DesktopAssignmentTypeDto.Assigned:
            converted.DesktopAssignmentType = "assigned";
            break;
          case DesktopAssignmentTypeDto.AssignOnFirstUse:
            converted.DesktopAssignmentType = "assign-on-first-use";
            break;
        }

        // A null or empty hostname leaves DesktopHostname null instead of setting it to Empty.
        if (!string.IsNullOrEmpty(desktopInfoDto.Hostname))
        {
          converted.DesktopHostname = StringCanonicalizer.Canonicalize(desktopInfoDto.Hostname);
        }
      }

      return converted;

    }

    private static void CanonicalizeProperties(List<PropertyDto> properties)
    {
      if (properties == null)
      {
        return;
      }

      foreach (PropertyDto property in properties)
      {
        property.Name = StringCanonicalizer.Canonicalize(property.Name);
        // Values are rewritten in the same list, so the PropertyDto entries themselves are
        // updated.
        CanonicalizeStrings(property.Values);
      }
    }

    private static void CanonicalizeProperties(SubscriptionPropertiesDto subscriptionProperties)
    {
      // Tolerates both a missing container and a container with no list.
      if (subscriptionProperties == null || subscriptionProperties.Properties == null)
      {
        return;
      }

      foreach (SubscriptionPropertyDto property in subscriptionProperties.Properties)
      {
        property.PropertyKey = StringCanonicalizer.Canonicalize(property.PropertyKey);
        CanonicalizeStrings(property.Values);
      }
    }

    private static void CanonicalizeFileTypes(List<FileTypeDto> fileTypes)
    {
      if (fileTypes == null)
      {
        return;
      }

      foreach (FileTypeDto fileType in fileTypes)
      {
        fileType.Description = StringCanonicalizer.Canonicalize(fileType.Description);
        fileType.Name = StringCanonicalizer.Canonicalize(fileType.Name);
        CanonicalizeStrings(fileType.MimeTypes);
        CanonicalizeStrings(fileType.FileExtensions);
        // Each string field and both string lists of a file type are rewritten in place.
        fileType.Parameters = StringCanonicalizer.Canonicalize(fileType.Parameters);
      }
    }

    private static void CanonicalizeStrings(List<string> values)
    {
      if (values == null)
      {
        return;
      }

      // The count is read once and entries are replaced by index, so the list keeps its length and
      // order.
      for (int i = 0, s = values.Count; i < s; i++)
      {
        values[i] = StringCanonicalizer.Canonicalize(values[i]);
      }
    }

    private static string GetUrlString(UrlTypeDto urlTypeDto, string defaultValue)
    {
      // Falls back only when the wrapper or its Url is null; an empty Url string is canonicalized
      // and returned, not replaced by the default.
      if (urlTypeDto == null || urlTypeDto.Url == null)
      {
        return defaultValue;
      }

      return StringCanonicalizer.Canonicalize(urlTypeDto.Url);
    }
  }
}
