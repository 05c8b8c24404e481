/*
 * No is value 0, so an unset TrustValue means No.
 */
namespace Obrotro.StoreFront.Model.Roaming
{
  public enum TrustValue
  {
    No,
    Yes,
    Ask
  }
}
