using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;

namespace com.obrotro.wing.util
{
  /// <summary>
  /// HDX over UDP (the farms' UDP addresses for a launch) is used only while its feature is on.
  /// </summary>
  public static class HdxOverUdpUtilities
  {
    public const string FeatureName = "Obrotro.DeliveryServices.HdxOverUdp";

    /// <summary>False when no feature toggles are registered.</summary>
    public static bool IsFeatureEnabled()
    {
      var toggles = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
      return toggles != null && toggles.IsEnabled(FeatureName);
    }
  }
}
