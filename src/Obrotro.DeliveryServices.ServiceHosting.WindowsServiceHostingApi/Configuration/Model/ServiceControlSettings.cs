// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// The configured settings of one hosted service, found by its name.
    /// </summary>
    public class ServiceControlSettings
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Services open in ascending order and close in reverse.
        /// </summary>
        public int Order { get; set; }

        public IEndpoint Endpoint { get; set; }
    }
}
