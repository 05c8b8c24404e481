/*
 * The mixed-case names share the upper-case values, so Http equals HTTP.
 */
namespace Obrotro.StoreFront.Model.Store
{
  public enum TransportType
  {
    HTTP,
    HTTPS,
    SSL,
    Http = HTTP,
    Https = HTTPS,
    Ssl = SSL
  }
}
