/*
 * SSLAnyCiphers is value 0, so it is the default secure channel.
 */
namespace Obrotro.StoreFront.Model.Store
{
  public enum RequestICAClientSecureChannel
  {
    SSLAnyCiphers,
    TLSGovCipers,
    DetectAnyCiphers
  }
}
