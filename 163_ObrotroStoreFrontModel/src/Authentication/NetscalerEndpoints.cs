using System;
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication
{
  /// <summary>
  /// Container for the list of Netwcaler endpoint together with their global configuration.
  /// </summary>
  public class NetscalerEndpoints : List<NetscalerEndpoint>, IConfigObject
  {
    /// <summary>
    /// Global NS wide configuration if call back x2 x3 not available.
    /// </summary>
    public TimeSpan IgnoreFailbackDuration { get; set; }

    public NetscalerEndpoints()
    {
      // The default is 15 seconds. Clone copies the current value, so a copy never falls back to
      // this default.
      this.IgnoreFailbackDuration = TimeSpan.FromSeconds(15);
    }

    public NetscalerEndpoints Clone()
    {
      // The duration is set first, then each endpoint is cloned individually, so the copy shares
      // no endpoint objects with the original.
      NetscalerEndpoints clonedEps = new NetscalerEndpoints()
      {
        IgnoreFailbackDuration = this.IgnoreFailbackDuration
      };
      this.ForEach(ep => clonedEps.Add(ep.Clone()));
      return clonedEps;
    }
  }
}
