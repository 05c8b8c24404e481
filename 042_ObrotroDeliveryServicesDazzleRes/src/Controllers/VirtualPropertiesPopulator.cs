/*
 * Fills in virtual flags on resource DTOs from each resource's keywords and properties, pairing
 * resources with DTOs by index. Keywords set the featured flag. They set the workflow flags only
 * when the NFuse workflow adaptor is among the loaded workflow adaptors. The "sso" and "FMD"
 * properties become an access one-time ticket and a follow-me data access URL, and are then
 * dropped from the DTO's plain property list. Whether that adaptor is loaded is worked out once,
 * lazily, and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
  public class VirtualPropertiesPopulator : DazzleSubscriptionsPopulator
  {
    private const string nfuseWorkflowAdaptorTypeName = "Obrotro.DeliveryServices.Workflow.NFuse.NFuseWorkflowAdaptor";
    /// <summary>
    /// A Lazy built from a factory delegate defaults to thread-safe, run-once evaluation, so
    /// concurrent requests share one scan of the adaptors.
    /// </summary>
    private static Lazy<bool[]> isNfuseWorkflowLoaded;

    private static bool IsNfuseWorkflowLoaded
    {
      get
      {
        var array = isNfuseWorkflowLoaded.Value;
        // A null or empty array reads as false.
        return array != null && array.Length > 0 && array[0];
      }
    }

    static VirtualPropertiesPopulator()
    {
      // Runs before any member of the type is used, so the Lazy is already set when
      // IsNfuseWorkflowLoaded reads it.
      ResetNfuseWorkflowLoaded();
    }

    private static void ResetNfuseWorkflowLoaded()
    {
      // Replacing the Lazy discards any cached answer, so the next read scans the adaptors again.
      isNfuseWorkflowLoaded = new Lazy<bool[]>(FindIfNfuseWorkflowLoaded);
    }

    /* Returns a pair { bool isNfuseWorkflowLoaded }. The elements are stored in an array because it's not
     * possible to alter captured variables from lambda functions in .NET. (It is in Java, but not .NET.)
     * This is an unusual design, but unfortunately I can't think of a better way to accomplish this
     * Lazy<bool[]> caching.
     */
    private static bool[] FindIfNfuseWorkflowLoaded()
    {
      var loadedWorkflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors().Select(wfa => wfa.GetType().FullName).ToArray();
      var isNfuseWorkflowLoaded = loadedWorkflowAdaptors.Any(name => name == nfuseWorkflowAdaptorTypeName);
      // Adaptors other than NFuse do not change behaviour; they are only reported as a warning,
      // once per evaluation.
      var extraWorkflows = loadedWorkflowAdaptors.Where(name => name != nfuseWorkflowAdaptorTypeName).ToArray();

      if (extraWorkflows.Any())
      {
        TraceHelper.Tracer.WriteWarning(
          "Unknown workflow adaptor types: {0}",
          extraWorkflows.ToArrayString( "," ));
      }

      return new[]
      {
        isNfuseWorkflowLoaded
      };
    }

    public VirtualPropertiesPopulator(string controllerName, IRouteResolver routeResolver)
      :base(controllerName, routeResolver)
    {
    }

    public override void Populate(ControllerContext controllerContext, List<ResourceWrapper> resources, ResourcesDto resourcesDto)
    {
      // resourcesDto.Resources must hold at least as many entries as resources, in the same order;
      // any extra DTOs are left untouched.
      var count = resources.Count;
      var resourceDtos = resourcesDto.Resources;

      for (var i = 0; i < count; ++i)
      {
        Populate(resources[i], resourceDtos[i]);
      }
    }

    public void Populate(ResourceWrapper resourceInfo, ResourceDto resourceDto)
    {
      PopulateFromKeywords(resourceInfo, resourceDto);
      PopulateFromProperties(resourceInfo, resourceDto);
    }

    private static void PopulateFromKeywords(ResourceWrapper resourceInfo, ResourceDto resourceDto)
    {
      var keywords = resourceInfo.Keywords;
      if (keywords.IsNullOrEmpty())
      {
        return;
      }

      // Null keywords are dropped and the rest are lowercased with the current culture. The set
      // compares case-sensitively, so a FeaturedKeywords entry only matches if it is itself
      // lowercase.
      var lowerCaseResourceKeywords = new HashSet<string>(keywords.Where(kw => kw != null).Select(kw => kw.ToLower()));

      if (ResourceKeywords.FeaturedKeywords.Any(lowerCaseResourceKeywords.Contains))
      {
        resourceDto.SetFeatured(true);
      }

      // "wfi" only counts alongside "wfs": keywords {"WFS","WFI"} set both flags, while {"wfi"}
      // alone sets neither. Neither flag is set when the adaptor is not loaded.
      if (IsNfuseWorkflowLoaded && lowerCaseResourceKeywords.Contains("wfs"))
      {
        resourceDto.SetWorkflowEnabled(true);
        if (lowerCaseResourceKeywords.Contains("wfi"))
        {
          resourceDto.SetWorkflowWithoutClientInteraction(true);
        }
      }
    }

    private static void PopulateFromProperties(ResourceWrapper resourceInfo, ResourceDto resourceDto)
    {
      var properties = resourceInfo.Properties;

      if (properties == null)
      {
        return;
      }

      // An empty property list leaves the DTO unchanged, just as a null one does.
      if (properties.Count() == 0)
      {
        return;
      }

      // Property names match ignoring case, so "SSO" and "fmd" are picked up too.
      SetPropertyCaseInsensitive(resourceDto, properties, "sso", (res, url) => { res.SetAccessOneTimeTicket(new AccessOneTimeTicketDto { Url = url }); });
      SetPropertyCaseInsensitive(resourceDto, properties, "FMD", (res, url) => { res.SetFollowMeDataAccess(new FollowMeDataAccessDto { Url = url }); });
    }

    private static void SetPropertyCaseInsensitive(ResourceDto resourceDto, PropertyValues properties, string propertyName, Action<ResourceDto, string> SetProperty)
    {
      var propertyValues = properties.GetProperties(entry => propertyName.Equals(entry.Key, StringComparison.InvariantCultureIgnoreCase))
        .Select(entry => GetFirstValue(entry.Value))
        .ToList();

      // When no entry matches, the DTO's own property list is left as it is.
      if (propertyValues.Count <= 0)
      {
        return;
      }

      // Empty values are skipped: entries "SSO"→[""] and "sso"→["x"] give the URL "x". If every
      // value is empty or missing, no setter runs.
      var propertyValue = propertyValues.FirstOrDefault(v => string.IsNullOrEmpty(v) == false);
      if (propertyValue != null)
      {
        SetProperty(resourceDto, propertyValue);
      }

      // The named property is removed from the DTO's property list whenever at least one matching
      // entry existed, even if no setter ran.
      var properties2 = resourceDto.GetProperties();
      if (properties2 != null)
      {
        resourceDto.SetProperties(properties2.Where(p => !propertyName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase)).ToList());
      }
    }

    /// <summary>
    /// Only the first value of each entry is considered; a null or empty list gives null.
    /// </summary>
    private static string GetFirstValue(IList<string> values)
    {
      return (values != null && values.Count > 0) ? values[0] : null;
    }
  }
}
