/*
 * Holds Athena settings: a discovery URI, an auth domain and a client record. Clone shares the
 * immutable Uri and strings, and clones the client, so Client must be set first.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.Athena
{
  public class AthenaAuthentication : IConfigObject
  {
    public Uri Discovery { get; set; }
    public string AuthDomain { get; set; }
    public AthenaClient Client { get; set; }

    public IConfigObject Clone()
    {
      return new AthenaAuthentication
      {
        AuthDomain = this.AuthDomain,
        Discovery = this.Discovery,
        Client = this.Client.Clone()
      };
    }
  }
}
