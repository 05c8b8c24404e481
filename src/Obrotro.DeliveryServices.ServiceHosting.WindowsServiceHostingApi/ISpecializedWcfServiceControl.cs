// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    using System.ServiceModel;

    /// <summary>
    /// A service control that builds its own <see cref="ServiceHost"/>.
    /// </summary>
    public interface ISpecializedWcfServiceControl : IWcfServiceControl
    {
        ServiceHost CreateServiceHost();
    }
}
