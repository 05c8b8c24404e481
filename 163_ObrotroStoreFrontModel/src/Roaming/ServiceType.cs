/*
 * Store is value 0, so an unset ServiceType means Store.
 */
namespace Obrotro.StoreFront.Model.Roaming
{
  public enum ServiceType
  {
    Store,
    VPN,
    MerchandisingServer
  }
}
