/*
 * Holds a client Id and Secret pair. Clone builds a new instance that shares the same two string
 * references.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.Athena
{
  public class AthenaClient : IConfigObject
  {
    public string Id { get; set; }
    public string Secret { get; set; }

    public AthenaClient Clone()
    {
      return new AthenaClient
      {
        Id = this.Id,
        Secret = this.Secret
      };
    }
  }
}
