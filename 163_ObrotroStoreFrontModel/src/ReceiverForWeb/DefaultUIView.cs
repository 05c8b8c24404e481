using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
  /// <summary>
  /// Default UI to display auto/desktop/application
  /// </summary>
  public enum DefaultUIView
  {
    /// <summary>
    /// Auto is the zero value, so an unset field reads as Auto.
    /// </summary>
    Auto,
    Desktops,
    Apps
  }
}
