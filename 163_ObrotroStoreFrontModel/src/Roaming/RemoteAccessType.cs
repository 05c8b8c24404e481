using System.Linq;

namespace Obrotro.StoreFront.Model.Roaming
{
  /// <summary>
  /// Include none so gateways with none can be disabled as opposed to removed from lists etc.
  /// </summary>
  public enum RemoteAccessType
  {
    /// <summary>
    /// None is the zero value, so an unset gateway has no remote access.
    /// </summary>
    None,
    StoresOnly,
    FullVPN
  }
}
