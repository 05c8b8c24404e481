// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    using System;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Turns the host's hostedServices section into <see cref="ServiceControlsSettings"/>.
    /// </summary>
    public class ServiceControlsSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/hostedServices";
        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path reads the default section.
        /// </summary>
        public ServiceControlsSettingsConfigurationParser(string sectionPath)
        {
            this.sectionPath = String.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        /// <summary>
        /// Without the section the host has no services and keeps the thread pool as it is.
        /// </summary>
        public ServiceControlsSettings CreateServiceControlsSettings()
        {
            var settings = new ServiceControlsSettings();
            var section = ConfigurationUtil.GetSection(sectionPath) as ServiceControlsConfigSection;
            if (section == null)
            {
                return settings;
            }

            if (section.MinimumThreadPoolThreads > 0)
            {
                settings.MinimumThreadPoolThreads = section.MinimumThreadPoolThreads;
            }

            settings.AddRange(section.ServiceControls.Entries().Select(e => new ServiceControlSettings
            {
                Name = e.Name,
                Enabled = e.Enabled,
                Order = e.Order,
                Endpoint = e.EndpointSettings.Endpoint
            }));
            return settings;
        }
    }
}
