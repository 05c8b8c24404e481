using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication
{
  /// <summary>
  /// Models the NS endpoint.
  /// </summary>
  public class NetscalerEndpoint : IConfigObject
  {
    /// <summary>
    /// Non-configurable friendly name used for title. Has no relationship to data entity.
    /// </summary>
    public string Name { get; private set; }
    public Uri WebServiceUri { get; set; }

    /// <summary>
    /// Name can only be set here and is kept by Clone.
    /// </summary>
    public NetscalerEndpoint(string name)
    {
      this.Name = name;
    }

    /// <summary>
    /// The Uri reference is shared, not copied. Uri instances cannot be changed, so the copy can
    /// still be edited independently.
    /// </summary>
    public NetscalerEndpoint Clone()
    {
      NetscalerEndpoint clone =
        new NetscalerEndpoint(this.Name)
        {
          WebServiceUri = this.WebServiceUri
        };
      return clone;
    }
  }
}
