/*
 * Password is value 0, so an unset CredentialValidationMode means Password.
 */
namespace Obrotro.StoreFront.Model.Authentication
{
  public enum CredentialValidationMode
  {
    Password,
    Kerberos,
    Auto
  }
}
