/*
 * Holds one identity-provider SAML endpoint: a post URI, a redirect URI and a binding string.
 * Clone can share the references because Uri and string are immutable.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
  /// <summary>
  /// Represents a SAML Service on an Identify Provider.
  /// </summary>
  public class IdPService : IConfigObject
  {
    public Uri PostAddress { get; set; }
    public Uri RedirectAddress { get; set; }
    public string Binding { get; set; }

    public IdPService Clone()
    {
      return new IdPService
      {
        RedirectAddress = RedirectAddress,
        PostAddress = PostAddress,
        Binding = Binding
      };
    }
  }
}
