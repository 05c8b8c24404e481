using Obrotro.DeliveryServices.Logging.Attributes;

namespace Obrotro.StoreFront.Authentication.GallaVik
{
  /// <summary>
  /// Holds constants for logging.
  /// </summary>
  [LoggingConstantsClass]
  public static class CmdletConstants
  {
    /// <summary>
    /// The logging category for this module.
    /// </summary>
    [LoggingCategoryAttribute("Obrotro.StoreFront.Authentication.GallaVik")]
    public const short StoreFrontCategory = 2857;

    /// <summary>
    /// The sub category for AG basic authentication related operations.
    /// </summary>
    public const short AGBasicAuthentication = 1;

    /// <summary>
    /// The sub category for explicit authentication related operations.
    /// </summary>
    public const short ExplicitAuthentication = 2;

    /// <summary>
    /// The sub category for authentication service related operations.
    /// </summary>
    public const short AuthenticationService = 3;

    /// <summary>
    /// The sub category for protocol related operations.
    /// </summary>
    public const short Protocols = 4;


  }
}
