// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// The settings of every configured service.
    /// </summary>
    public class ServiceControlsSettings : List<ServiceControlSettings>
    {
        /// <summary>
        /// Minimum worker and I/O threads of the pool; null leaves the pool as it is.
        /// </summary>
        public int? MinimumThreadPoolThreads { get; set; }
    }
}
