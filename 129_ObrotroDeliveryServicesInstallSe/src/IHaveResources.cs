/*
 * Contract for an object that returns a resource looked up by string key.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public interface IHaveResources
    {
        object GetResource(string key);
    }
}
