using System;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
  /// <summary>
  /// Groups the identity provider's SAML services, artifact address and signing certificate map.
  /// </summary>
  public class IdentityProvider : IConfigObject
  {
    /// <summary>
    /// Address, post and binding.
    /// </summary>
    public IdPService SingleSignOnService { get; set; }
    /// <summary>
    /// We don't use this - always use logoff page from service provider.
    /// </summary>
    public IdPService SingleLogoutService { get; set; }
    /// <summary>
    /// Only address.
    /// </summary>
    public Uri ArtifactResolutionAddress { get; set; }
    /// <summary>
    /// Multiple filenames for signing certs. Key is the id from the certificates file name - no extension.
    /// </summary>
    public SigningCertificates SigningCertificates { get; set; }

    public IdentityProvider()
    {
      // Only SigningCertificates is created here. SingleSignOnService and SingleLogoutService
      // start null.
      this.SigningCertificates = new SigningCertificates();
    }

    public IdentityProvider Clone()
    {
      // Both services must be assigned before cloning, because Clone is called on each. The
      // artifact Uri is shared, since Uri cannot change.
      return new IdentityProvider
      {
        SingleSignOnService = this.SingleSignOnService.Clone(),
        SingleLogoutService = this.SingleLogoutService.Clone(),
        ArtifactResolutionAddress = this.ArtifactResolutionAddress,
        SigningCertificates = this.SigningCertificates.Clone()
      };
    }
  }
}
