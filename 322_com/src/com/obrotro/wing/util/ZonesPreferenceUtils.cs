using System;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;

namespace com.obrotro.wing.util
{
  /// <summary>
  /// The zones a request prefers, in order, as the gateway passes them in its zone preference
  /// header ("zone1,zone2"); used only while the zone preference feature is on.
  /// </summary>
  public static class ZonesPreferenceUtils
  {
    public const string FeatureName = "Obrotro.DeliveryServices.ZonePreference";
    public const string ZonePreferenceHeader = "X-Obrotro-ZonePreference";

    /// <summary>Empty when the feature is off, there is no request or it names no zone.</summary>
    public static string[] GetZonePreferencesFromCurrentHttpContext()
    {
      var toggles = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
      HttpContextBase context = HttpContextBaseUtilities.Current;
      string header = toggles != null && toggles.IsEnabled(FeatureName) && context != null && context.Request != null
        ? context.Request.Headers[ZonePreferenceHeader]
        : null;
      if (string.IsNullOrWhiteSpace(header))
      {
        return new string[0];
      }
      return header.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(zone => zone.Trim()).Where(zone => zone.Length > 0).ToArray();
    }
  }
}
