// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    /// <summary>
    /// A module the service host finds in its container configuration and calls at start: every
    /// module's PreRegisterComponents, then every RegisterComponents, then every
    /// PostRegisterComponents.
    /// </summary>
    public interface IStartupModule
    {
        void PreRegisterComponents();

        void RegisterComponents();

        void PostRegisterComponents();
    }
}
