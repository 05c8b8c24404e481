using System;
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
  /// <summary>
  /// Collection mapping id to file name for signature verification - public key only.
  /// </summary>
  public class SigningCertificates : Dictionary<String, String>, IConfigObject
  {
    /// <summary>
    /// Keys and values are strings, so copying each pair gives an independent dictionary. Both use
    /// the default key comparer.
    /// </summary>
    public SigningCertificates Clone()
    {
      SigningCertificates clone = new SigningCertificates();
      foreach (String key in this.Keys)
      {
        clone.Add(key, this[key]);
      }
      return clone;
    }
  }
}
