/*
 * Implementers need only supply read-only getters for Id and Name.
 */
namespace Obrotro.StoreFront.Model.Common
{
  public interface ICommonGateway
  {
    string Id { get; }
    string Name { get; }
  }
}
