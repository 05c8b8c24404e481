using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
  /// <summary>
  /// Determines the signed request when communicating with IdP.
  /// </summary>
  public class RequestSigning : IConfigObject
  {
    /// <summary>
    /// Should this function be used
    /// </summary>
    public bool Enabled { get; set; }
    /// <summary>
    /// Which id from the certificates file to use - no extension.
    /// </summary>
    public string SigningCertificateId { get; set; }
    /// <summary>
    /// Hashing algorithm.
    /// </summary>
    public string Algorithm { get; set; }

    /// <summary>
    /// All three members are a bool or strings, so this member copy is fully independent of the
    /// original.
    /// </summary>
    public RequestSigning Clone()
    {
      return new RequestSigning
      {
        Enabled = this.Enabled,
        SigningCertificateId = this.SigningCertificateId,
        Algorithm = this.Algorithm
      };
    }
  }
}
