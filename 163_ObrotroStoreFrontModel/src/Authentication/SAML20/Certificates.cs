using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
  /// <summary>
  /// Collection of Certificate objects for service provider.
  /// </summary>
  public class Certificates : List<Certificate>, IConfigObject
  {
    /// <summary>
    /// Shows the purpose of the certificates - displayed in UI.
    /// </summary>
    public string Id { get; set; }

    public Certificates Clone()
    {
      // The purpose Id is copied before the certificates. Each certificate is then cloned, so the
      // new list shares no entries.
      Certificates clonedCertificates = new Certificates
        {
          Id = this.Id
        };
      this.ForEach((cert) => clonedCertificates.Add(cert.Clone()));
      return clonedCertificates;
    }
  }
}
