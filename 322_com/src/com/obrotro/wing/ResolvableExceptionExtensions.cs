using System;
using com.obrotro.wing.types;
using ObrotroExtensions = Obrotro.DeliveryServices.CoreUtilities.ExceptionExtensions;

namespace com.obrotro.wing
{
  /// <summary>
  /// Extensions for any exception implementing ResolvableException
  /// </summary>
  public static class ResolvableExceptionExtensions
  {
    /// <summary>
    /// Returns the list of possible resolutions for a given exception if any exist, null otherwise
    /// </summary>
    /// <param name="exception">the exception whose resolutions are to be returned</param>
    /// <returns>the list of possible resolutions for a given exception if any exist, null otherwise</returns>
    public static ErrorResolution[] GetSuggestedResolutions(this Exception exception)
    {
      // Looks for a ResolvableException through GetNestedExceptionOfType. When none is found the
      // result is null, not an empty array.
      var resolvableException = ObrotroExtensions.GetNestedExceptionOfType<ResolvableException>(exception, true);
      var resolutions = resolvableException == null ? null : resolvableException.SuggestedResolutions;
      return resolutions;
    }

    /// <summary>
    /// Returns true if the exception has the supplied resolution as a possible resolution
    /// </summary>
    /// <returns>true if exception has the supplied resolution as a possible resolution</returns>
    public static bool HasSuggestedResolution(this Exception exception, ErrorResolution resolution)
    {
      // Returns false when no ResolvableException is found, so callers need no null check.
      var resolvableException = ObrotroExtensions.GetNestedExceptionOfType<ResolvableException>(exception, true);
      var hasResolution = resolvableException != null && resolvableException.HasSuggestedResolution(resolution);
      return hasResolution;
    }
  }
}
