using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
  /// <summary>
  /// On, off or fall back.
  /// </summary>
  public enum Html5ClientMode
  {
    /// <summary>
    /// Off is the zero value, so an unset mode means Off.
    /// </summary>
    Off,
    Always,
    Fallback
  }
}
