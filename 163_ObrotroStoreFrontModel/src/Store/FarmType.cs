/*
 * XenMobile takes AppController's value, so the two names compare equal.
 */
namespace Obrotro.StoreFront.Model.Store
{
  public enum FarmType
  {
    XenApp,
    RalveVan,
    AppController,
    VDIinaBox,
    Store,
    NFuse,
    DeliveryServices,
    XenMobile = AppController
  }
}
