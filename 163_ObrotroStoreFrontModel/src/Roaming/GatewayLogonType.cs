namespace Obrotro.StoreFront.Model.Roaming
{
  public enum GatewayLogonType
  {
    /// <summary>
    /// UsedForHDXOnly is the zero value. None sits last, at ordinal 7.
    /// </summary>
    UsedForHDXOnly,
    Domain,
    RSA,
    DomainAndRSA,
    SMS,
    GatewayKnows,
    SmartCard,
    None  // None is only valid for gateway object sent form NS in store operations.
  }
}
