/*
 * Gives access to the collection of configured token services.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    public interface ITokenManager
    {
        ITokenServices Services { get; }
    }
}
