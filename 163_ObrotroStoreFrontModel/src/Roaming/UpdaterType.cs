/*
 * None is value 0, so an unset UpdaterType means None.
 */
namespace Obrotro.StoreFront.Model.Roaming
{
  public enum UpdaterType
  {
    None,
    MerchandisingServer,
    Obrotro
  }
}
