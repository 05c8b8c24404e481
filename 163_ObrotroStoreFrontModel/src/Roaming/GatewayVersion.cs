using System;
using System.Linq;

namespace Obrotro.StoreFront.Model.Roaming
{
  /// <summary>
  /// Version also determines which database key to use for the export, importing can be determined from file version.
  /// </summary>
  public enum GatewayVersion
  {
    /// <summary>
    /// Version10_0_69_4 is the zero value, so unset fields read as it.
    /// </summary>
    Version10_0_69_4,
    Version9x
  }
}
