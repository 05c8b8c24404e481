// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    using System.ServiceModel;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;

    /// <summary>
    /// A WCF service the host opens when its settings are enabled; unless it is an
    /// <see cref="ISpecializedWcfServiceControl"/>, the object itself is the singleton service.
    /// </summary>
    public interface IWcfServiceControl
    {
        ServiceControlSettings Settings { get; }

        void OnCreated(ServiceControlSettings serviceControlSettings);

        /// <summary>
        /// Called before the host is opened, so the service can add its endpoints.
        /// </summary>
        void OnServiceHostCreated(ServiceHost host);

        /// <summary>
        /// Called before the hosts close.
        /// </summary>
        void OnStopping();
    }
}
