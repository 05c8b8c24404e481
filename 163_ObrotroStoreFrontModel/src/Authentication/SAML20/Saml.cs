/*
 * Pairs identity-provider and service-provider settings. The constructor creates both parts so
 * neither starts null, and Clone deep-copies the whole tree through each part's Clone.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Authentication.SAML20;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
  public class Saml : IConfigObject
  {
    public IdentityProvider IdentityProvider { get; set; }
    public ServiceProvider ServiceProvider { get; set; }

    public Saml()
    {
      this.IdentityProvider = new IdentityProvider();
      this.ServiceProvider = new ServiceProvider();
    }

    /// <summary>
    /// Returns IConfigObject, so callers that need a Saml must cast the result back.
    /// </summary>
    public IConfigObject Clone()
    {
      return new Saml
      {
        IdentityProvider = this.IdentityProvider.Clone(),
        ServiceProvider = this.ServiceProvider.Clone()
      };
    }
  }
}
